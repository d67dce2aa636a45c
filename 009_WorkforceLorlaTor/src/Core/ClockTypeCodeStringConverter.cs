/*
 * Gives each ClockType a fixed English label for display when a string is requested. Each shift or
 * break event, including the manual break entries, maps to its own label. Unlisted values read
 * "None", and requests for any other target type go to the base TypeConverter.
 */
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Converts a clocktype instance to a string formatted human readable
    /// string.
    /// </summary>
    public class ClockTypeCodeStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            // Only string targets are handled here. The culture argument is not used, so the
            // labels are the same for every culture.
            if (destinationType == typeof(string))
            {
                // The value is unboxed as a ClockType, so callers are expected to pass one.
                switch ((ClockType)value)
                {
                    case ClockType.ClockOn:
                        return "Start Shift";
                    case ClockType.ClockOff:
                        return "End Shift";
                    case ClockType.Break1On:
                        return "Start Break 1";
                    case ClockType.Break1Off:
                        return "End Break 1";
                    case ClockType.Break2On:
                        return "Start Break 2";
                    case ClockType.Break2Off:
                        return "End Break 2";
                    case ClockType.Break3On:
                        return "Start Break 3";
                    case ClockType.Break3Off:
                        return "End Break 3";
                    case ClockType.Break1Manual:
                        return "Manual Break 1";
                    case ClockType.Break2Manual:
                        return "Manual Break 2";
                    case ClockType.Break3Manual:
                        return "Manual Break 3";
                    // Any value without a case, such as a number outside the listed members,
                    // becomes "None" rather than raising an error.
                    default:
                        return "None";
                }
            }
            // Non-string destinations keep the standard TypeConverter behaviour.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

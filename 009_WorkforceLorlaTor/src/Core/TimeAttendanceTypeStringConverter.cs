using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Converts a time and attendance activity type to its display text.
    /// </summary>
    public class TimeAttendanceTypeStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((TimeAttendanceType)value)
                {
                    case TimeAttendanceType.BreakStart:
                        return "Break Start";
                    case TimeAttendanceType.BreakEnd:
                        return "Break End";
                    case TimeAttendanceType.SecondBreakStart:
                        return "Second Break Start";
                    case TimeAttendanceType.SecondBreakEnd:
                        return "Second Break End";
                    case TimeAttendanceType.ClockOn:
                        return "Clock On";
                    case TimeAttendanceType.ClockOff:
                        return "Clock Off";
                    default:
                        return "None";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

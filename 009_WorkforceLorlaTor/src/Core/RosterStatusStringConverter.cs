using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Converts a roster status to its display text.
    /// </summary>
    public class RosterStatusStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((RosterStatus)value)
                {
                    case RosterStatus.Completed:
                        return "Completed";
                    case RosterStatus.BeingWorked:
                        return "Being Worked";
                    case RosterStatus.Template:
                        return "Template";
                    case RosterStatus.Schedule:
                        return "Schedule";
                    case RosterStatus.Shift:
                        return "Shift";
                    default:
                        return "None";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

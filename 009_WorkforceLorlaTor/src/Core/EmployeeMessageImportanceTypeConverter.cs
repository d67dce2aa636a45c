/*
 * Converts a message importance to the text shown for it, and that text back to the value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeMessageImportanceTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // The text is matched, ignoring case, against the text of each value, then
                // against the value's own name.
                foreach (EmployeeMessageImportance item in Enum.GetValues(typeof(EmployeeMessageImportance)))
                {
                    if (string.Equals(text.Trim(), (string)ConvertTo(context, culture, item, typeof(string)), StringComparison.OrdinalIgnoreCase))
                        return item;
                }
                return Enum.Parse(typeof(EmployeeMessageImportance), text.Trim(), true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((EmployeeMessageImportance)value)
                {
                    case EmployeeMessageImportance.Low:
                        return "Low";
                    case EmployeeMessageImportance.Medium:
                        return "Medium";
                    case EmployeeMessageImportance.High:
                        return "High";
                    case EmployeeMessageImportance.Critical:
                        return "Critical";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

/*
 * Converts a message recipient's reading state or answer to the text shown for it, and that text back to the value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeMessageReadStatusTypeConverter : TypeConverter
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
                foreach (EmployeeMessageReadStatus item in Enum.GetValues(typeof(EmployeeMessageReadStatus)))
                {
                    if (string.Equals(text.Trim(), (string)ConvertTo(context, culture, item, typeof(string)), StringComparison.OrdinalIgnoreCase))
                        return item;
                }
                return Enum.Parse(typeof(EmployeeMessageReadStatus), text.Trim(), true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((EmployeeMessageReadStatus)value)
                {
                    case EmployeeMessageReadStatus.Unread:
                        return "Unread";
                    case EmployeeMessageReadStatus.Read:
                        return "Read";
                    case EmployeeMessageReadStatus.Ignored:
                        return "Ignored";
                    case EmployeeMessageReadStatus.Yes:
                        return "Yes";
                    case EmployeeMessageReadStatus.No:
                        return "No";
                    case EmployeeMessageReadStatus.Accept:
                        return "Accept";
                    case EmployeeMessageReadStatus.Reject:
                        return "Reject";
                    case EmployeeMessageReadStatus.Maybe:
                        return "Maybe";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

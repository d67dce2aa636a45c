/*
 * Converts a message sending state to the text shown for it, and that text back to the value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeMessageSentStatusTypeConverter : TypeConverter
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
                foreach (EmployeeMessageSentStatus item in Enum.GetValues(typeof(EmployeeMessageSentStatus)))
                {
                    if (string.Equals(text.Trim(), (string)ConvertTo(context, culture, item, typeof(string)), StringComparison.OrdinalIgnoreCase))
                        return item;
                }
                return Enum.Parse(typeof(EmployeeMessageSentStatus), text.Trim(), true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((EmployeeMessageSentStatus)value)
                {
                    case EmployeeMessageSentStatus.Unsent:
                        return "Not Sent";
                    case EmployeeMessageSentStatus.Sent:
                        return "Sent";
                    case EmployeeMessageSentStatus.Retracted:
                        return "Retracted";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

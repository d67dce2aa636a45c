/*
 * Converts a message message kind to the text shown for it, and that text back to the value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeMessageTypeTypeConverter : TypeConverter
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
                foreach (EmployeeMessageType item in Enum.GetValues(typeof(EmployeeMessageType)))
                {
                    if (string.Equals(text.Trim(), (string)ConvertTo(context, culture, item, typeof(string)), StringComparison.OrdinalIgnoreCase))
                        return item;
                }
                return Enum.Parse(typeof(EmployeeMessageType), text.Trim(), true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((EmployeeMessageType)value)
                {
                    case EmployeeMessageType.Standard:
                        return "Standard";
                    case EmployeeMessageType.YesNo:
                        return "Yes / No";
                    case EmployeeMessageType.YesNoMaybe:
                        return "Yes / No / Maybe";
                    case EmployeeMessageType.AcceptReject:
                        return "Accept / Reject";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

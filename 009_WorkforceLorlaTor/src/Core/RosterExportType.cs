/*
 * Roster export channels. The TypeConverter attribute attaches RosterExportTypeConverter, which
 * gives these values custom string labels.
 */
using System;
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(RosterExportTypeConverter))]
    public enum RosterExportType
    {
        None = 0,
        Web = 1,
        Sms = 2,
        Csv = 3,
        Email = 4,
    }

    public class RosterExportTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The value must be a boxed RosterExportType or int. Numbers that match no case,
                // such as 9, fall through to the base call.
                switch ((RosterExportType)value)
                {
                    case RosterExportType.Web:
                        return "Web";
                    case RosterExportType.Sms:
                        return "SMS";
                    case RosterExportType.Csv:
                        return "CSV";
                    case RosterExportType.Email:
                        return "Email";
                    case RosterExportType.None:
                        // None becomes an empty string rather than "None".
                        return string.Empty;
                }
            }

            // For string targets, the base call returns value.ToString(), so 9 becomes "9".
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

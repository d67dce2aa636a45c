using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Gives the display text of a PayrollReporting value.
    /// </summary>
    public class PayrollReportingStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is PayrollReporting)
            {
                switch ((PayrollReporting)value)
                {
                    case PayrollReporting.None:
                        return string.Empty;
                    case PayrollReporting.Normal:
                        return "Normal";
                    case PayrollReporting.SpecialWorkingConditions:
                        return "Special Working Conditions";
                    case PayrollReporting.Contractor:
                        return "Contractor";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core.Registration
{
    /// <summary>
    /// Gives the display name of the payroll product of a PayrollInterfaceType.
    /// </summary>
    public class PayrollInterfaceTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is PayrollInterfaceType)
            {
                switch ((PayrollInterfaceType)value)
                {
                    case PayrollInterfaceType.None:
                        return "None";
                    case PayrollInterfaceType.MyobPowerPay:
                        return "MYOB PowerPay";
                    case PayrollInterfaceType.Preceda:
                        return "Preceda";
                    case PayrollInterfaceType.WageEasy:
                        return "Wage Easy";
                    case PayrollInterfaceType.MyobAccountRightPremier:
                        return "MYOB AccountRight Premier";
                    case PayrollInterfaceType.Payline:
                        return "Payline";
                    case PayrollInterfaceType.MyobAccountRightPlus:
                        return "MYOB AccountRight Plus";
                    case PayrollInterfaceType.Tabs:
                        return "TABS";
                    case PayrollInterfaceType.ADP:
                        return "ADP";
                    case PayrollInterfaceType.Greentree:
                        return "Greentree";
                    case PayrollInterfaceType.PayGlobal:
                        return "PayGlobal";
                    case PayrollInterfaceType.Xero:
                        return "Xero";
                    case PayrollInterfaceType.Attache:
                        return "Attache";
                    case PayrollInterfaceType.Meridian:
                        return "Meridian";
                    case PayrollInterfaceType.Talent2:
                        return "Talent2";
                    case PayrollInterfaceType.Clubline:
                        return "Clubline";
                    case PayrollInterfaceType.InfoTel:
                        return "InfoTel";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

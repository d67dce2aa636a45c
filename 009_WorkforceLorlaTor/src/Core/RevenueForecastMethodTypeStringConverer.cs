using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Gives the display text of a RevenueForecastMethodType.
    /// </summary>
    public class RevenueForecastMethodTypeStringConverer : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is RevenueForecastMethodType)
            {
                switch ((RevenueForecastMethodType)value)
                {
                    case RevenueForecastMethodType.LastWeek:
                        return "Last Week";
                    case RevenueForecastMethodType.LastMonthSameWeek:
                        return "Same Week Last Month";
                    case RevenueForecastMethodType.LastYearSameWeek:
                        return "Same Week Last Year";
                    case RevenueForecastMethodType.LastMonthAverage:
                        return "Last Month Average";
                    case RevenueForecastMethodType.LastYearAverage:
                        return "Last Year Average";
                    case RevenueForecastMethodType.ThisYearToDateAverage:
                        return "This Year To Date Average";
                    case RevenueForecastMethodType.ChosenWeek:
                        return "Chosen Week";
                    case RevenueForecastMethodType.ChosenAmount:
                        return "Chosen Amount";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

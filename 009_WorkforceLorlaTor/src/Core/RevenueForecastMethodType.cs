/*
 * Forecast bases numbered 0–7: last week, same week or averages of earlier periods, year to date,
 * a chosen week or a chosen amount. RevenueForecastMethodTypeStringConverer converts them.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(RevenueForecastMethodTypeStringConverer))]
    public enum RevenueForecastMethodType
    {
        LastWeek = 0,
        LastMonthSameWeek = 1,
        LastYearSameWeek = 2,
        LastMonthAverage = 3,
        LastYearAverage = 4,
        ThisYearToDateAverage = 5,
        ChosenWeek = 6,
        ChosenAmount = 7,
    }
}

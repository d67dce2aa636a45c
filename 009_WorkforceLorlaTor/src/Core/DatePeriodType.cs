/*
 * The kinds of period a report can be asked for.
 */
namespace Workforce.LorlaTor.Core
{
    public enum DatePeriodType
    {
        Day = 0,
        Weekending = 1,
        DateRange = 2,
        Template = 3,
    }
}

/*
 * Leave entitlement rules, from fixed hours per year to hours worked on public holidays.
 */
namespace Workforce.LorlaTor.Core
{
    public enum LeaveEntitlementRuleType
    {
        None = 0,
        HoursPerYear = 1,
        PercentOfHoursWorked = 2,
        HoursWorkedAboveThreshold = 3,
        HoursWorkedOnPublicHolidays = 4,
        Accrual = HoursPerYear,
        OnlyCertainDaysApply = PercentOfHoursWorked,
    }
}

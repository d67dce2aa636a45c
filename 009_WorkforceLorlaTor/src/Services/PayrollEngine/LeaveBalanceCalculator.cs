/*
 * Prorates a yearly leave entitlement over an inclusive date range, dividing by 366 when the start
 * date's year is a leap year and by 365 otherwise.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public static class LeaveBalanceCalculator
    {
        public static decimal CalculateLeave(DateTime fromDate, DateTime toDate, decimal yearlyEntitlement)
        {
            decimal daysInYear = (decimal)365.0;
            if (DateTime.IsLeapYear(fromDate.Year))
            {
                daysInYear = (decimal)366.0;
            }
            // Both ends count, and times of day are dropped: a range ending on its start day is 1
            // day, and one ending 10 days later is 11.
            var days = (decimal)((toDate.Date - fromDate.Date).TotalDays + 1);
            return yearlyEntitlement * days / daysInYear;
        }
    }
}

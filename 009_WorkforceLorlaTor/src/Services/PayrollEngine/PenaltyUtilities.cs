using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Hour arithmetic shared by the penalty calculators. Only breaks that are set and unpaid are
    /// taken out of worked time.
    /// </summary>
    public static class PenaltyUtilities
    {
        /// <summary>
        /// Hours of the unpaid breaks that fall inside the range.
        /// </summary>
        public static decimal BreakHoursTaken(RosterTimeSpan range, RosterTimeSpan break1, RosterTimeSpan break2, RosterTimeSpan break3)
        {
            return BreakHoursTaken(range, break1) + BreakHoursTaken(range, break2) + BreakHoursTaken(range, break3);
        }

        private static decimal BreakHoursTaken(RosterTimeSpan range, RosterTimeSpan breakTime)
        {
            if (range == null || breakTime == null || !breakTime.IsValid || breakTime.IsPaid)
            {
                return 0;
            }

            RosterTimeSpan taken = range.Intersection(breakTime);
            return taken == null ? 0 : (decimal)taken.Duration.TotalHours;
        }

        /// <summary>
        /// Hours from start to end less breakMinutes.
        /// </summary>
        public static decimal HoursSubtractingBreaktime(DateTime start, DateTime end, int breakMinutes)
        {
            return (decimal)(end - start).TotalHours - breakMinutes / 60m;
        }

        /// <summary>
        /// Hours from start to end less the unpaid breaks inside them.
        /// </summary>
        public static decimal CalculateHoursWorkedExcludingBreaks(DateTime start, DateTime end, RosterTimeSpan break1, RosterTimeSpan break2, RosterTimeSpan break3)
        {
            return (decimal)(end - start).TotalHours - BreakHoursTaken(new RosterTimeSpan(start, end), break1, break2, break3);
        }

        /// <summary>
        /// Hours from start to end, breaks included; defaultValue when either time is unset
        /// (DateTime.MinValue or DateTime.MaxValue) or the end is before the start.
        /// </summary>
        public static decimal TryDecimalHoursIncBreak(DateTime start, DateTime end, decimal defaultValue)
        {
            if (start == DateTime.MinValue || start == DateTime.MaxValue ||
                end == DateTime.MinValue || end == DateTime.MaxValue || end < start)
            {
                return defaultValue;
            }

            return (decimal)(end - start).TotalHours;
        }
    }
}

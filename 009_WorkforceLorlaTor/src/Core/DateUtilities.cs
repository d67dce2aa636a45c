/*
 * Date helpers of the workforce code. The general ones (hhmm time codes, week-endings, ranges,
 * DateDiff, minimum and maximum, time intervals) are those of RENDALOR.Common.Extensions.DateExtensions,
 * reached here under the name the workforce code calls. The rest belong to rostering and payroll:
 * a site's roster cycle and payroll cycle run in whole weeks counted from its roster cycle start
 * date (the first day of a week), its standard working weeks repeat from that date as well, and an
 * employee's working hours repeat every WeekCycleCount of those weeks. Template rosters live in
 * the weeks from 1 January 1950.
 */
using System;
using RENDALOR.Common.Extensions;

namespace Workforce.LorlaTor.Core
{
    public static class DateUtilities
    {
        public static DateTime EncodeTime(DateTime source, int code)
        {
            return DateExtensions.EncodeTime(source, code);
        }

        public static int DecodeTime(DateTime source)
        {
            return DateExtensions.DecodeTime(source);
        }

        public static DateTime Weekending(DateTime source, DayOfWeek startDayOfWeek)
        {
            return DateExtensions.Weekending(source, startDayOfWeek);
        }

        public static DateTime DateInWeekending(DateTime weekending, DayOfWeek dayOfWeek)
        {
            return DateExtensions.DateInWeekending(weekending, dayOfWeek);
        }

        public static DateTime RebaseDate(DateTime source, DateTime weekending)
        {
            return DateExtensions.RebaseDate(source, weekending);
        }

        public static bool Between(DateTime source, DateTime startDate, DateTime endDate)
        {
            return DateExtensions.Between(source, startDate, endDate);
        }

        public static long DateDiff(DateTime then, DateInterval interval, DateTime now)
        {
            return DateExtensions.DateDiff(then, interval, now);
        }

        public static DateTime ToDateTime(int source)
        {
            return DateExtensions.ToDateTime(source);
        }

        public static DateTime Minimum(DateTime date1, DateTime date2)
        {
            return DateExtensions.Minimum(date1, date2);
        }

        public static DateTime Maximum(DateTime date1, DateTime date2)
        {
            return DateExtensions.Maximum(date1, date2);
        }

        public static DateTime NextTimeIntervalUp(DateTime source, long interval)
        {
            return DateExtensions.NextTimeIntervalUp(source, interval);
        }

        public static DateTime NextTimeIntervalDown(DateTime source, long interval)
        {
            return DateExtensions.NextTimeIntervalDown(source, interval);
        }

        /// <summary>
        /// The first day of the roster cycle that holds the week ending on weekending: 7, 14 or 28
        /// days long, the cycles following one another from rosterCycleStartDate.
        /// </summary>
        public static DateTime RosterCycleStartDate(DateTime weekending, DateTime rosterCycleStartDate, RosterCycle rosterCycle)
        {
            return CycleStartDate(weekending, rosterCycleStartDate, RosterCycleWeeks(rosterCycle));
        }

        /// <summary>
        /// The last day (the last week-ending) of the roster cycle that holds weekending.
        /// </summary>
        public static DateTime RosterCycleEndDate(DateTime weekending, DateTime rosterCycleStartDate, RosterCycle rosterCycle)
        {
            int weeks = RosterCycleWeeks(rosterCycle);
            return CycleStartDate(weekending, rosterCycleStartDate, weeks).AddDays(7 * weeks - 1);
        }

        /// <summary>
        /// The first day of the pay period that ends on weekending, the periods following one
        /// another from rosterCycleStartDate.
        /// </summary>
        public static DateTime PayrollCycleStartDate(DateTime weekending, DateTime rosterCycleStartDate, PayrollCycle payrollCycle)
        {
            return CycleStartDate(weekending, rosterCycleStartDate, PayrollCycleWeeks(payrollCycle));
        }

        /// <summary>
        /// Which of the site's standard working weeks (1 to standardWorkingWeekCount) the week holding
        /// date is, counting week 1 from the week of rosterCycleStartDate.
        /// </summary>
        public static int StandardWeekNumber(DateTime date, DateTime rosterCycleStartDate, int standardWorkingWeekCount, DayOfWeek startDayOfWeek)
        {
            int count = Math.Max(1, standardWorkingWeekCount);
            DateTime weekending = Weekending(date.Date, startDayOfWeek);
            DateTime firstWeekending = Weekending(rosterCycleStartDate.Date, startDayOfWeek);
            int weeks = (int)Math.Floor((weekending - firstWeekending).TotalDays / 7);
            return ((weeks % count) + count) % count + 1;
        }

        /// <summary>
        /// Which week (1 to weekCycleCount) of an employee's working hours cycle the standard
        /// working week is.
        /// </summary>
        public static int StandardWeekToRosterCycle(int weekCycleCount, int standardWeek)
        {
            if (weekCycleCount <= 1)
            {
                return 1;
            }
            return ((standardWeek - 1) % weekCycleCount + weekCycleCount) % weekCycleCount + 1;
        }

        /// <summary>
        /// The week-ending under which template rosters keep standard working week templateWeekNumber:
        /// week 1 ends in the first week of 1950, the next weeks follow it.
        /// </summary>
        public static DateTime TemplateWeekending(DayOfWeek startDayOfWeek, int templateWeekNumber)
        {
            return Weekending(new DateTime(1950, 1, 1), startDayOfWeek).AddDays(7 * (templateWeekNumber - 1));
        }

        private static int RosterCycleWeeks(RosterCycle rosterCycle)
        {
            switch (rosterCycle)
            {
                case RosterCycle.Fortnightly:
                    return 2;
                case RosterCycle.Monthly:
                    return 4;
                default:
                    return 1;
            }
        }

        private static int PayrollCycleWeeks(PayrollCycle payrollCycle)
        {
            switch (payrollCycle)
            {
                case PayrollCycle.Fortnightly:
                    return 2;
                case PayrollCycle.Monthly:
                case PayrollCycle.Every4Weeks:
                    return 4;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The first day of the cycle of the given number of weeks that holds the week ending on
        /// weekending, cycles being counted from cycleStartDate: the week that holds it starts a cycle.
        /// </summary>
        private static DateTime CycleStartDate(DateTime weekending, DateTime cycleStartDate, int weeks)
        {
            DateTime weekStart = weekending.AddDays(-6);
            int week = (int)Math.Ceiling((weekStart.Date - cycleStartDate.Date).TotalDays / 7);
            int weekInCycle = ((week % weeks) + weeks) % weeks;
            return weekStart.AddDays(-7 * weekInCycle);
        }
    }
}

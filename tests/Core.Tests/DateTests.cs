using System;
using Workforce.LorlaTor.Core;
using Xunit;

namespace Core.Tests
{
    public class DateTests
    {
        // Weeks run Monday to Sunday; 1 July 2024 is a Monday.
        private static readonly DateTime CycleStart = new DateTime(2024, 7, 1);

        [Fact]
        public void RosterCyclesFollowOneAnotherFromTheCycleStartDate()
        {
            Assert.Equal(new DateTime(2024, 7, 8), DateUtilities.RosterCycleStartDate(new DateTime(2024, 7, 14), CycleStart, RosterCycle.Weekly));
            Assert.Equal(new DateTime(2024, 7, 1), DateUtilities.RosterCycleStartDate(new DateTime(2024, 7, 14), CycleStart, RosterCycle.Fortnightly));
            Assert.Equal(new DateTime(2024, 7, 14), DateUtilities.RosterCycleEndDate(new DateTime(2024, 7, 7), CycleStart, RosterCycle.Fortnightly));
            Assert.Equal(new DateTime(2024, 7, 15), DateUtilities.RosterCycleStartDate(new DateTime(2024, 7, 21), CycleStart, RosterCycle.TwoWeeks));
            Assert.Equal(new DateTime(2024, 6, 17), DateUtilities.RosterCycleStartDate(new DateTime(2024, 6, 30), CycleStart, RosterCycle.Fortnightly));
            Assert.Equal(new DateTime(2024, 7, 1), DateUtilities.RosterCycleStartDate(new DateTime(2024, 7, 28), CycleStart, RosterCycle.Monthly));
            Assert.Equal(new DateTime(2024, 7, 28), DateUtilities.RosterCycleEndDate(new DateTime(2024, 7, 14), CycleStart, RosterCycle.FourWeeks));
            Assert.Equal(new DateTime(2024, 7, 29), DateUtilities.RosterCycleStartDate(new DateTime(2024, 8, 4), CycleStart, RosterCycle.Monthly));

            // The week that holds a cycle start date falling mid-week (the 1950 default, a Sunday)
            // is the first week of its cycle, as it is standard week 1.
            var sunday = new DateTime(1950, 1, 1);
            Assert.Equal(new DateTime(1949, 12, 26), DateUtilities.RosterCycleStartDate(new DateTime(1950, 1, 8), sunday, RosterCycle.Fortnightly));
            Assert.Equal(new DateTime(1950, 1, 9), DateUtilities.RosterCycleStartDate(new DateTime(1950, 1, 15), sunday, RosterCycle.Fortnightly));
        }

        [Fact]
        public void PayPeriodsStartOneTwoOrFourWeeksBeforeTheirEnd()
        {
            Assert.Equal(new DateTime(2024, 7, 8), DateUtilities.PayrollCycleStartDate(new DateTime(2024, 7, 14), CycleStart, PayrollCycle.Weekly));
            Assert.Equal(new DateTime(2024, 7, 1), DateUtilities.PayrollCycleStartDate(new DateTime(2024, 7, 14), CycleStart, PayrollCycle.Fortnightly));
            Assert.Equal(new DateTime(2024, 7, 15), DateUtilities.PayrollCycleStartDate(new DateTime(2024, 7, 21), CycleStart, PayrollCycle.Every2Weeks));
            Assert.Equal(new DateTime(2024, 7, 1), DateUtilities.PayrollCycleStartDate(new DateTime(2024, 7, 28), CycleStart, PayrollCycle.Monthly));
            // The four weekly cycle the Clubline and Attache exports offer.
            Assert.Equal(new DateTime(2024, 7, 1), DateUtilities.PayrollCycleStartDate(new DateTime(2024, 7, 28), CycleStart, PayrollCycle.FourWeeklyCycle));
            Assert.Equal(new DateTime(2024, 7, 29), DateUtilities.PayrollCycleStartDate(new DateTime(2024, 8, 25), CycleStart, PayrollCycle.Every4Weeks));
        }

        [Fact]
        public void StandardWeeksAgreeWithTheSiteSettingTheRosterCycleAndTemplates()
        {
            foreach (var start in new[] { new DateTime(1950, 1, 1), CycleStart, new DateTime(2023, 11, 15) })
            {
                foreach (var count in new[] { 1, 2, 3, 4 })
                {
                    var site = new SiteSetting { RosterCycleStartDateTime = start, NoStandardWorkingWeeks = count };

                    for (var weekending = new DateTime(2023, 10, 1); weekending < new DateTime(2025, 1, 1); weekending = weekending.AddDays(7))
                    {
                        // Any day of the week gives the number of its week.
                        Assert.Equal(site.StandardWorkingWeekNumber(weekending),
                            DateUtilities.StandardWeekNumber(weekending.AddDays(-3), start, count, DayOfWeek.Monday));
                    }
                }

                for (var weekending = new DateTime(2023, 10, 1); weekending < new DateTime(2025, 1, 1); weekending = weekending.AddDays(7))
                {
                    DateTime firstDay = DateUtilities.RosterCycleStartDate(weekending, start, RosterCycle.Fortnightly);
                    Assert.Equal(1, DateUtilities.StandardWeekNumber(firstDay, start, 2, DayOfWeek.Monday));
                }
            }

            // An employee's working hours repeat every WeekCycleCount standard weeks.
            Assert.Equal(1, DateUtilities.StandardWeekToRosterCycle(2, 3));
            Assert.Equal(2, DateUtilities.StandardWeekToRosterCycle(2, 4));
            Assert.Equal(1, DateUtilities.StandardWeekToRosterCycle(1, 4));
            Assert.Equal(3, DateUtilities.StandardWeekToRosterCycle(4, 3));

            // Template rosters keep each standard week in the weeks from 1950; week 1 is the week a
            // shift roster is created in (RosterCreatePresenter).
            Assert.Equal(DateUtilities.Weekending(new DateTime(1950, 1, 1), DayOfWeek.Monday), DateUtilities.TemplateWeekending(DayOfWeek.Monday, 1));
            Assert.Equal(new DateTime(1950, 1, 1), DateUtilities.TemplateWeekending(DayOfWeek.Monday, 1));
            Assert.Equal(new DateTime(1950, 1, 15), DateUtilities.TemplateWeekending(DayOfWeek.Monday, 3));
            Assert.Equal(new DateTime(1950, 1, 7), DateUtilities.TemplateWeekending(DayOfWeek.Sunday, 1));
            Assert.Equal(new DateTime(1950, 1, 28), DateUtilities.TemplateWeekending(DayOfWeek.Sunday, 4));
        }
    }
}

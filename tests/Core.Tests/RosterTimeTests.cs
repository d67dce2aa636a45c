using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters;
using Xunit;

namespace Core.Tests
{
    public class RosterTimeTests
    {
        private static readonly DateTime Wednesday = new DateTime(2024, 7, 3);

        private static DateTime At(DateTime day, int hours, int minutes = 0)
        {
            return day.Date.AddHours(hours).AddMinutes(minutes);
        }

        [Fact]
        public void HhmmTimesArePlacedOnTheDateAndAnEarlierEndCrossesMidnight()
        {
            var night = new RosterTimeSpan(2200, 600, Wednesday);

            Assert.Equal(At(Wednesday, 22), night.Start);
            Assert.Equal(At(Wednesday.AddDays(1), 6), night.End);
            Assert.Equal(TimeSpan.FromHours(8), night.Duration);
            Assert.Equal(TimeSpan.FromMinutes(210), new RosterTimeSpan(900, 1230, Wednesday).Duration);
            Assert.Equal(TimeSpan.FromHours(24), new RosterTimeSpan(930, 930, Wednesday).Duration);
            Assert.True(night.IsValid);
            Assert.False(new RosterTimeSpan().IsValid);
        }

        [Fact]
        public void TouchingSpansOverlapButShareNoTime()
        {
            var morning = new RosterTimeSpan(At(Wednesday, 9), At(Wednesday, 12)) { IsPaid = true };
            var afternoon = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 17));
            var lunch = new RosterTimeSpan(At(Wednesday, 11, 30), At(Wednesday, 12, 30));

            Assert.True(morning.Overlaps(afternoon));
            Assert.False(morning.Intersects(afternoon));
            Assert.Null(morning.Intersection(afternoon));
            Assert.False(morning.Overlaps(new RosterTimeSpan()));

            var shared = morning.Intersection(lunch);
            Assert.Equal(At(Wednesday, 11, 30), shared.Start);
            Assert.Equal(At(Wednesday, 12), shared.End);
            Assert.True(shared.IsPaid);
            Assert.True(lunch.Intersects(afternoon));
        }

        [Fact]
        public void BetweenCoversWithItsEndsWhileContainsLeavesTimeOnBothSides()
        {
            // As the roster editor uses them: a new shift over a whole break removes it (Between),
            // one strictly inside a break splits it in two (Contains).
            var breakTime = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 13));
            var sameTime = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 13));
            var inside = new RosterTimeSpan(At(Wednesday, 12, 15), At(Wednesday, 12, 45));
            var startOfBreak = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 12, 30));

            Assert.True(sameTime.Between(breakTime));
            Assert.False(sameTime.Contains(breakTime));
            Assert.False(inside.Between(breakTime));
            Assert.True(breakTime.Between(inside));
            Assert.True(breakTime.Contains(inside));
            Assert.False(breakTime.Contains(startOfBreak));
            Assert.True(breakTime.Between(startOfBreak));
        }

        [Fact]
        public void GracePeriodRuleTrimsABreakToItsLengthOrRoundsItUp()
        {
            // 30 minute breaks with 5 minutes grace, longer ones in 15 minute steps.
            var withinGrace = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 12, 34));
            withinGrace.AssertDurationGracePeriodRule(30, 15, 5);
            Assert.Equal(At(Wednesday, 12), withinGrace.Start);
            Assert.Equal(At(Wednesday, 12, 30), withinGrace.End);

            var tooLong = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 12, 38));
            tooLong.AssertDurationGracePeriodRule(30, 15, 5);
            Assert.Equal(At(Wednesday, 12, 45), tooLong.End);

            var shortBreak = new RosterTimeSpan(At(Wednesday, 12), At(Wednesday, 12, 10));
            shortBreak.AssertDurationGracePeriodRule(30, 15, 5);
            Assert.Equal(At(Wednesday, 12, 30), shortBreak.End);
        }

        [Fact]
        public void ScheduledHoursOfAWeekLeaveOutBreaksAndAddPaidLeave()
        {
            var container = new PayrollContainer { StartDate = new DateTime(2024, 7, 1), WeekendingDate = new DateTime(2024, 7, 7) };
            var employee = container.AddPayrollEmployee(Guid.NewGuid());

            var night = new PayrollDetail { IsRostered = true };
            night.Scheduled.Clock = new RosterTimeSpan(2200, 600, Wednesday);
            night.Scheduled.Break1 = new RosterTimeSpan(2330, 0, Wednesday);
            employee.AddPayrollDate(Wednesday).AddSummary(night);

            var leave = new PayrollDetail { IsLeave = true };
            leave.Actual.Clock = new RosterTimeSpan(900, 1636, Wednesday.AddDays(2));
            employee.AddPayrollDate(Wednesday.AddDays(2)).AddSummary(leave);

            Assert.Equal(30, night.Scheduled.BreakMinutes());
            Assert.Equal(7.5m, night.Scheduled.HoursExcludingBreak());
            Assert.Equal(0m, new RosterDateTime().HoursExcludingBreak());
            Assert.Equal(15.1m, employee.ScheduledHours(new DateTime(2024, 7, 7)));
            Assert.Equal(0m, employee.ScheduledHours(new DateTime(2024, 7, 14)));
        }

        [Fact]
        public void TemplateRosterClonerMovesShiftsIntoTheNewWeekWithinTheTradingDay()
        {
            // A Wednesday night shift of template week 1 (weeks Monday to Sunday), in an area whose
            // trading day starts at 06:00: times before 06:00 belong to the next calendar day.
            var templateWednesday = new DateTime(1949, 12, 28);
            var original = new RosterDetail { RosterDetailDate = templateWednesday };
            original.Scheduled.Clock = new RosterTimeSpan(2200, 200, templateWednesday);
            original.Scheduled.Break1 = new RosterTimeSpan(2330, 0, templateWednesday);
            var site = new SiteTarget { AreaStartOfDay = new DateTime(1950, 1, 1, 6, 0, 0) };
            var cloner = new TemplateRosterCloner(new EmployeeDbManager(), CostType.Scheduled);

            var clone = cloner.CloneRoster(new[] { original }, site, new DateTime(2024, 7, 7)).Single();

            Assert.Equal(Wednesday, clone.RosterDetailDate);
            Assert.Equal(At(Wednesday, 22), clone.Scheduled.Clock.Start);
            Assert.Equal(At(Wednesday.AddDays(1), 2), clone.Scheduled.Clock.End);
            Assert.Equal(At(Wednesday, 23, 30), clone.Scheduled.Break1.Start);
            Assert.Equal(At(Wednesday.AddDays(1), 0), clone.Scheduled.Break1.End);
            Assert.False(clone.Scheduled.Break2.IsValid);
            Assert.False(clone.Actual.IsValid);
            Assert.Equal(At(templateWednesday, 22), original.Scheduled.Clock.Start);

            // A trading day of 19 hours (06:00 to 01:00) cuts the shift at its end.
            site.OperationalMinutes = 19 * 60;
            clone = cloner.CloneRoster(new[] { original }, site, new DateTime(2024, 7, 7)).Single();
            Assert.Equal(At(Wednesday.AddDays(1), 1), clone.Scheduled.Clock.End);
        }
    }
}

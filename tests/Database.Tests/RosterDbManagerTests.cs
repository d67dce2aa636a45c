using System;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Rosters and their shifts (RosterDbManager, RosterDetailDbManager) through the program's
    /// container, on the SQL Server stand-in.
    /// </summary>
    [Collection("Database")]
    public class RosterDbManagerTests
    {
        private static readonly DateTime Weekending = new DateTime(2024, 7, 21);
        private static readonly DateTime Monday = Weekending.AddDays(-6);

        private readonly IUnityContainer m_container;
        private readonly IRosterManager m_rosters;
        private readonly IRosterDetailManager m_shifts;
        private readonly Guid m_groupId = Guid.NewGuid(), m_siteId = Guid.NewGuid();
        private readonly Area m_area;

        public RosterDbManagerTests()
        {
            m_container = new UnityContainer();
            new ServicesConfigurator().Configure(m_container);
            m_rosters = m_container.Resolve<IRosterManager>();
            m_shifts = m_container.Resolve<IRosterDetailManager>();

            m_area = new Area(Guid.NewGuid(), "Bistro") { SiteId = m_siteId, GroupId = m_groupId };
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, ADesc) VALUES (@p0, @p1, @p2, 'Bistro', 'BIS')",
                m_area.Id, m_siteId, m_groupId);
        }

        private static Guid NewEmployee(string firstName)
        {
            Guid id = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, FirstName, LastName) VALUES (@p0, @p1, 'Tester')", id, firstName);
            return id;
        }

        private static RosterDetail Shift(Guid employeeId, DateTime date, int startHour, int endHour)
        {
            var shift = new RosterDetail { RosterDetailDate = date };
            shift.Employee.Id = employeeId;
            shift.Scheduled.Clock = new RosterTimeSpan(date.AddHours(startHour), date.AddHours(endHour));
            return shift;
        }

        private Roster NewRoster()
        {
            return m_rosters.Create(m_area, Weekending, RosterStatus.Schedule, new SiteTarget { DaysOfOperation = 127, TargetWageAmount = 900 });
        }

        [Fact]
        public void RosterWithThreeShiftsIsSavedReadByWeekAndByEmployeeAndAShiftMovedAndRemoved()
        {
            Guid ann = NewEmployee("Ann"), bob = NewEmployee("Bob");
            Roster roster = NewRoster();
            RosterDetail annMonday = Shift(ann, Monday, 9, 17), annWednesday = Shift(ann, Monday.AddDays(2), 10, 14), bobMonday = Shift(bob, Monday, 16, 23);
            annMonday.Scheduled.Break1 = new RosterTimeSpan(Monday.AddHours(12), Monday.AddHours(12.5)) { IsPaid = true };
            foreach (RosterDetail shift in new[] { annMonday, annWednesday, bobMonday })
            {
                m_shifts.Create(roster, shift);
            }

            Roster read = m_rosters.Retrieve(m_area.Id, Weekending);
            Assert.Equal(roster.Id, read.Id);
            Assert.Equal(RosterStatus.Schedule, read.RosterStatus);
            Assert.Equal("Bistro", read.Area.Description);
            Assert.Equal(m_siteId, read.Area.SiteId);
            Assert.Equal(900m, read.TargetWageAmount);
            Assert.Equal(new[] { roster.Id }, m_rosters.RetrieveList(m_groupId, Weekending).Select(o => o.Id));

            RosterDetail[] week = m_shifts.RetrieveRosterDetail(m_siteId, Monday, Weekending).ToArray();
            Assert.Equal(new[] { annMonday.Id, bobMonday.Id, annWednesday.Id }, week.Select(o => o.Id));
            RosterDetail first = week[0];
            Assert.Equal(roster.Id, first.RosterId);
            Assert.Equal("Ann", first.Employee.FirstName);
            Assert.Equal(m_area.Id, first.Area.Id);
            Assert.Equal(Monday.AddHours(9), first.Scheduled.Clock.Start);
            Assert.Equal(Monday.AddHours(12.5), first.Scheduled.Break1.End);
            Assert.True(first.Scheduled.Break1.IsPaid);
            Assert.Equal(new[] { annMonday.Id }, m_shifts.RetrieveRosterDetailStartBased(new[] { m_area.Id }, new Employee(ann), Monday).Select(o => o.Id));

            annWednesday.RosterDetailDate = Monday.AddDays(3);
            annWednesday.Scheduled.Clock = new RosterTimeSpan(Monday.AddDays(3).AddHours(11), Monday.AddDays(3).AddHours(15));
            m_shifts.UpdateScheduled(annWednesday.Id, annWednesday);
            m_shifts.Delete(bobMonday.Id);

            RosterDetail[] shifts = m_shifts.Retrieve(roster.Id).ToArray();
            Assert.Equal(new[] { annMonday.Id, annWednesday.Id }, shifts.Select(o => o.Id));
            Assert.Equal(Monday.AddDays(3), shifts[1].RosterDetailDate);
            Assert.Equal(Monday.AddDays(3).AddHours(11), shifts[1].Scheduled.Clock.Start);
            Assert.Empty(m_shifts.RetrieveRosterDetailStartBased(new[] { m_area.Id }, new Employee(bob), Monday));
        }

        [Fact]
        public void ActivatingCompletingAndLockingSetTheStatusOfTheRosterCycle()
        {
            Assert.Equal(WeeklyRosterStatus.NotStarted, m_rosters.RetrieveRosterCycleStatus(m_groupId, Weekending, Weekending));
            Roster roster = NewRoster();
            m_rosters.Create(m_area, new DateTime(1950, 1, 1), RosterStatus.Template, null);
            Assert.Equal(WeeklyRosterStatus.Pending, m_rosters.RetrieveRosterCycleStatus(m_groupId, Weekending.AddDays(-7), Weekending));
            Assert.Equal(WeeklyRosterStatus.NotStarted, m_rosters.RetrieveRosterCycleStatus(m_groupId, Guid.NewGuid(), Weekending, Weekending));

            m_rosters.Activate(roster);
            Assert.Equal(WeeklyRosterStatus.Activated, m_rosters.RetrieveRosterCycleStatus(m_groupId, m_siteId, Weekending, Weekending));
            Assert.Equal(new[] { roster.Id }, m_rosters.RetrieveList(m_groupId, RosterStatus.InProgress).Select(o => o.Id));
            Assert.True(m_rosters.Retrieve(roster.Id).IsActivated);

            m_rosters.DeActivate(roster);
            Assert.Equal(WeeklyRosterStatus.Pending, m_rosters.RetrieveRosterCycleStatus(m_groupId, Weekending, Weekending));

            m_rosters.Complete(roster, false);
            Assert.Equal(WeeklyRosterStatus.Completed, m_rosters.RetrieveRosterCycleStatus(m_groupId, Weekending, Weekending));
            Assert.False(m_rosters.Retrieve(roster.Id).IsUserLocked);
            m_rosters.Complete(roster, true);
            Assert.True(roster.IsUserLocked);
            Assert.True(m_rosters.Retrieve(roster.Id).IsUserLocked);
            m_rosters.UnlockRoster(roster);
            Assert.False(m_rosters.Retrieve(roster.Id).IsUserLocked);

            Assert.Equal(new[] { (int)RosterStatus.Completed, (int)RosterStatus.Template },
                m_rosters.RetrieveAreaList(m_area.Id, RosterStatus.Completed, RosterStatus.Template).Select(o => (int)o.RosterStatus));
            Assert.Empty(m_rosters.RetrieveAreaList(m_area.Id, Weekending, RosterStatus.Schedule));
        }

        [Fact]
        public void RosterNamesAreNumberedWithinTheAreaAndTheEditorsChangesAreSaved()
        {
            Roster first = NewRoster(), second = NewRoster();
            Assert.Equal(first.Description + " (2)", second.Description);
            Assert.Equal(first.Description + " (3)", m_rosters.GenerateUniqueRosterName(second));

            second.Description = "Christmas week";
            second.Notes = "Extra bar staff";
            second.RevenueAmount = 1234.5m;
            second.RosterStatus = RosterStatus.Template;
            m_rosters.Update(second.Id, second);
            Roster read = m_rosters.Retrieve(second.Id);
            Assert.Equal(new object[] { "Christmas week", "Extra bar staff", 1234.5m, RosterStatus.Template },
                new object[] { read.Description, read.Notes, read.RevenueAmount, read.RosterStatus });
        }

        [Fact]
        public void ScheduledAndActualSidesAreSavedApartAndTheShiftsWeekdayKept()
        {
            Guid ann = NewEmployee("Ann");
            Roster roster = NewRoster();
            RosterDetail shift = Shift(ann, Monday, 9, 17);
            m_shifts.Create(roster, shift);
            Assert.Equal(2, Convert.ToInt32(DatabaseFixture.Scalar("SELECT DayOfWeekCodeId FROM RosterDetail WHERE Id=@p0", shift.Id)));

            var worked = (RosterDetail)shift.Clone();
            worked.Scheduled = new RosterDateTime();
            worked.Actual.Clock = new RosterTimeSpan(Monday.AddHours(8.5), Monday.AddHours(17.25));
            worked.IsApproved = true;
            m_shifts.UpdateActuals(shift.Id, worked);

            RosterDetail read = m_shifts.RetrieveRosterDetail(shift.Id);
            Assert.Equal(Monday.AddHours(9), read.Scheduled.Clock.Start);
            Assert.Equal(Monday.AddHours(17.25), read.Actual.Clock.End);
            Assert.True(read.IsApproved);

            var rescheduled = (RosterDetail)shift.Clone();
            rescheduled.Scheduled.Clock = new RosterTimeSpan(Monday.AddHours(10), Monday.AddHours(18));
            m_shifts.UpdateScheduled(shift.Id, rescheduled);
            read = m_shifts.RetrieveRosterDetail(shift.Id);
            Assert.Equal(Monday.AddHours(10), read.Scheduled.Clock.Start);
            Assert.Equal(Monday.AddHours(8.5), read.Actual.Clock.Start);
            Assert.True(read.IsApproved);

            m_shifts.SetAuctionId(shift.Id, 42);
            Assert.Equal(42, m_shifts.RetrieveRosterDetail(shift.Id).AuctionId);
            m_shifts.SetAuctionId(shift.Id, 0);
            Assert.Equal(DBNull.Value, DatabaseFixture.Scalar("SELECT AuctionId FROM RosterDetail WHERE Id=@p0", shift.Id));
        }

        [Fact]
        public void SundriesGoWithTheirShiftAndShiftsWithTheirRoster()
        {
            Guid ann = NewEmployee("Ann"), travel = Guid.NewGuid(), meal = Guid.NewGuid();
            Roster roster = NewRoster();
            RosterDetail monday = Shift(ann, Monday, 9, 17), tuesday = Shift(ann, Monday.AddDays(1), 9, 17);
            m_shifts.Create(roster, monday);
            m_shifts.Create(roster, tuesday);
            Func<Guid, long> sundries = id => Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM RosterSundry WHERE RosterDetailId=@p0", id));

            Assert.NotEqual(Guid.Empty, m_shifts.AddRosterSundry(monday.Id, travel));
            m_shifts.AddRosterSundry(monday.Id, meal);
            m_shifts.AddRosterSundry(tuesday.Id, meal);
            m_shifts.RemoveRosterSundry(monday.Id, travel);
            Assert.Equal(1L, sundries(monday.Id));

            m_shifts.Delete(monday.Id);
            Assert.Equal(0L, sundries(monday.Id));
            Assert.Equal(1L, sundries(tuesday.Id));

            m_rosters.Delete(roster.Id);
            Assert.Equal(0L, sundries(tuesday.Id));
            Assert.Null(m_shifts.RetrieveRosterDetail(tuesday.Id));
            Assert.Null(m_rosters.Retrieve(roster.Id));
        }
    }
}

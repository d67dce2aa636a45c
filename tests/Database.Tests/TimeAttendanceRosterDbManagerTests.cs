using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Timesheets: clock and actual times recorded against roster shifts, read back per day and
    /// week, approved, given sundries and grace periods, through the program's container.
    /// </summary>
    [Collection("Database")]
    public class TimeAttendanceRosterDbManagerTests
    {
        private static readonly DateTime Day = new DateTime(2024, 6, 4);
        private static readonly DateTime Weekending = new DateTime(2024, 6, 9);

        private readonly Guid m_groupId = Guid.NewGuid();
        private readonly Guid m_siteId = Guid.NewGuid();
        private readonly Guid m_areaId = Guid.NewGuid();
        private readonly Guid m_rosterId = Guid.NewGuid();

        public TimeAttendanceRosterDbManagerTests()
        {
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Harbour Hotel')", m_siteId, m_groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description) VALUES (@p0, @p1, @p1, @p2, 'Kitchen')", m_areaId, m_siteId, m_groupId);
            InsertRoster(m_rosterId, m_areaId, Weekending);
        }

        private static ITimeAttendanceRosterManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<ITimeAttendanceRosterManager>();
        }

        private static void InsertRoster(Guid rosterId, Guid areaId, DateTime weekending)
        {
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate, RosterStatusCodeId) VALUES (@p0, @p1, @p2, @p3, 2)",
                rosterId, areaId, weekending.AddDays(-6), weekending);
        }

        private static Guid InsertEmployee(string firstName)
        {
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, FirstName, LastName) VALUES (@p0, @p1, 'Smith')", employeeId, firstName);
            return employeeId;
        }

        /// <summary>
        /// A scheduled shift from 9 to 5 on the date.
        /// </summary>
        private static Guid InsertShift(Guid rosterId, Guid? employeeId, DateTime date)
        {
            Guid id = Guid.NewGuid();
            DatabaseFixture.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", id, rosterId, employeeId, date, date.AddHours(9), date.AddHours(17));
            return id;
        }

        [Fact]
        public void ClockOnAndOffAreRecordedAgainstAShiftReadBackAsTheDaysTimesheetAndApproved()
        {
            ITimeAttendanceRosterManager manager = Manager();
            Guid employeeId = InsertEmployee("Alice");
            Guid shiftId = InsertShift(m_rosterId, employeeId, Day);
            Guid userId = Guid.NewGuid();

            RosterDetail shift = manager.Retrieve(shiftId);
            shift.Clock.Clock = new RosterTimeSpan(Day.AddHours(8).AddMinutes(57), Day.AddHours(17).AddMinutes(4));
            shift.Actual.Clock = new RosterTimeSpan(Day.AddHours(9), Day.AddHours(17));
            shift.Actual.Break1 = new RosterTimeSpan(Day.AddHours(12), Day.AddHours(12.5));
            shift.Status = TimeAttendanceRosterDetailStatus.Modified;
            manager.Update(shift.Id, shift);

            RosterDetail read = manager.RetrieveList(userId, Day).Single(o => o.Id == shiftId);
            Assert.Equal("Alice", read.Employee.FirstName);
            Assert.Equal(new[] { m_areaId, m_siteId }, new[] { read.Area.Id, read.Area.SiteId });
            Assert.Equal(Day.AddHours(9), read.Scheduled.Clock.Start);
            Assert.Equal(new[] { Day.AddHours(8).AddMinutes(57), Day.AddHours(17).AddMinutes(4) }, new[] { read.Clock.Clock.Start, read.Clock.Clock.End });
            Assert.Equal(7.5m, read.Actual.HoursExcludingBreak());
            Assert.False(read.IsApproved);

            var approver = new SecurityUser { Id = userId };
            read.Approve(new DateTime(2024, 6, 5, 10, 30, 0), approver);
            manager.Update(read.Id, read);

            RosterDetail approved = manager.Retrieve(shiftId);
            Assert.True(approved.IsApproved);
            Assert.Equal(new DateTime(2024, 6, 5, 10, 30, 0), approved.ApproveDateTime);
            Assert.Equal(userId, approved.ApprovingUser.Id);
            Assert.Equal(Day.AddHours(12.5), approved.Actual.Break1.End);

            manager.Delete(shiftId);
            Assert.Null(manager.Retrieve(shiftId));
        }

        [Fact]
        public void AClockReadFromATimeClockIsKept()
        {
            string faceId = "FID" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Manager().Create(new TimeAttendanceLog
            {
                ActivityDateTime = Day.AddHours(8).AddMinutes(59), ActivityType = TimeAttendanceType.ClockOn,
                PayrollNumber = faceId, TerminalName = "Front door", ApplicationCode = "FACEID"
            });

            Assert.Equal(Day.AddHours(8).AddMinutes(59),
                DatabaseFixture.Scalar("SELECT ActivityDateTime FROM TimeAttendanceLog WHERE PayrollNumber=@p0 AND ActivityType=5 AND TerminalName='Front door' AND ApplicationCode='FACEID'", faceId));
        }

        [Fact]
        public void TimesheetsHoldTheEmployeesShiftsOfTheDayOrSiteWeekInTheUsersDepartments()
        {
            ITimeAttendanceRosterManager manager = Manager();
            Guid otherAreaId = Guid.NewGuid();
            Guid otherRosterId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description) VALUES (@p0, @p1, @p1, @p2, 'Bar')", otherAreaId, m_siteId, m_groupId);
            InsertRoster(otherRosterId, otherAreaId, Weekending);
            Guid userId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName, AreaSecurity) VALUES (@p0, @p1, 1)", userId, "kitchen" + userId.ToString("N"));
            DatabaseFixture.Execute("INSERT INTO SecUserDepartment (SecUserId, AreaId) VALUES (@p0, @p1)", userId, m_areaId);

            Guid employeeId = InsertEmployee("Bob");
            Guid kitchenToday = InsertShift(m_rosterId, employeeId, Day);
            Guid kitchenTomorrow = InsertShift(m_rosterId, employeeId, Day.AddDays(1));
            Guid barToday = InsertShift(otherRosterId, employeeId, Day);
            Guid openShift = InsertShift(m_rosterId, null, Day);
            Guid[] shifts = { kitchenToday, kitchenTomorrow, barToday, openShift };

            Assert.Equal(new[] { kitchenToday }, manager.RetrieveList(userId, Day).Select(o => o.Id).Where(shifts.Contains).ToArray());
            Assert.Equal(new[] { kitchenToday, kitchenTomorrow }, manager.RetrieveList(m_siteId, userId, Weekending).Select(o => o.Id).Where(shifts.Contains).ToArray());
            Assert.Empty(manager.RetrieveList(m_siteId, userId, Weekending.AddDays(7)).Where(o => shifts.Contains(o.Id)));
            Assert.Empty(manager.RetrieveList(Guid.NewGuid(), userId, Weekending).Where(o => shifts.Contains(o.Id)));

            Assert.Equal(new[] { barToday, kitchenToday }.OrderBy(o => o),
                manager.RetrieveList(Guid.NewGuid(), Day).Select(o => o.Id).Where(shifts.Contains).OrderBy(o => o));
        }

        [Fact]
        public void ANewShiftGoesIntoItsAreasRosterOfTheWeekOrANewInactiveOne()
        {
            ITimeAttendanceRosterManager manager = Manager();
            DatabaseFixture.Execute("INSERT INTO Config (GroupId, ConfigName, ConfigKey, ConfigValue) VALUES (@p0, 'SITE', 'StartDayOfWeek', 'Monday')", m_groupId);
            Area area = new Area(m_areaId) { GroupId = m_groupId };
            Guid employeeId = InsertEmployee("Carol");

            var inThisWeek = new RosterDetail { Area = area, RosterDetailDate = Day.AddDays(2), Employee = new Employee { Id = employeeId } };
            manager.CheckRosterExists(inThisWeek);
            Assert.Equal(m_rosterId, inThisWeek.RosterId);

            var nextWeek = new RosterDetail { Area = area, RosterDetailDate = Day.AddDays(7), Employee = new Employee { Id = employeeId } };
            nextWeek.Actual.Clock = new RosterTimeSpan(nextWeek.RosterDetailDate.AddHours(10), nextWeek.RosterDetailDate.AddHours(14));
            manager.Create(nextWeek);
            Assert.NotEqual(Guid.Empty, nextWeek.RosterId);
            Assert.Equal(Weekending.AddDays(7), DatabaseFixture.Scalar("SELECT WeekendingDate FROM Roster WHERE Id=@p0 AND AreaId=@p1", nextWeek.RosterId, m_areaId));
            Assert.Equal((int)RosterStatus.Inactive, DatabaseFixture.Scalar("SELECT RosterStatusCodeId FROM Roster WHERE Id=@p0", nextWeek.RosterId));
            Assert.Equal(nextWeek.RosterDetailDate.AddHours(14), manager.Retrieve(nextWeek.Id).Actual.Clock.End);
            Assert.Equal(3, DatabaseFixture.Scalar("SELECT DayOfWeekCodeId FROM RosterDetail WHERE Id=@p0", nextWeek.Id));

            var alsoNextWeek = new RosterDetail { Area = area, RosterDetailDate = Day.AddDays(8) };
            manager.ForceRoster(alsoNextWeek, RosterStatus.Pending);
            Assert.Equal(nextWeek.RosterId, alsoNextWeek.RosterId);
            manager.ForceRoster(alsoNextWeek, RosterStatus.Pending);
            Assert.Equal(nextWeek.RosterId, alsoNextWeek.RosterId);
        }

        [Fact]
        public void TheEmployeesGracePeriodComesBeforeTheAreasAndNoneIsEmpty()
        {
            ITimeAttendanceRosterManager manager = Manager();
            var gracePeriods = new Workforce.LorlaTor.Services.Database.GracePeriodDbManager();
            Guid employeeId = InsertEmployee("Dan");
            var shift = new RosterDetail { Area = new Area(m_areaId), Employee = new Employee { Id = employeeId } };

            Assert.Equal(Guid.Empty, manager.RetrieveGracePeriod(shift).Id);

            var areaGrace = new GracePeriod { ReferenceCode = GracePeriodReferenceCode.Area, ReferenceId = m_areaId, ClockOn = 5, StartIncrement = 15, EndIncrement = 15 };
            gracePeriods.LinkGracePeriod(areaGrace);
            Assert.Equal(areaGrace.Id, manager.RetrieveGracePeriod(shift).Id);

            var employeeGrace = new GracePeriod { ReferenceCode = GracePeriodReferenceCode.Employee, ReferenceId = employeeId, ClockOn = 7, StartIncrement = 5, EndIncrement = 5 };
            gracePeriods.LinkGracePeriod(employeeGrace);
            GracePeriod applied = manager.RetrieveGracePeriod(shift);
            Assert.Equal(employeeGrace.Id, applied.Id);
            Assert.Equal(7, applied.ClockOn);
        }

        [Fact]
        public void SundriesMarkTheirShiftsOfTheGroupAndDatesUntilCleared()
        {
            ITimeAttendanceRosterManager manager = Manager();
            Guid shiftId = InsertShift(m_rosterId, InsertEmployee("Eve"), Day);
            Guid mealAllowance = Guid.NewGuid();

            Guid first = manager.AddRosterSundry(shiftId, mealAllowance);
            Guid second = manager.AddRosterSundry(shiftId, mealAllowance);
            Assert.NotEqual(first, second);

            Assert.Equal(new[] { shiftId }, manager.RetrieveRecordsWithSundries(m_groupId, Day, Day).ToArray());
            Assert.Equal(new[] { shiftId }, manager.RetrieveRecordsWithSundries(m_groupId, Day.AddDays(-6), Day).ToArray());
            Assert.Empty(manager.RetrieveRecordsWithSundries(m_groupId, Day.AddDays(1), Day.AddDays(7)));
            Assert.Empty(manager.RetrieveRecordsWithSundries(Guid.NewGuid(), Day, Day));

            manager.ClearRosterSundries(shiftId);
            Assert.Empty(manager.RetrieveRecordsWithSundries(m_groupId, Day, Day));
        }

        [Fact]
        public void CancelledShiftsAreLockedAndRostersLockedByAUserAreListed()
        {
            ITimeAttendanceRosterManager manager = Manager();
            Guid shiftId = InsertShift(m_rosterId, InsertEmployee("Fay"), Day);
            RosterDetail shift = manager.Retrieve(shiftId);
            Assert.False(shift.IsLocked);

            shift.Approve(Day.AddDays(1), new SecurityUser { Id = Guid.NewGuid() });
            shift.Status = TimeAttendanceRosterDetailStatus.Cancelled;
            manager.Update(shift.Id, shift);
            Assert.True(manager.Retrieve(shiftId).IsLocked);

            Assert.DoesNotContain(m_rosterId, manager.RetrieveLockedRosters());
            DatabaseFixture.Execute("UPDATE Roster SET IsUserLocked=1 WHERE Id=@p0", m_rosterId);
            Assert.Contains(m_rosterId, manager.RetrieveLockedRosters());
        }
    }
}

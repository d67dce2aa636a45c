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
    /// Timesheet shifts and what reaches them from outside the timesheet: the clocks that a FaceID
    /// kiosk's poll keeps, and the leave on the employee's calendar day.
    /// </summary>
    [Collection("Database")]
    public class TimeAttendanceClockTests
    {
        private static readonly DateTime Day = new DateTime(2024, 6, 4);

        private readonly Guid m_groupId = Guid.NewGuid();
        private readonly Guid m_areaId = Guid.NewGuid();
        private readonly Guid m_employeeId = Guid.NewGuid();
        private readonly Guid m_shiftId = Guid.NewGuid();

        public TimeAttendanceClockTests()
        {
            Guid rosterId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Kitchen')", m_areaId, m_groupId);
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate, RosterStatusCodeId) VALUES (@p0, @p1, @p2, @p3, 2)",
                rosterId, m_areaId, Day.AddDays(-1), Day.AddDays(5));
            DatabaseFixture.Execute("INSERT INTO Employee (Id, FirstName, LastName, GroupId, DefaultAreaId) VALUES (@p0, 'Carol', 'Jones', @p1, @p2)", m_employeeId, m_groupId, m_areaId);
            DatabaseFixture.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", m_shiftId, rosterId, m_employeeId, Day, Day.AddHours(9), Day.AddHours(17));
        }

        private static ITimeAttendanceRosterManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<ITimeAttendanceRosterManager>();
        }

        [Fact]
        public void ClocksPolledFromAKioskOfTheEmployeesAreaAreAppliedToTheirShift()
        {
            int faceId = new Random().Next(100000, int.MaxValue);
            Guid kioskId = Guid.NewGuid();
            string kiosk = "Door " + kioskId.ToString("N");
            DatabaseFixture.Execute("INSERT INTO AlvotoFaceId (FaceId, EmployeeId, GroupId) VALUES (@p0, @p1, @p2)", faceId, m_employeeId, m_groupId);
            DatabaseFixture.Execute("INSERT INTO KioskParam (Id, SiteId, Name, DeviceTypeId) VALUES (@p0, @p1, @p2, 5)", kioskId, m_areaId, kiosk);
            DatabaseFixture.Execute("INSERT INTO KioskArea (KioskId, AreaId) VALUES (@p0, @p1)", kioskId, m_areaId);

            ITimeAttendanceRosterManager manager = Manager();
            foreach (var clock in new[] { Tuple.Create(8.95, TimeAttendanceType.ClockOn), Tuple.Create(12.0, TimeAttendanceType.BreakBegin),
                Tuple.Create(12.5, TimeAttendanceType.BreakEnd), Tuple.Create(17.05, TimeAttendanceType.ClockOff) })
            {
                manager.Create(new TimeAttendanceLog
                {
                    ActivityDateTime = Day.AddHours(clock.Item1), ActivityType = clock.Item2,
                    PayrollNumber = faceId.ToString(), TerminalName = kiosk, ApplicationCode = "FACEID"
                });
            }

            RosterDetail shift = manager.Retrieve(m_shiftId);
            Assert.Equal(new[] { Day.AddHours(8.95), Day.AddHours(17.05), Day.AddHours(12), Day.AddHours(12.5) },
                new[] { shift.Clock.Clock.Start, shift.Clock.Clock.End, shift.Clock.Break1.Start, shift.Clock.Break1.End });
            Assert.Equal(new[] { Day.AddHours(8.95), Day.AddHours(17.05), Day.AddHours(12), Day.AddHours(12.5) },
                new[] { shift.Actual.Clock.Start, shift.Actual.Clock.End, shift.Actual.Break1.Start, shift.Actual.Break1.End });
            Assert.Equal(4L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM TimeAttendanceLog WHERE TerminalName=@p0", kiosk)));
        }

        [Fact]
        public void AShiftCarriesTheLeaveOfItsEmployeesCalendarDay()
        {
            ITimeAttendanceRosterManager manager = Manager();
            Assert.False(manager.Retrieve(m_shiftId).IsLeave);

            int dayTypeId = new Random().Next(1000, int.MaxValue);
            DatabaseFixture.Execute("INSERT INTO DayType (Id, Description, IsLeave, IsLeavePaid) VALUES (@p0, @p1, 1, 1)", dayTypeId, "Annual " + dayTypeId);
            DatabaseFixture.Execute(@"INSERT INTO CalendarEmployee (Id, EmployeeId, CalendarDate, DayTypeId, IsFullDay, IsPaid, AreaId)
                VALUES (@p0, @p1, @p2, @p3, 1, 1, @p4)", Guid.NewGuid(), m_employeeId, Day, dayTypeId, m_areaId);

            RosterDetail shift = manager.RetrieveList(Guid.NewGuid(), Day).Single(o => o.Id == m_shiftId);
            Assert.True(shift.IsLeave);
            Assert.Equal(dayTypeId, shift.NotAvailable.DayType.Id);
            Assert.True(shift.NotAvailable.IsFullDay && shift.NotAvailable.IsPaid);
            Assert.Equal(m_areaId, shift.NotAvailable.Area.Id);
        }
    }
}

using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class TimeAttendanceTests
    {
        private static KioskActivityRequest Activity(Guid employeeId, Guid rosterDetailId, TimeAttendanceType type, DateTime time)
        {
            return new KioskActivityRequest
            {
                Id = Guid.NewGuid(), KioskId = SampleData.Kiosk, EmployeeId = employeeId, RosterDetailId = rosterDetailId,
                AreaId = SampleData.Bar, ActivityType = type, ActivityTime = time
            };
        }

        [Fact]
        public void ShiftIsClockedOnBreakTakenAndClockedOff()
        {
            var manager = new TimeAttendanceRosterRESTManager();
            DateTime day = SampleData.ShiftDay;

            manager.StartShift(Activity(SampleData.Alice, SampleData.AliceShift, TimeAttendanceType.ClockOn, day.AddHours(8).AddMinutes(57)));
            manager.StartBreak(Activity(SampleData.Alice, SampleData.AliceShift, TimeAttendanceType.BreakStart, day.AddHours(12)));
            manager.EndBreak(Activity(SampleData.Alice, SampleData.AliceShift, TimeAttendanceType.BreakEnd, day.AddHours(12).AddMinutes(30)));

            RosterDetail shift = manager.CurrentShift(day.AddHours(13), SampleData.Alice, SampleData.Site);
            Assert.Equal(SampleData.AliceShift, shift.Id);
            Assert.Equal(day.AddHours(8).AddMinutes(57), shift.Actual.Clock.Start);
            Assert.Equal(day.AddHours(12), shift.Actual.Break1.Start);
            Assert.Equal(day.AddHours(12).AddMinutes(30), shift.Actual.Break1.End);

            manager.EndShift(Activity(SampleData.Alice, SampleData.AliceShift, TimeAttendanceType.ClockOff, day.AddHours(17).AddMinutes(2)));
            Assert.Null(manager.CurrentShift(day.AddHours(18), SampleData.Alice, SampleData.Site));

            // The week's summary shows the shift as worked.
            RosterDetailSummary worked = new KioskRESTManager().RetrieveRosterSummary(SampleData.Alice, new DateTime(2024, 3, 10), false).Single();
            Assert.Equal(day.AddHours(17).AddMinutes(2), worked.Clock.End);
            Assert.Equal("Kitchen", worked.Area);
        }

        [Fact]
        public void AvailableAndCurrentShiftsAreFound()
        {
            var manager = new TimeAttendanceRosterRESTManager();
            DateTime day = SampleData.ShiftDay;

            RosterDetail available = manager.RetrieveAvailableShiftsForKiosk(SampleData.Bob, SampleData.Kiosk, day).Single();
            Assert.Equal(SampleData.BobShift, available.Id);
            Assert.Equal("Bar", available.Area.Description);
            Assert.Equal(day.AddHours(16), available.Scheduled.Clock.Start);
            Assert.Null(manager.CurrentShift(day, SampleData.Bob, SampleData.Site));

            manager.StartShift(Activity(SampleData.Bob, available.Id, TimeAttendanceType.ClockOn, day.AddHours(15).AddMinutes(55)));
            Assert.Empty(manager.RetrieveAvailableShiftsForKiosk(SampleData.Bob, SampleData.Kiosk, day));
            Assert.Equal(SampleData.BobShift, manager.CurrentShift(day.AddHours(16), SampleData.Bob, SampleData.Site).Id);

            // Carol has no shift rostered: clocking on starts one.
            manager.StartShift(Activity(SampleData.Carol, Guid.Empty, TimeAttendanceType.ClockOn, day.AddHours(10)));
            RosterDetail started = manager.CurrentShift(day.AddHours(10), SampleData.Carol, SampleData.Site);
            Assert.NotEqual(Guid.Empty, started.Id);
            Assert.Equal("Bar", started.Area.Description);
            Assert.Equal(day.AddHours(10), started.Actual.Clock.Start);
        }
    }
}

using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class CalendarTests
    {
        private static EmployeeLeaveRequest Leave(Guid employeeId, DateTime from, DateTime to)
        {
            return new EmployeeLeaveRequest
            {
                Employee = new Employee(employeeId), GroupId = SampleData.Group, DayType = new DayType(2, "Annual Leave"),
                RequestedDateTime = DateTime.Now, FromDateTime = from, ToDateTime = to, RequestReason = "Family visit"
            };
        }

        [Fact]
        public void LeaveRequestIsMadeAndItsAuditLogRead()
        {
            var manager = new CalendarRESTManager();

            LeaveRequestResponse response = manager.Request(SampleData.Bob, new[] { Leave(SampleData.Bob, new DateTime(2024, 4, 8), new DateTime(2024, 4, 10)) });
            Assert.False(response.IsError);

            EmployeeLeaveAuditLog entry = manager.RetrieveAuditLog(SampleData.Bob, new DateTime(2024, 4, 1), new DateTime(2024, 4, 30), false).Single();
            Assert.Equal(LeaveRequestAuditType.LeaveRequest, entry.RequestType);
            Assert.Equal(new DateTime(2024, 4, 8), entry.FromDateTime);
            Assert.Equal("Family visit", entry.Comment);
            Assert.Equal(3, manager.RetrieveEmployeeCalendar(new Employee(SampleData.Bob), 4, 2024).Count());

            // The site blocks leave over Christmas: the server refuses such a request.
            Assert.NotEmpty(manager.RetrieveBlockedDatesForEmployee(SampleData.Bob, new DateTime(2024, 12, 1), new DateTime(2024, 12, 31)));
            Assert.True(manager.Request(SampleData.Bob, new[] { Leave(SampleData.Bob, new DateTime(2024, 12, 23), new DateTime(2024, 12, 23)) }).IsError);
        }

        [Fact]
        public void PublicCalendarIsRead()
        {
            var days = new CalendarRESTManager().RetrievePublicCalendar(new Calendar(SampleData.PublicHolidays), new DateTime(2024, 1, 1), new DateTime(2024, 3, 31)).ToList();

            Assert.Equal(new[] { "New Year's Day", "Australia Day", "Good Friday" }, days.Select(d => d.Description));
            Assert.Equal(new DateTime(2024, 3, 29), days[2].CalendarDate);
            Assert.Equal(PublicDayType.GeneralPublicHoliday, days[0].DayTypeCode);
        }
    }
}

using System;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class ErrorTests
    {
        [Fact]
        public void ServerErrorReachesTheCallerWithItsReason()
        {
            // The server answers 500 to a leave request for an employee it does not know.
            Guid unknown = Guid.NewGuid();
            var request = new EmployeeLeaveRequest { Employee = new Employee(unknown), FromDateTime = new DateTime(2024, 5, 1), ToDateTime = new DateTime(2024, 5, 1) };

            var error = Assert.Throws<Exception>(() => new CalendarRESTManager().Request(unknown, new[] { request }));
            Assert.Contains("does not exist", error.Message);
        }
    }
}

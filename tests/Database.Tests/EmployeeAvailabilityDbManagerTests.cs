using System;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The periods of the week in which an employee is not available, through the program's
    /// container.
    /// </summary>
    [Collection("Database")]
    public class EmployeeAvailabilityDbManagerTests
    {
        private static IEmployeeAvailabilityManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IEmployeeAvailabilityManager>();
        }

        [Fact]
        public void AvailabilityIsSavedAndDecidesWhetherTheEmployeeIsAvailableForAShift()
        {
            IEmployeeAvailabilityManager manager = Manager();
            Guid employeeId = Guid.NewGuid();
            DateTime monday = new DateTime(2024, 6, 3);

            var availability = new EmployeeAvailability();
            availability.Availability(DayOfWeek.Monday).Add(new RosterTimeSpan(monday.AddHours(9), monday.AddHours(12)));
            availability.Availability(DayOfWeek.Friday).Add(new RosterTimeSpan(monday.AddDays(4).AddHours(22), monday.AddDays(5).AddHours(2)));
            manager.Create(employeeId, availability);

            EmployeeAvailability read = manager.RetrieveAvailability(employeeId);
            Assert.Equal("Unavailable 09:00-12:00", read.ToString(DayOfWeek.Monday));
            Assert.False(read.IsAvailable(monday.AddDays(7), monday.AddDays(7).AddHours(10), monday.AddDays(7).AddHours(14)));
            Assert.True(read.IsAvailable(monday.AddDays(7), monday.AddDays(7).AddHours(12), monday.AddDays(7).AddHours(17)));
            Assert.False(read.IsAvailable(monday.AddDays(4), monday.AddDays(4).AddHours(23), monday.AddDays(5).AddHours(3)));
            Assert.True(read.IsAvailableForFullDay(DayOfWeek.Tuesday));

            availability.Availability(DayOfWeek.Monday).Clear();
            manager.Create(employeeId, availability);
            read = manager.RetrieveAvailability(employeeId);
            Assert.True(read.IsAvailableForFullDay(DayOfWeek.Monday));
            Assert.False(read.IsAvailableForFullDay(DayOfWeek.Friday));
            Assert.True(manager.RetrieveAvailability(Guid.NewGuid()).IsAvailableForFullDay(DayOfWeek.Friday));
        }
    }
}

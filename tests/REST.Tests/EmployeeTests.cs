using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class EmployeeTests
    {
        [Fact]
        public void EmployeeIsFoundByCard()
        {
            var manager = new EmployeeRESTManager();

            Employee bob = manager.Retrieve("1002", SampleData.Group);
            Assert.Equal(SampleData.Bob, bob.Id);
            Assert.Equal("Jones", bob.LastName);
            Assert.Null(manager.Retrieve("9999", SampleData.Group));

            // A card given to Carol finds her from then on.
            Assert.False(manager.EmployeeCardExists("1500", SampleData.Group));
            manager.AddEmployeeCard(SampleData.Carol, SampleData.Group, "1500");
            Assert.Equal(SampleData.Carol, manager.Retrieve("1500").Id);
            Assert.Equal("Carol White", manager.RetrieveEmployeeCard(SampleData.Group, "1500").EmployeeName);
        }

        [Fact]
        public void UnavailableTimesAreSetAndRead()
        {
            var manager = new EmployeeAvailabilityRESTManager();

            manager.SetDayAvailability(SampleData.Carol, DayOfWeek.Monday, new[]
            {
                new EmployeeUnavailableRecord { EmployeeId = SampleData.Carol, DayOfWeek = DayOfWeek.Monday, StartTime = 900, EndTime = 1300 }
            });

            EmployeeUnavailableRecord monday = manager.RetrieveList(SampleData.Carol).Single();
            Assert.Equal(DayOfWeek.Monday, monday.DayOfWeek);
            Assert.Equal(900, monday.StartTime);
            Assert.Equal(1300, monday.EndTime);
        }
    }
}

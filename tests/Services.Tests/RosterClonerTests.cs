using System;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Rosters;
using Xunit;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// A roster created from a template, as the roster creation wizard does: the template's shifts
    /// move onto the new week with their scheduled times, under the employee's current classification,
    /// and start unapproved with no actual times.
    /// </summary>
    public class RosterClonerTests
    {
        [Fact]
        public void RosterIsClonedFromATemplate()
        {
            var bar = new Area(Guid.NewGuid(), "Bar");
            var ann = new Employee(Guid.NewGuid()) { FirstName = "Ann", LastName = "Lee" };
            var barStaff = new EmployeeType(Guid.NewGuid()) { Description = "Bar staff" };
            var level2 = new WageClassification(Guid.NewGuid()) { Rate = 25m, Description = "Level 2" };
            var employeeManager = new Fake<IEmployeeManager>().On("RetrieveEmployeeClassifications", a => new Collection<EmployeeTypeClassification>
            {
                new EmployeeTypeClassification { Employee = ann, EmployeeType = barStaff, WageClassification = level2, IsFirst = true },
            });

            // The template week ends Sunday 8 January 1950: a Monday day shift and a Friday night shift.
            DateTime monday = new DateTime(1950, 1, 2), friday = new DateTime(1950, 1, 6);
            RosterDetail day = Shift(bar, ann, monday, monday.AddHours(9), monday.AddHours(17));
            day.ScheduledEmployeeTypeId = barStaff.Id;
            day.ScheduledClassificationCodeId = Guid.NewGuid(); // a level the employee no longer has
            day.Approve(monday, new SecurityUser());
            day.Actual.Clock = new RosterTimeSpan(monday.AddHours(9), monday.AddHours(18));
            RosterDetail night = Shift(bar, new Employee(), friday, friday.AddHours(20), friday.AddHours(26));
            var siteTarget = new SiteTarget { AreaStartOfDay = new DateTime(1950, 1, 1, 6, 0, 0), OperationalMinutes = 22 * 60 };

            var cloner = new TemplateRosterCloner(employeeManager.Object, CostType.Scheduled);
            Collection<RosterDetail> cloned = cloner.CloneRoster(new[] { day, night }, siteTarget, new DateTime(2025, 6, 15));

            Assert.Equal(2, cloned.Count);
            RosterDetail mondayShift = cloned[0], fridayShift = cloned[1];
            Assert.Equal(new DateTime(2025, 6, 9), mondayShift.RosterDetailDate);
            Assert.Equal(new DateTime(2025, 6, 9, 9, 0, 0), mondayShift.Scheduled.Clock.Start);
            Assert.Equal(new DateTime(2025, 6, 9, 17, 0, 0), mondayShift.Scheduled.Clock.End);
            Assert.Equal(ann.Id, mondayShift.Employee.Id);
            Assert.Equal(barStaff.Id, mondayShift.ScheduledEmployeeTypeId);
            Assert.Equal(level2.Id, mondayShift.ScheduledClassificationCodeId);
            Assert.False(mondayShift.IsApproved);
            Assert.False(mondayShift.Actual.IsValid);

            // An unfilled shift keeps no employee; the night shift still ends at 02:00 on Saturday.
            Assert.Equal(Guid.Empty, fridayShift.Employee.Id);
            Assert.Equal(new DateTime(2025, 6, 13, 20, 0, 0), fridayShift.Scheduled.Clock.Start);
            Assert.Equal(new DateTime(2025, 6, 14, 2, 0, 0), fridayShift.Scheduled.Clock.End);
        }

        private static RosterDetail Shift(Area area, Employee employee, DateTime date, DateTime start, DateTime end)
        {
            var detail = new RosterDetail { Id = Guid.NewGuid(), RosterDetailDate = date, Area = area, Employee = employee };
            detail.Scheduled.Clock = new RosterTimeSpan(start, end);
            return detail;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.RosterAvailability;
using Xunit;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// Who can take a Wednesday shift in the bar, which only bar staff may work: one employee per
    /// rule (on leave, limited to the kitchen, a kitchen hand, rostered in the kitchen that day,
    /// on a rostered day off) and one who is free.
    /// </summary>
    public class AvailabilityTests
    {
        [Fact]
        public void EmployeesAreSuitableForAShiftUnderEachRule()
        {
            DateTime weekending = new DateTime(2025, 6, 15), wednesday = weekending.AddDays(-4);
            var barStaff = new EmployeeType(Guid.NewGuid()) { Description = "Bar staff" };
            var kitchenHand = new EmployeeType(Guid.NewGuid()) { Description = "Kitchen hand" };
            var bar = new Area(Guid.NewGuid(), "Bar") { IsSpecificEmployeeType = true };
            bar.AddEmployeeType(barStaff);
            var kitchen = new Area(Guid.NewGuid(), "Kitchen");
            var roster = new Roster { Id = Guid.NewGuid(), Area = bar, Weekending = weekending };
            var container = new PayrollContainer { StartDate = weekending.AddDays(-6), WeekendingDate = weekending, GroupId = Guid.NewGuid(), CostType = CostType.Roster };

            var classifications = new Dictionary<Guid, Collection<EmployeeTypeClassification>>();
            var areas = new EmployeeAreaLookupDictionary();
            var employees = new List<Employee>();
            Func<string, EmployeeType, Area, Employee> add = (name, type, area) =>
            {
                var employee = new Employee(Guid.NewGuid()) { FirstName = name, LastName = "Smith", LimitByArea = true };
                var level = new WageClassification(Guid.NewGuid()) { Rate = 25m, Description = "Level 2" };
                classifications[employee.Id] = new Collection<EmployeeTypeClassification>
                {
                    new EmployeeTypeClassification { Employee = employee, EmployeeType = type, WageClassification = level, IsFirst = true }
                };
                areas.AddEmployeeArea(employee.Id, area.Id);
                employees.Add(employee);
                return employee;
            };
            Func<Employee, PayrollDate> wednesdayOf = employee =>
                container.AddPayrollEmployee(new PayrollEmployee(employee.Id) { Employee = employee }).AddPayrollDate(wednesday);

            add("Ann", barStaff, bar);
            PayrollDate benOnLeave = wednesdayOf(add("Ben", barStaff, bar));
            benOnLeave.LeaveDayType = new DayType(1, "Annual leave") { IsLeave = true };
            benOnLeave.IsFullDayLeave = true;
            benOnLeave.AddSummary(new PayrollDetail { IsLeave = true, Area = new SimpleArea(bar), StartTime = wednesday.AddHours(9), EndTime = wednesday.AddHours(17) });
            add("Cat", barStaff, kitchen);
            add("Dan", kitchenHand, bar);
            wednesdayOf(add("Eve", barStaff, bar)).AddSummary(new PayrollDetail { IsRostered = true, Area = new SimpleArea(kitchen), StartTime = wednesday.AddHours(11), EndTime = wednesday.AddHours(15) });
            wednesdayOf(add("Fay", barStaff, bar)).StandardDayType = WorkingHoursCategory.RDO;

            var employeeManager = new Fake<IEmployeeManager>()
                .On("set_AutoReadEmployeeCards", a => null)
                .On("RetrieveSummaryList", a => employees)
                .On("RetrieveEmployeeAreaLookup", a => areas)
                .On("RetrieveEmployeeClassifications", a => classifications[(Guid)a[0]]);
            var availabilityManager = new Fake<IEmployeeAvailabilityManager>()
                .On("RetrieveAvailability", a => new EmployeeAvailability());

            // A manager who may see live wage rates.
            var user = new SecurityUser(Guid.NewGuid(), "manager", false) { Group = new SecurityGroup() };
            var security = new SecurityManager(new WorkforcePermissionDictionary());
            security.SetUserToken(new UserToken(user.Group.AccessKey));
            security.SetAccess(SecurityFlag.LiveWagesHourlyRate, true);

            var generator = new EmployeeAvailabilityGenerator(employeeManager.Object, availabilityManager.Object);
            List<EmployeeAvailabilityRecord> records = generator.GenerateAvailability(container, wednesday, roster, null, user).ToList();

            Assert.Equal(new Dictionary<string, EmployeeSuitability>
                {
                    { "Ann", EmployeeSuitability.Available }, { "Ben", EmployeeSuitability.ConflictsWithCalendar },
                    { "Cat", EmployeeSuitability.InvalidAreaEmployee }, { "Dan", EmployeeSuitability.InvalidAreaEmployeeType },
                    { "Eve", EmployeeSuitability.AlreadyScheduled }, { "Fay", EmployeeSuitability.ScheduledRDO },
                },
                records.ToDictionary(o => o.Classification.Employee.FirstName, o => o.Suitability));
            Assert.Equal("Annual leave for day", records.Single(o => o.Suitability == EmployeeSuitability.ConflictsWithCalendar).AvailabilityString);
            Assert.All(records, o => Assert.Equal(25m, o.WageRate));
        }
    }
}

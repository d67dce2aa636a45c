using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// PayrollPreprocesser.Preprocess, built by the program's container, reading a week's rosters
    /// from the database into a payroll container, and the container costed by ShiftPayrollEngine.
    /// </summary>
    [Collection("Database")]
    public class PayrollPreprocesserTests
    {
        /// <summary>
        /// The program's container with the default site settings.
        /// </summary>
        private static IUnityContainer Program()
        {
            var program = new UnityContainer();
            new ServicesConfigurator().Configure(program);
            program.RegisterInstance<IConfiguration>(WorkforceDefaultConfiguration.DefaultConfiguration());
            return program;
        }

        [Fact]
        public void RosterOfTheWeekIsReadIntoThePayrollContainer()
        {
            Guid groupId = Guid.NewGuid(), siteId = Guid.NewGuid(), areaId = Guid.NewGuid(), employeeId = Guid.NewGuid(), calendarId = Guid.NewGuid();
            Guid awardId = Guid.NewGuid(), wageRateId = Guid.NewGuid(), level1Id = Guid.NewGuid(), employeeTypeId = Guid.NewGuid(), dutyId = Guid.NewGuid();
            Guid rosterId = Guid.NewGuid(), mondayShiftId = Guid.NewGuid(), wednesdayShiftId = Guid.NewGuid();
            var weekending = new DateTime(2024, 7, 21);
            DateTime monday = weekending.AddDays(-6), wednesday = weekending.AddDays(-4);

            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, ADesc) VALUES (@p0, @p1, @p2, 'Bistro', 'BIS')", areaId, siteId, groupId);
            DatabaseFixture.Execute(@"INSERT INTO WorkType (Id, Code, Description, IsElegibleForPublicHolidayLeave)
                SELECT 0, 'C', 'Casual', 1 WHERE NOT EXISTS (SELECT 1 FROM WorkType WHERE Id = 0)");
            DatabaseFixture.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, 'Hospitality award')", awardId);
            DatabaseFixture.Execute(@"INSERT INTO WageRate (Id, Description, DerivationMethodCodeId, IsActive, WorkTypeId, WageAwardId)
                VALUES (@p0, 'Hospitality casual', @p1, 1, 0, @p2)", wageRateId, (int)WageRateDerivationMethod.Classification, awardId);
            DatabaseFixture.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 1, 25.5, 'Level 1')", level1Id, wageRateId);
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, WageRateId) VALUES (@p0, @p1)", employeeTypeId, wageRateId);
            DatabaseFixture.Execute(@"INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, CalendarId, EmployStatusCodeId)
                VALUES (@p0, @p1, 'Grace', 'Hopper', @p2, @p3, 2)", employeeId, groupId, areaId, calendarId);
            DatabaseFixture.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 1)",
                employeeId, employeeTypeId, level1Id);
            DatabaseFixture.Execute("INSERT INTO Code (Id, CodesMasterID, Description) VALUES (@p0, @p1, 'Waiting')", dutyId, NonStaticCode.Duties);
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate) VALUES (@p0, @p1, @p2, @p3)",
                rosterId, areaId, monday, weekending);
            const string shift = @"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime,
                SchedBreakStart1, SchedBreakEnd1, SchedEmployeeTypeId, SchedClassificationCodeId, SchedDutyCodeId)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)";
            DatabaseFixture.Execute(shift, mondayShiftId, rosterId, employeeId, monday, monday.AddHours(9), monday.AddHours(17),
                monday.AddHours(12), monday.AddHours(12.5), employeeTypeId, level1Id, dutyId);
            DatabaseFixture.Execute(shift, wednesdayShiftId, rosterId, employeeId, wednesday, wednesday.AddHours(10), wednesday.AddHours(14),
                null, null, employeeTypeId, level1Id, dutyId);

            // The week's preprocessing as the program's container builds it, on these rows alone.
            PayrollContainer container = Program().Resolve<PayrollPreprocesser>().Preprocess(SecurityUser.SupportUser.Id, weekending, groupId, CostType.Projected);

            PayrollEmployee payrollEmployee = container.Employees.Single();
            Assert.Equal("Hopper", payrollEmployee.Employee.LastName);
            Assert.Equal(new[] { monday, wednesday }, payrollEmployee.PayrollDates.Select(o => o.CalendarDate).OrderBy(o => o));
            PayrollDetail mondayShift = payrollEmployee.PayrollDates.Single(o => o.CalendarDate == monday).Summary.Single();
            Assert.Equal(mondayShiftId, mondayShift.RosterDetailId);
            Assert.Equal(rosterId, mondayShift.RosterId);
            Assert.Equal(areaId, mondayShift.Area.Id);
            Assert.Equal(siteId, mondayShift.Area.SiteId);
            Assert.Equal("Bistro", mondayShift.Area.Description);
            Assert.Equal("BIS", mondayShift.Area.Abbreviation);
            Assert.Equal("Waiting", mondayShift.DutyCode.Description);
            Assert.Equal(employeeTypeId, mondayShift.EmployeeTypeId);
            Assert.Equal(level1Id, mondayShift.WageClassificationId);
            Assert.Equal(wageRateId, mondayShift.EmployeeTypeWageRateId);
            Assert.Equal(monday.AddHours(9), mondayShift.StartTime);
            Assert.Equal(monday.AddHours(17), mondayShift.EndTime);
            Assert.Equal(monday.AddHours(12), mondayShift.Break1.Start);
            Assert.Equal(7.5m, mondayShift.TotalHours);
            Assert.Equal(25.5m, mondayShift.AppliedHourlyRate);
            Assert.True(mondayShift.IsRostered && mondayShift.IsApproved);
            PayrollDetail wednesdayShift = payrollEmployee.PayrollDates.Single(o => o.CalendarDate == wednesday).Summary.Single();
            Assert.Equal(wednesdayShiftId, wednesdayShift.RosterDetailId);
            Assert.Equal(4m, wednesdayShift.TotalHours);
            Assert.False(wednesdayShift.HasBreak);

            // Costed: the ordinary hours of each shift at the classification's rate.
            PayrollActivity[] pay = new ShiftPayrollEngine().Calculate(container).OrderBy(o => o.ApplicableFrom).ToArray();
            Assert.Equal(new[] { mondayShiftId, wednesdayShiftId }, pay.Select(o => o.RosterDetailId));
            Assert.All(pay, o => Assert.Equal((int)PayItemTypeCode.Standard, o.PayItemType.Id));
            Assert.All(pay, o => Assert.Equal("Normal Wages", o.Description));
            Assert.Equal(new[] { 7.5m, 4m }, pay.Select(o => o.PayItemUnits));
            Assert.All(pay, o => Assert.Equal(25.5m, o.PayItemRate));
            Assert.Equal(293.25m, pay.Sum(o => o.PayItemAmount));
        }

        [Fact]
        public void LeaveOfAnEmployeeWithoutAnEmployeeTypeIsTakenIn()
        {
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, EmployStatusCodeId) VALUES (@p0, @p1, 'Anna', 'Smith', 2)", employeeId, Guid.NewGuid());
            IUnityContainer program = Program();
            PayrollEmployee employee = new PayrollContainer().AddPayrollEmployee(employeeId);
            employee.Employee = program.Resolve<IEmployeeManager>().Retrieve(employeeId);

            program.Resolve<PayrollPreprocesser>().ProcessLeave(employee.AddPayrollDate(new DateTime(2024, 7, 15)), new Leave { DayType = new DayType { IsLeave = true } }, Guid.Empty);

            Assert.True(employee.PayrollDates.Single().Summary.Single().IsLeave);
        }
    }
}

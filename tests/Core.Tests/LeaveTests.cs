using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Core.Tests
{
    public class LeaveTests
    {
        [Fact]
        public void PaidPartDayLeaveCountsItsMinutesAndDescribesItself()
        {
            var annual = new DayType(1, "Annual Leave") { IsLeave = true, IsLeavePaid = true };
            var leave = new Leave { DayType = annual, StartTime = 900, EndTime = 1230, IsPaid = true, IsPaidInAdvance = true };
            leave.Area.Description = "Bar";
            var day = new DateTime(2024, 7, 3);

            Assert.Equal(210m, leave.PartDayLeaveMinutes);
            Assert.Equal((double)leave.PartDayLeaveMinutes, new RosterTimeSpan(leave.StartTime, leave.EndTime, day).Duration.TotalMinutes);

            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var employee = new Employee { FirstName = "Jane", LastName = "Citizen" };
                string nl = Environment.NewLine;
                Assert.Equal("Jane Citizen" + nl + "Is on PAID (in Advance) 'Annual Leave'" + nl + "On Wednesday, 03 July 2024" + nl +
                    "from 09:00 to 12:30" + nl + "With costs allocated to 'Bar'", leave.Description(employee, day));

                leave.IsPaid = false;
                Assert.Equal(0m, leave.PartDayLeaveMinutes);
                Assert.StartsWith("Is on UNPAID 'Annual Leave'", leave.Description(day));

                leave.IsPaid = true;
                leave.IsFullDay = true;
                Assert.Equal(0m, leave.PartDayLeaveMinutes);
                Assert.Equal("Is Rostered Day Off On the range of days selected" + nl,
                    new Leave { DayType = new DayType(7, "Rostered Day Off") { IsLeave = true } }.Description(null, new[] { day, day.AddDays(1) }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var copy = (Leave)leave.Clone();
            copy.DayType.Description = "Sick Leave";
            Assert.Equal("Annual Leave", leave.DayType.Description);
        }

        [Fact]
        public void LeaveEngineTakesLeaveAndAccruesEachEntitlementByItsRule()
        {
            var container = new PayrollContainer { StartDate = new DateTime(2024, 7, 1), WeekendingDate = new DateTime(2024, 7, 7), GroupId = Guid.NewGuid() };
            var employee = container.AddPayrollEmployee(Guid.NewGuid());

            var annual = new DayType(1, "Annual Leave") { IsLeave = true, IsLeavePaid = true };
            var perYear = new LeaveEntitlement { Description = "Annual", DayType = annual, RuleType = LeaveEntitlementRuleType.HoursPerYear, RuleAmount = 152m };
            perYear.AddLeaveHour(annual);
            var bonus = new DayType(2, "Bonus Leave") { IsLeave = true, IsLeavePaid = true };
            var aboveThreshold = new LeaveEntitlement { DayType = bonus, RuleType = LeaveEntitlementRuleType.HoursWorkedAboveThreshold, RuleAmount = 0.1m, RuleMinimumLimit = 10m };
            employee.SetLeaveEntitlements(new[] { new EmployeeLeaveEntitlement { Entitlement = perYear }, new EmployeeLeaveEntitlement { Entitlement = aboveThreshold } });
            Assert.Equal("Annual - Annual Leave", perYear.ToString());

            // Monday: 9:00 to 17:30 with an unpaid half hour; Tuesday: 7.6 hours of annual leave.
            var monday = employee.AddPayrollDate(new DateTime(2024, 7, 1));
            var shift = new PayrollDetail { IsRostered = true, IsApproved = true };
            shift.Actual.Clock = new RosterTimeSpan(900, 1730, monday.CalendarDate);
            shift.Actual.Break1 = new RosterTimeSpan(1200, 1230, monday.CalendarDate);
            monday.AddSummary(shift);
            var tuesday = employee.AddPayrollDate(new DateTime(2024, 7, 2));
            tuesday.LeaveDayType = annual;
            var leave = new PayrollDetail { IsLeave = true };
            leave.Actual.Clock = new RosterTimeSpan(900, 1636, tuesday.CalendarDate);
            tuesday.AddSummary(leave);

            var results = new LeavePayrollEngine().ProcessLeave(container).ToList();

            Assert.Equal(3, results.Count);
            Assert.All(results, o => Assert.Equal(employee.Employee.Id, o.EmployeeId));
            Assert.Equal(-7.6m, results.Single(o => o.Amount < 0 && o.DayTypeId == 1).Amount);
            // 152 hours a year, for the 7 days of the week in a leap year.
            Assert.Equal(152m * 7 / 366, results.Single(o => o.Amount > 0 && o.DayTypeId == 1).Amount);
            // 8 hours worked and 7.6 of leave, 10 hours before accrual starts, 0.1 an hour after.
            Assert.Equal(0.56m, results.Single(o => o.DayTypeId == 2).Amount);
        }
    }
}

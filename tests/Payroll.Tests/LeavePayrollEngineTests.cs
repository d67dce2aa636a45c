using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Payroll.Tests
{
    /// <summary>
    /// A week with leave: the King's Birthday holiday on Monday is not worked, Tuesday to Thursday
    /// are 7.5 hour shifts and Friday is a day of annual leave, longer than Friday's 7.6 standard
    /// working hours. ShiftPayrollEngine.Calculate pays the leave (LeaveCalculator) and
    /// LeavePayrollEngine.ProcessLeave turns the week into leave balance changes.
    /// </summary>
    public class LeavePayrollEngineTests
    {
        private static readonly DateTime Mon = PayrollWeek.Monday, Fri = Mon.AddDays(4);

        private readonly DayType m_annualLeave = new DayType(1, "Annual Leave") { IsLeave = true, IsLeavePaid = true };
        private readonly DayType m_personalLeave = new DayType(2, "Personal Leave") { IsLeave = true, IsLeavePaid = true };
        private readonly DayType m_longService = new DayType(3, "Long Service Leave") { IsLeave = true, IsLeavePaid = true };
        private readonly PayrollWeek m_week = new PayrollWeek();
        private readonly PayrollDetail m_holiday, m_leave;

        public LeavePayrollEngineTests()
        {
            m_week.PublicHoliday(Mon, "King's Birthday");
            m_holiday = m_week.PublicHolidayLeave(Mon, "09:00");
            for (int day = 1; day <= 3; day++)
            {
                m_week.Shift(Mon.AddDays(day), "09:00", "17:00", "12:00", "12:30");
            }
            m_leave = m_week.Leave(Fri, m_annualLeave, "09:00", "17:00");
            m_week.Day(Fri).StandardWorkingHours = 7.6m;
        }

        [Fact]
        public void CalculatePaysTheLeaveAndWarnsOfMoreLeaveThanStandardHours()
        {
            m_week.Calculate();

            PayrollActivity holiday = Assert.Single(m_holiday.Payroll);
            Assert.Equal("Leave On Public Holiday 5 8 x 20.00", PayrollWeek.Describe(holiday));
            Assert.Equal(13, holiday.PayItemTargetId);
            Assert.Equal(0, holiday.ProcessRecord);

            PayrollActivity leave = Assert.Single(m_leave.Payroll);
            Assert.Equal("Annual Leave 5 8 x 20.00", PayrollWeek.Describe(leave));
            Assert.Equal(m_annualLeave.Id, leave.PayItemTargetId);
            Assert.Equal(1, leave.ProcessRecord);
            Assert.Equal(Fri.AddHours(9), leave.ApplicableTo);

            Assert.Equal(new[] { "Normal Wages 0 7.5 x 20.00" }, m_week.Pay(Mon.AddDays(2)));

            PayrollWarning warning = Assert.Single(m_week.PayrollEmployee.Warnings);
            Assert.Equal(PayrollWarningType.LeaveExceedStandardHours, warning.WarningType);
            Assert.Equal(Fri, warning.Date);
        }

        [Fact]
        public void ProcessLeaveTakesTheLeaveFromTheBalanceAndAccruesEachEntitlement()
        {
            EmployeeLeaveEntitlement annual = new EmployeeLeaveEntitlement();
            annual.Entitlement.DayType = m_annualLeave;
            annual.Entitlement.RuleType = LeaveEntitlementRuleType.HoursPerYear;
            annual.Entitlement.RuleAmount = 152;
            annual.Entitlement.AddLeaveHour(m_annualLeave);

            EmployeeLeaveEntitlement personal = new EmployeeLeaveEntitlement();
            personal.Entitlement.DayType = m_personalLeave;
            personal.Entitlement.RuleType = LeaveEntitlementRuleType.PercentOfHoursWorked;
            personal.Entitlement.RuleAmount = 10;
            personal.Entitlement.IsOrdinaryHours = true;
            personal.Entitlement.AddApplicableHour(m_annualLeave);
            personal.Entitlement.AddLeaveHour(m_personalLeave);

            EmployeeLeaveEntitlement longService = new EmployeeLeaveEntitlement();
            longService.Entitlement.DayType = m_longService;
            longService.Entitlement.RuleType = LeaveEntitlementRuleType.HoursWorkedAboveThreshold;
            longService.Entitlement.RuleAmount = 0.1m;
            longService.Entitlement.RuleMinimumLimit = 30;

            m_week.PayrollEmployee.SetLeaveEntitlements(new[] { annual, personal, longService });
            m_week.Calculate();

            List<LeaveBalanceActivity> changes = new LeavePayrollEngine().ProcessLeave(m_week.Container).ToList();

            // Annual leave: the 8 hours taken, and 152 hours a year for the week's 7 of 365 days.
            // Personal leave: 10% of the 22.5 ordinary hours worked, the 8 hours paid for the
            // holiday (paid as ordinary time) and the 8 hours of annual leave.
            // Long service: 0.1 for each of the 38.5 hours paid past 30.
            Assert.Equal(new[] { 1, 1, 2, 3 }, changes.Select(o => o.DayTypeId));
            Assert.Equal(-8m, changes[0].Amount);
            Assert.Equal(2.915068m, Math.Round(changes[1].Amount, 6));
            Assert.Equal(3.85m, changes[2].Amount);
            Assert.Equal(0.85m, changes[3].Amount);
            Assert.All(changes, o => Assert.Equal(m_week.Employee.Id, o.EmployeeId));
            Assert.All(changes, o => Assert.Equal(PayrollWeek.Weekending, o.WeekendingDate));
            Assert.All(changes, o => Assert.Equal(m_week.Container.GroupId, o.GroupId));
        }
    }
}

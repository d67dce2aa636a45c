using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Payroll.Tests
{
    /// <summary>
    /// A payroll container for one week of one employee (Ann Lee, a casual bar attendant at
    /// $20.00 an hour), filled as PayrollPreprocesser fills it: payroll dates with their standard
    /// hours, approved rostered shifts with actual times and rates, leave and public holiday records.
    /// The week runs from Monday 9 June 2025, a public holiday, to Sunday 15 June 2025.
    /// </summary>
    internal sealed class PayrollWeek
    {
        public static readonly DateTime Monday = new DateTime(2025, 6, 9);
        public static readonly DateTime Weekending = Monday.AddDays(6);

        public readonly PayrollContainer Container = new PayrollContainer();
        public readonly Employee Employee;
        public readonly PayrollEmployee PayrollEmployee;
        public readonly EmployeeTypeClassification Classification;
        public readonly Area Bar = new Area { Id = Guid.NewGuid(), Description = "Bar" };
        public readonly Guid RosterId = Guid.NewGuid();

        public PayrollWeek()
        {
            Container.StartDate = Monday;
            Container.WeekendingDate = Weekending;
            Container.GroupId = Guid.NewGuid();
            Container.CostType = CostType.Actual;

            Employee = new Employee(Guid.NewGuid()) { FirstName = "Ann", LastName = "Lee", CalendarId = Guid.NewGuid(), DefaultArea = Bar };
            EmployeeType type = new EmployeeType(Guid.NewGuid()) { Description = "Casual bar attendant" };
            type.BreakTimeSetup.SetBreakSetup(1, new BreakTimeSetupDetail { IsEnabled = true, MinutesWorked = 300, IsFromStartOfDay = true, Entitlement = 30 });
            WageClassification level = new WageClassification(Guid.NewGuid()) { Rate = 20m, Description = "Level 1" };
            Classification = new EmployeeTypeClassification { Employee = Employee, EmployeeType = type, WageClassification = level, IsFirst = true };
            Employee.EmployeeTypeClassification.Add(Classification);

            PayrollEmployee = Container.AddPayrollEmployee(new PayrollEmployee(Employee.Id) { Employee = Employee });
        }

        public EmployeeType EmployeeType
        {
            get { return Classification.EmployeeType; }
        }

        public void PublicHoliday(DateTime date, string description)
        {
            Container.AddPublicCalendarRecord(Employee.CalendarId, new CalendarPublic(date, PublicDayType.GeneralPublicHoliday) { Description = description });
        }

        /// <summary>
        /// A penalty of the employee's type, valid every day.
        /// </summary>
        public Penalty Penalty(PenaltyClassification classification, string description)
        {
            Penalty penalty = new Penalty(Guid.NewGuid(), description);
            penalty.PenaltyType.Classification = classification;
            penalty.SetIsValidEveryDay();
            EmployeeType.Penalties.Add(penalty);
            return penalty;
        }

        public PayrollDate Day(DateTime date)
        {
            PayrollDate day = PayrollEmployee.PayrollDates.FirstOrDefault(o => o.CalendarDate == date.Date);
            if (day != null) return day;

            day = PayrollEmployee.AddPayrollDate(date);
            day.StandardDayType = (WorkingHoursCategory)WorkingHoursCategory.Normal.Clone();
            day.StandardWorkingHours = 8;
            day.StandardLeaveHours = 8;
            day.StandardPublicHolidayHours = 8;
            day.IsLoaded = true;
            return day;
        }

        /// <summary>
        /// An approved shift in the bar under the employee's classification; times are "HH:mm", an
        /// end at or before the start lies on the next day, as does a break before the start.
        /// </summary>
        public PayrollDetail Shift(DateTime date, string start, string end, string breakStart = null, string breakEnd = null)
        {
            PayrollDetail shift = Record(date, start, end);
            shift.RosterDetailId = Guid.NewGuid();
            shift.IsRostered = true;
            shift.IsApproved = true;
            shift.EmployeeTypeId = EmployeeType.Id;
            shift.WageClassificationId = Classification.WageClassification.Id;
            if (breakStart != null)
            {
                shift.Break1 = new RosterTimeSpan(Time(date, breakStart, shift.StartTime), Time(date, breakEnd, shift.StartTime));
            }
            Day(date).AddSummary(shift);
            return shift;
        }

        /// <summary>
        /// A day of paid leave of the given kind, as PayrollPreprocesser.ProcessLeave records it.
        /// </summary>
        public PayrollDetail Leave(DateTime date, DayType dayType, string start, string end)
        {
            PayrollDetail leave = Record(date, start, end);
            leave.IsLeave = true;
            Day(date).LeaveDayType = dayType;
            Day(date).IsLeaveDayType = true;
            Day(date).AddSummary(leave);
            return leave;
        }

        /// <summary>
        /// The public holiday leave of a holiday not worked, as PayrollPreprocesser adds it.
        /// </summary>
        public PayrollDetail PublicHolidayLeave(DateTime date, string start)
        {
            PayrollDetail leave = Record(date, start, start);
            leave.EndTime = leave.StartTime.AddHours((double)Day(date).StandardPublicHolidayHours);
            leave.IsLeave = true;
            leave.IsPublicHoliday = true;
            Day(date).AddSummary(leave);
            return leave;
        }

        private PayrollDetail Record(DateTime date, string start, string end)
        {
            PayrollDetail record = new PayrollDetail();
            record.CostType = Container.CostType;
            record.RosterId = RosterId;
            record.Area = new SimpleArea(Bar);
            record.EmployeeTypeWageRateId = EmployeeType.WageRate.Id;
            record.AppliedHourlyRate = Classification.AppliedWageRate();
            record.BaseHourlyRate = Classification.BaseWageRate();
            record.LeaveHourlyRate = Classification.LeaveWageRate();
            record.StartTime = Time(date, start, DateTime.MinValue);
            record.EndTime = Time(date, end, record.StartTime);
            record.Actual.IsApproved = true;
            return record;
        }

        /// <summary>
        /// The time of day on the date, or on the next day when it is not after the given time.
        /// </summary>
        private static DateTime Time(DateTime date, string time, DateTime after)
        {
            DateTime result = date.Date.Add(TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture));
            return result <= after ? result.AddDays(1) : result;
        }

        public IEnumerable<PayrollActivity> Calculate()
        {
            return new ShiftPayrollEngine().Calculate(Container);
        }

        /// <summary>
        /// The day's activities as "description pay item type units x rate", in the order of the
        /// day's records.
        /// </summary>
        public string[] Pay(DateTime date)
        {
            return Day(date).Summary.SelectMany(o => o.Payroll).Select(Describe).ToArray();
        }

        public static string Describe(PayrollActivity activity)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.##} x {3:0.00}",
                activity.Description, activity.PayItemType.Id, activity.PayItemUnits, activity.PayItemRate);
        }
    }
}

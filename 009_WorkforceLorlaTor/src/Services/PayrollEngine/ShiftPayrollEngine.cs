using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Costs the shifts of a payroll container (see PayrollPreprocesser). For each employee whose
    /// payroll has changed, each payroll date and each valid, approved rostered shift of it:
    /// - the ordinary hours (less unpaid breaks) are paid at the classification's wage rate, one
    ///   activity for each calendar day the shift falls on;
    /// - then each penalty calculator takes the penalties it finds for the shift's classification,
    ///   public calendar day and standard day type: a calculator that is split each day works on
    ///   each day's part of the shift in turn and its activities (ordinary and overtime ranges)
    ///   replace the ordinary hours of that part, as do those of the penalties a calculator
    ///   overwrites standard wages with; the penalties of classifications that an applying
    ///   calculator overrides are left out;
    /// - then the shift's sundries, and after all shifts the day's penalties (break times, broken
    ///   workdays, allowances per day).
    /// Then come the employee's recurring penalties, the leave (LeaveCalculator) and the warnings:
    /// overlapping shifts, missing breaks, shifts under a classification the employee does not
    /// have, auctioned shifts, shifts when the employee is unavailable or after the visa expired,
    /// and more leave on a day than its standard hours. The activities are kept on the records of
    /// the container's payroll dates; Calculate returns all of them.
    /// </summary>
    public class ShiftPayrollEngine
    {
        /// <summary>
        /// The site defaults of MinimumBreakMinutes (a shorter gap does not break a period of work)
        /// and of MaximumBreakMinutes, the shift split threshold (a longer gap breaks the workday).
        /// </summary>
        private const int MinimumBreakMinutes = 30;
        private const int ShiftSplitThresholdMinutes = 90;

        private const int AllowancePayItemTypeId = 4;

        private static readonly PayrollWarningType[] EngineWarnings =
        {
            PayrollWarningType.RosterOverlap,
            PayrollWarningType.MinimumBreakTime,
            PayrollWarningType.Unavailable,
            PayrollWarningType.InvalidEmployeeType,
            PayrollWarningType.ShiftIsAuctioned,
            PayrollWarningType.VisaExpired
        };

        private readonly BreakWarningProcesser m_breakWarnings = new BreakWarningProcesser();
        private readonly GeneralAllowanceShiftCalculator m_sundries = new GeneralAllowanceShiftCalculator();

        public IEnumerable<PayrollActivity> Calculate(PayrollContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");

            List<PayrollEmployee> changed = container.Employees.Where(o => o.HasChanged).ToList();

            foreach (PayrollEmployee employee in changed)
            {
                var ignored = (from date in employee.PayrollDates
                               from detail in date.Summary
                               from warning in detail.Warnings
                               where warning.IsIgnored
                               select new { Detail = detail, warning.WarningType, warning.Message }).ToList();

                foreach (PayrollDetail detail in employee.PayrollDates.SelectMany(o => o.Summary))
                {
                    foreach (PayrollWarningType warningType in EngineWarnings)
                    {
                        detail.ClearWarnings(warningType);
                    }
                }

                employee.ClearPayroll();

                IList<IShiftPenaltyCalculator> calculators = CreateCalculators();
                foreach (PayrollDate date in employee.PayrollDates)
                {
                    CalculateDate(container, employee, date, calculators);
                }

                CalculateRecurringPenalties(container, employee);
                CheckOverlaps(employee);
                CheckLeave(employee);

                foreach (PayrollDetail detail in employee.PayrollDates.SelectMany(o => o.Summary))
                {
                    foreach (PayrollWarning warning in detail.Warnings)
                    {
                        if (ignored.Any(o => o.Detail == detail && o.WarningType == warning.WarningType && o.Message == warning.Message))
                        {
                            warning.IsIgnored = true;
                        }
                    }
                }
            }

            new LeaveCalculator().Calculate(container);

            foreach (PayrollEmployee employee in changed)
            {
                employee.HasChanged = false;
            }

            return (from employee in container.Employees
                    from date in employee.PayrollDates
                    from detail in date.Summary
                    from activity in detail.Payroll
                    select activity).ToList();
        }

        /// <summary>
        /// The calculators in the order they are applied: overtime first, since its ordinary and
        /// overtime ranges replace a shift's payroll.
        /// </summary>
        private static IList<IShiftPenaltyCalculator> CreateCalculators()
        {
            return new List<IShiftPenaltyCalculator>
            {
                new OvertimeNextCalculator(),
                new GeneralAllowanceShiftCalculator(),
                new BreakTimeCalculator(MinimumBreakMinutes),
                new BrokenWorkDownPenaltyCalculator(ShiftSplitThresholdMinutes),
                new GeneralAllowancePenaltyCalculator(MinimumBreakMinutes)
            };
        }

        private void CalculateDate(PayrollContainer container, PayrollEmployee employee, PayrollDate date, IList<IShiftPenaltyCalculator> calculators)
        {
            List<PayrollDetail> shifts = date.RosteredRecords.Where(o => o.IsValid && o.IsApproved).OrderBy(o => o.StartTime).ToList();

            foreach (IShiftPenaltyCalculator calculator in calculators)
            {
                calculator.PreviousShiftState = new ShiftState();
            }

            foreach (PayrollDetail detail in shifts)
            {
                CalculateShift(container, employee, date, detail, calculators);
            }

            if (employee.Employee == null || !shifts.Any()) return;

            EmployeeTypeClassification classification = RetrieveClassification(employee.Employee, shifts.Last()) ?? employee.Employee.DefaultClassification;
            if (classification != null)
            {
                CalendarPublic calendar = container.RetrievePublicCalendarRecord(employee.Employee.CalendarId, date.CalendarDate);
                RosterTimeSpan day = new RosterTimeSpan(shifts.First().StartTime, shifts.Max(o => o.EndTime));

                foreach (IShiftPenaltyCalculator calculator in calculators)
                {
                    foreach (Penalty penalty in calculator.RetrievePenalties(calendar, day, date.StandardDayType, classification).ToList())
                    {
                        foreach (PayrollActivity activity in calculator.Calculate(date, penalty).ToList())
                        {
                            if (!date.Summary.Any(o => o.Payroll.Contains(activity)))
                            {
                                (date.RetrievePayrollDetailAtTime(activity.ApplicableTo) ?? shifts.Last()).AddPayroll(activity);
                            }
                        }
                    }
                }
            }

            m_breakWarnings.CheckBreaks(date);

            foreach (PayrollDetail detail in date.RosteredRecords.Where(o => o.IsValid))
            {
                CheckShift(employee, date, detail);
            }
        }

        private void CalculateShift(PayrollContainer container, PayrollEmployee employee, PayrollDate date, PayrollDetail detail, IList<IShiftPenaltyCalculator> calculators)
        {
            List<RosterTimeSpan> parts = SplitEachDay(detail);
            List<PayrollActivity> ordinary = parts.Select(o => OrdinaryHours(container, detail, o)).ToList();

            if (employee.Employee == null) return;

            EmployeeTypeClassification classification = RetrieveClassification(employee.Employee, detail);
            if (classification == null)
            {
                detail.AddWarning(string.Format(CultureInfo.CurrentCulture,
                    "{0} is rostered under an employee type and classification they do not have", employee), PayrollWarningType.InvalidEmployeeType);
                return;
            }

            RosterTimeSpan shift = new RosterTimeSpan(detail.StartTime, detail.EndTime);
            CalendarPublic shiftCalendar = container.RetrievePublicCalendarRecord(employee.Employee.CalendarId, detail.StartTime);
            List<PenaltyClassification> overridden = calculators
                .Where(o => o.RetrievePenalties(shiftCalendar, shift, date.StandardDayType, classification).Any())
                .SelectMany(o => o.RetrieveOveridingClassifications() ?? Enumerable.Empty<PenaltyClassification>())
                .ToList();

            foreach (IShiftPenaltyCalculator calculator in calculators)
            {
                IEnumerable<Guid> overwritten = calculator.OverwrittenStandardWagesPenalties ?? Enumerable.Empty<Guid>();

                if (calculator.IsSplitEachDay)
                {
                    decimal previousHours = 0;
                    for (int i = 0; i < parts.Count; i++)
                    {
                        PayrollDetail part = parts.Count == 1 ? detail : Part(detail, parts[i]);
                        CalendarPublic calendar = container.RetrievePublicCalendarRecord(employee.Employee.CalendarId, parts[i].Start);

                        calculator.PreviousShiftState.ShiftHours = previousHours;
                        foreach (Penalty penalty in calculator.RetrievePenalties(calendar, parts[i], date.StandardDayType, classification).ToList())
                        {
                            if (overridden.Contains(penalty.PenaltyType.Classification)) continue;

                            List<PayrollActivity> activities = calculator.Calculate(part, penalty).ToList();
                            if (activities.Any())
                            {
                                detail.RemovePayroll(ordinary[i]);
                            }
                            Attach(detail, activities);
                        }
                        previousHours += PenaltyUtilities.CalculateHoursWorkedExcludingBreaks(parts[i].Start, parts[i].End, detail.Break1, detail.Break2, detail.Break3);
                    }
                    calculator.PreviousShiftState.ShiftHours = 0;
                }
                else
                {
                    foreach (Penalty penalty in calculator.RetrievePenalties(shiftCalendar, shift, date.StandardDayType, classification).ToList())
                    {
                        if (overridden.Contains(penalty.PenaltyType.Classification)) continue;

                        List<PayrollActivity> activities = calculator.Calculate(detail, penalty).ToList();
                        if (activities.Any() && overwritten.Contains(penalty.Id))
                        {
                            ordinary.ForEach(o => detail.RemovePayroll(o));
                        }
                        Attach(detail, activities);
                    }
                }
            }

            foreach (Penalty sundry in container.RetrieveRosterSundries(detail.RosterDetailId).ToList())
            {
                Attach(detail, m_sundries.Calculate(detail, sundry));
            }
        }

        private static void Attach(PayrollDetail detail, IEnumerable<PayrollActivity> activities)
        {
            foreach (PayrollActivity activity in activities)
            {
                if (!detail.Payroll.Contains(activity))
                {
                    detail.AddPayroll(activity);
                }
            }
        }

        /// <summary>
        /// The shift's time cut at each midnight it spans.
        /// </summary>
        private static List<RosterTimeSpan> SplitEachDay(PayrollDetail detail)
        {
            List<RosterTimeSpan> parts = new List<RosterTimeSpan>();
            DateTime start = detail.StartTime;

            while (start.Date.AddDays(1) < detail.EndTime)
            {
                parts.Add(new RosterTimeSpan(start, start.Date.AddDays(1)));
                start = start.Date.AddDays(1);
            }
            parts.Add(new RosterTimeSpan(start, detail.EndTime));

            return parts;
        }

        /// <summary>
        /// A copy of the shift that starts and ends as the part does, with only the breaks within it
        /// (a calculator counts every break of the detail it is given as taken within it).
        /// </summary>
        private static PayrollDetail Part(PayrollDetail detail, RosterTimeSpan part)
        {
            PayrollDetail result = (PayrollDetail)detail.Clone();
            result.StartTime = part.Start;
            result.EndTime = part.End;
            result.TruncateBreaks();
            return result;
        }

        /// <summary>
        /// The ordinary hours of a part of the shift at the wage rate of its classification, added
        /// to the shift's payroll.
        /// </summary>
        private static PayrollActivity OrdinaryHours(PayrollContainer container, PayrollDetail detail, RosterTimeSpan part)
        {
            Employee employee = detail.PayrollDate.PayrollEmployee.Employee;

            PayrollActivity activity = new PayrollActivity();
            activity.Area.Id = detail.Area.Id;
            activity.Area.Description = detail.Area.Description;
            activity.Area.Abbreviation = detail.Area.Abbreviation;
            activity.RosterId = detail.RosterId;
            activity.RosterDetailId = detail.RosterDetailId;
            activity.Employee.Id = employee == null ? Guid.Empty : employee.Id;
            activity.WageClassification = detail.WageClassificationId;
            activity.EmployeeTypeWageRateId = detail.EmployeeTypeWageRateId;
            activity.PayItemType.Id = PayItemType.Normal;
            activity.ApplicableFrom = part.Start;
            activity.ApplicableTo = part.End;
            activity.PayItemUnits = PenaltyUtilities.CalculateHoursWorkedExcludingBreaks(part.Start, part.End, detail.Break1, detail.Break2, detail.Break3);
            activity.PayItemRate = detail.AppliedHourlyRate;
            activity.BaseHourlyRate = detail.BaseHourlyRate;
            activity.Classification = PenaltyClassification.None;
            activity.Description = "Normal Wages";
            activity.ProcessRecord = (int)HandleActivity.Process;
            activity.ActualIndicator = container.CostType == CostType.Actual;
            activity.Break1 = detail.Break1.Clone();
            activity.Break2 = detail.Break2.Clone();
            activity.Break3 = detail.Break3.Clone();

            detail.AddPayroll(activity);
            return activity;
        }

        /// <summary>
        /// The employee's classification for the shift's employee type and wage classification, or
        /// null when the employee does not have it.
        /// </summary>
        private static EmployeeTypeClassification RetrieveClassification(Employee employee, PayrollDetail detail)
        {
            return employee.EmployeeTypeClassification.FirstOrDefault(
                o => o.EmployeeType.Id == detail.EmployeeTypeId && o.WageClassification.Id == detail.WageClassificationId);
        }

        /// <summary>
        /// Pays the employee's recurring penalties once for the week: when the employee is rostered,
        /// or when the penalty is paid even then. They go on the employee's last shift, or without
        /// one on a record of the week ending date that holds only them.
        /// </summary>
        private static void CalculateRecurringPenalties(PayrollContainer container, PayrollEmployee employee)
        {
            if (employee.Employee == null) return;

            foreach (RecurringPenalty recurring in container.RecurringPenalties.Where(o => o.Employee != null && o.Employee.Id == employee.Employee.Id && o.Penalty != null))
            {
                if (!employee.IsRostered() && !recurring.PaidIfNotRostered) continue;

                PayrollDetail detail = employee.RetrieveLastRecordedPayrollDetail() ?? RecurringPenaltyRecord(container, employee);

                PayrollActivity activity = new PayrollActivity();
                activity.Area.Id = detail.Area.Id;
                activity.Area.Description = detail.Area.Description;
                activity.Area.Abbreviation = detail.Area.Abbreviation;
                activity.RosterId = detail.RosterId;
                activity.RosterDetailId = detail.RosterDetailId;
                activity.Employee.Id = employee.Employee.Id;
                activity.WageClassification = detail.WageClassificationId;
                activity.EmployeeTypeWageRateId = detail.EmployeeTypeWageRateId;
                activity.PenaltyId = recurring.Penalty.Id;
                activity.PayItemType.Id = AllowancePayItemTypeId;
                activity.ApplicableFrom = container.WeekendingDate;
                activity.ApplicableTo = container.WeekendingDate;
                activity.PayItemUnits = 1;
                // A deduction is paid as a negative amount, as a wage adjustment's is.
                activity.PayItemRate = recurring.Penalty.IsDeduction ? -1 * Math.Abs((decimal)recurring.Amount) : (decimal)recurring.Amount;
                activity.Classification = recurring.Penalty.PenaltyType.Classification;
                activity.Description = recurring.Penalty.Description;
                activity.ProcessRecord = (int)HandleActivity.Process;
                activity.ActualIndicator = container.CostType == CostType.Actual;

                detail.AddPayroll(activity);
            }
        }

        private static PayrollDetail RecurringPenaltyRecord(PayrollContainer container, PayrollEmployee employee)
        {
            PayrollDate date = employee.AddPayrollDate(container.WeekendingDate);
            PayrollDetail detail = date.Summary.FirstOrDefault(o => !o.IsRostered && !o.IsLeave && !o.IsPublicHoliday && !o.IsValid);

            if (detail == null)
            {
                detail = new PayrollDetail();
                detail.CostType = container.CostType;
                if (employee.Employee.DefaultArea != null) detail.Area = new SimpleArea(employee.Employee.DefaultArea);
                date.AddSummary(detail);
            }

            return detail;
        }

        /// <summary>
        /// Warns of a shift that is up for auction, falls in a time the employee is unavailable, or
        /// lies after the employee's visa has expired.
        /// </summary>
        private static void CheckShift(PayrollEmployee employee, PayrollDate date, PayrollDetail detail)
        {
            if (detail.IsAuctioned)
            {
                detail.AddWarning("The shift is up for auction", PayrollWarningType.ShiftIsAuctioned);
            }

            if (employee.Employee == null) return;

            if (employee.Availability != null && !employee.Availability.IsAvailable(date.CalendarDate, detail.StartTime, detail.EndTime))
            {
                detail.AddWarning(string.Format(CultureInfo.CurrentCulture, "{0} is unavailable from {1:HH:mm} to {2:HH:mm}",
                    employee, detail.StartTime, detail.EndTime), PayrollWarningType.Unavailable);
            }

            Employee worker = employee.Employee;
            if (worker.Visa != null && worker.Visa.ExpiryMonths > 0 && detail.StartTime.Date > worker.ExpiryDate)
            {
                detail.AddWarning(string.Format(CultureInfo.CurrentCulture, "The visa of {0} expired on {1:dd/MM/yyyy}",
                    employee, worker.ExpiryDate), PayrollWarningType.VisaExpired);
            }
        }

        /// <summary>
        /// Warns of each pair of the employee's shifts that share time.
        /// </summary>
        private static void CheckOverlaps(PayrollEmployee employee)
        {
            if (employee.Employee == null) return;

            List<PayrollDetail> shifts = employee.PayrollDates.SelectMany(o => o.RosteredRecords).Where(o => o.IsValid).OrderBy(o => o.StartTime).ToList();

            for (int i = 0; i < shifts.Count; i++)
            {
                for (int j = i + 1; j < shifts.Count; j++)
                {
                    if (!new RosterTimeSpan(shifts[i].StartTime, shifts[i].EndTime).Intersects(new RosterTimeSpan(shifts[j].StartTime, shifts[j].EndTime)))
                    {
                        continue;
                    }

                    string message = string.Format(CultureInfo.CurrentCulture, "{0} is rostered at the same time in '{1}' ({2:dd/MM HH:mm}) and '{3}' ({4:dd/MM HH:mm})",
                        employee, shifts[i].Area, shifts[i].StartTime, shifts[j].Area, shifts[j].StartTime);
                    shifts[i].AddWarning(message, PayrollWarningType.RosterOverlap);
                    shifts[j].AddWarning(message, PayrollWarningType.RosterOverlap);
                }
            }
        }

        /// <summary>
        /// Warns once for each day on which the employee has more paid leave than the day's standard
        /// working hours.
        /// </summary>
        private static void CheckLeave(PayrollEmployee employee)
        {
            if (employee.Employee == null) return;

            foreach (PayrollDate date in employee.PayrollDates)
            {
                decimal leaveHours = date.LeaveMinutesForDay() / 60m;

                if (date.StandardWorkingHours > 0 && leaveHours > date.StandardWorkingHours &&
                    !employee.Warnings.Any(o => o.WarningType == PayrollWarningType.LeaveExceedStandardHours && o.Date == date.CalendarDate))
                {
                    employee.AddWarning(string.Format(CultureInfo.CurrentCulture, "{0:0.00} hours of paid leave exceed the {1:0.00} standard working hours",
                        leaveHours, date.StandardWorkingHours), date.CalendarDate, PayrollWarningType.LeaveExceedStandardHours);
                }
            }
        }
    }
}

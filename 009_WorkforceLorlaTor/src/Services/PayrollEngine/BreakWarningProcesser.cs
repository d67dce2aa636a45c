using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Checks the breaks of a day's shifts against the break time setup of each shift's employee
    /// type, and on request puts in the breaks that are missing. Each enabled break of the setup is
    /// due once MinutesWorked minutes have been worked, counted from the start of the shift
    /// (IsFromStartOfDay) or from the end of the break before; a shift that runs past that time
    /// needs a break of at least Entitlement minutes starting by then, otherwise the shift gets a
    /// MinimumBreakTime warning.
    /// </summary>
    public class BreakWarningProcesser
    {
        /// <summary>
        /// Replaces the break warnings of the day's valid rostered shifts with those the breaks now
        /// deserve; a warning the user ignored stays ignored.
        /// </summary>
        public void CheckBreaks(PayrollDate payrollDate)
        {
            foreach (PayrollDetail detail in payrollDate.RosteredRecords.Where(o => o.IsValid))
            {
                List<PayrollWarning> ignored = detail.Warnings.Where(o => o.WarningType == PayrollWarningType.MinimumBreakTime && o.IsIgnored).ToList();
                detail.ClearWarnings(PayrollWarningType.MinimumBreakTime);

                foreach (BreakTimeSetupDetail setup in MissingBreaks(detail))
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        "Break {0}: a break of {1} minutes is due after {2} minutes worked",
                        setup.BreakNumber, setup.Entitlement, setup.MinutesWorked);

                    PayrollWarning warning = detail.AddWarning(message, PayrollWarningType.MinimumBreakTime);
                    warning.IsIgnored = ignored.Any(o => o.Message == message);
                }
            }
        }

        /// <summary>
        /// Gives each of the day's shifts the breaks it is missing: a missing break is put in at the
        /// time it is due (in the first unused break), a break that is too short is lengthened; then
        /// the breaks are checked again.
        /// </summary>
        public void AutoBreak(PayrollDate payrollDate)
        {
            foreach (PayrollDetail detail in payrollDate.RosteredRecords.Where(o => o.IsValid))
            {
                foreach (BreakTimeSetupDetail setup in MissingBreaks(detail))
                {
                    DateTime due = DueTime(detail, setup);
                    RosterTimeSpan taken = Breaks(detail).FirstOrDefault(o => o.Start >= WorkedFrom(detail, setup) && o.Start <= due);

                    if (taken != null)
                    {
                        taken.End = DateUtilities.Minimum(taken.Start.AddMinutes(setup.Entitlement), detail.EndTime);
                    }
                    else
                    {
                        RosterTimeSpan breakTime = new RosterTimeSpan(due, DateUtilities.Minimum(due.AddMinutes(setup.Entitlement), detail.EndTime));
                        breakTime.IsPaid = setup.IsPaid;

                        if (!detail.Break1.IsValid) detail.Break1 = breakTime;
                        else if (!detail.Break2.IsValid) detail.Break2 = breakTime;
                        else if (!detail.Break3.IsValid) detail.Break3 = breakTime;
                    }
                }

                detail.OrderBreaks();
            }

            CheckBreaks(payrollDate);
        }

        /// <summary>
        /// The enabled breaks of the shift's setup that are due within the shift and not taken.
        /// </summary>
        private static IEnumerable<BreakTimeSetupDetail> MissingBreaks(PayrollDetail detail)
        {
            List<BreakTimeSetupDetail> missing = new List<BreakTimeSetupDetail>();
            BreakTimeSetup setup = RetrieveBreakTimeSetup(detail);
            if (setup == null) return missing;

            foreach (BreakTimeSetupDetail breakSetup in setup.Details.Where(o => o.IsEnabled))
            {
                DateTime due = DueTime(detail, breakSetup);
                if (detail.EndTime <= due) break;

                bool isTaken = Breaks(detail).Any(o => o.Start >= WorkedFrom(detail, breakSetup) && o.Start <= due &&
                    o.Duration.TotalMinutes >= breakSetup.Entitlement);

                if (!isTaken) missing.Add(breakSetup);
            }

            return missing;
        }

        private static IEnumerable<RosterTimeSpan> Breaks(PayrollDetail detail)
        {
            return new[] { detail.Break1, detail.Break2, detail.Break3 }.Where(o => o != null && o.IsValid).OrderBy(o => o.Start);
        }

        /// <summary>
        /// The start of the time counted towards a break: the start of the shift, or for a break not
        /// counted from the start of the day the end of the shift's last break before it.
        /// </summary>
        private static DateTime WorkedFrom(PayrollDetail detail, BreakTimeSetupDetail setup)
        {
            if (setup.IsFromStartOfDay || setup.BreakNumber <= 1) return detail.StartTime;

            RosterTimeSpan previous = Breaks(detail).Take(setup.BreakNumber - 1).LastOrDefault();
            return previous == null ? detail.StartTime : previous.End;
        }

        private static DateTime DueTime(PayrollDetail detail, BreakTimeSetupDetail setup)
        {
            return WorkedFrom(detail, setup).AddMinutes(setup.MinutesWorked);
        }

        /// <summary>
        /// The break time setup of the shift's employee type (the employee's default classification
        /// when the shift's is not found), or null.
        /// </summary>
        private static BreakTimeSetup RetrieveBreakTimeSetup(PayrollDetail detail)
        {
            if (detail.PayrollDate == null || detail.PayrollDate.PayrollEmployee == null) return null;

            Employee employee = detail.PayrollDate.PayrollEmployee.Employee;
            if (employee == null) return null;

            EmployeeTypeClassification classification =
                employee.EmployeeTypeClassification.FirstOrDefault(o => o.EmployeeType.Id == detail.EmployeeTypeId && o.WageClassification.Id == detail.WageClassificationId)
                ?? employee.DefaultClassification;

            if (classification == null || classification.EmployeeType == null) return null;
            return classification.EmployeeType.BreakTimeSetup;
        }
    }
}

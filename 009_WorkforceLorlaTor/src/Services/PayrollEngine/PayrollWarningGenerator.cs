using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Lists the warnings that stop a roster from being activated or completed, or a week's payroll
    /// from being calculated. The warnings come from a costed container (see ShiftPayrollEngine);
    /// warnings the user ignored are left out.
    /// </summary>
    public static class PayrollWarningGenerator
    {
        /// <summary>
        /// The warnings of the roster's shifts: shifts that overlap others of the employee, shifts
        /// under an employee type the employee does not have, shifts still up for auction and
        /// shifts after the employee's visa has expired.
        /// </summary>
        public static IEnumerable<PayrollWarning> VerifyRosterForActivation(Roster roster, PayrollContainer container)
        {
            return RosterWarnings(roster, container,
                PayrollWarningType.RosterOverlap,
                PayrollWarningType.InvalidEmployeeType,
                PayrollWarningType.ShiftIsAuctioned,
                PayrollWarningType.VisaExpired);
        }

        /// <summary>
        /// A roster cannot be completed until its week has ended.
        /// </summary>
        public static IEnumerable<PayrollWarning> VerifyRosterForCompletion(Roster roster, PayrollContainer container)
        {
            List<PayrollWarning> warnings = new List<PayrollWarning>();

            if (roster.Weekending.Date >= DateTime.Today)
            {
                warnings.Add(new PayrollWarning(
                    string.Format(CultureInfo.CurrentCulture, "Roster {0} cannot be completed before its week ending {1:dd/MM/yyyy} has passed", roster.Description, roster.Weekending),
                    string.Empty, roster.Weekending, PayrollWarningType.CompletionBeforeWeekending, false));
            }

            return warnings;
        }

        /// <summary>
        /// The warnings of the whole container that stop its payroll: employees without a standard
        /// working week, more leave than standard hours, overlapping shifts and shifts under an
        /// employee type the employee does not have.
        /// </summary>
        public static IEnumerable<PayrollWarning> VerifyRosterForCalculation(PayrollContainer container)
        {
            return container.RetrieveWarnings(
                    PayrollWarningType.StandardWorkingWeekNotSpecified,
                    PayrollWarningType.LeaveExceedStandardHours,
                    PayrollWarningType.RosterOverlap,
                    PayrollWarningType.InvalidEmployeeType)
                .Where(o => !o.IsIgnored).ToList();
        }

        private static IEnumerable<PayrollWarning> RosterWarnings(Roster roster, PayrollContainer container, params PayrollWarningType[] warningTypes)
        {
            return (from employee in container.Employees
                    from date in employee.PayrollDates
                    from detail in date.RosteredRecords
                    where detail.RosterId == roster.Id
                    from warning in detail.Warnings
                    where warningTypes.Contains(warning.WarningType) && !warning.IsIgnored
                    select warning).ToList();
        }
    }
}

using System;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// A problem found while preparing or costing a payroll: what it is, whom and which date it
    /// concerns, and whether the user chose to ignore it.
    /// </summary>
    public class PayrollWarning
    {
        public PayrollWarning(string message, string employee, DateTime date, PayrollWarningType warningType, bool isIgnored)
        {
            Message = message;
            Employee = employee;
            Date = date;
            WarningType = warningType;
            IsIgnored = isIgnored;
        }

        public string Message { get; private set; }

        /// <summary>
        /// The employee's name.
        /// </summary>
        public string Employee { get; private set; }

        public DateTime Date { get; private set; }

        public PayrollWarningType WarningType { get; private set; }

        public bool IsIgnored { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }
}

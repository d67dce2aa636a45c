/*
 * An employee reduced to the id, name, e-mail address and the payroll details that pay items
 * need, for notes, messages, calendars, pay items and lists.
 */
using System;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    public class SimpleEmployee
    {
        public SimpleEmployee()
        {
            FirstName = string.Empty;
            LastName = string.Empty;
            Email = string.Empty;
        }

        public SimpleEmployee(Employee employee)
        {
            if (employee == null) throw new ArgumentNullException("employee");

            Id = employee.Id;
            FirstName = employee.FirstName;
            LastName = employee.LastName;
            Email = employee.Email;
            WorkTypeId = employee.WorkType.Id;
            PayrollReporting = employee.PayrollReporting;
            PayrollCycle = employee.PayrollCycle;
        }

        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int WorkTypeId { get; set; }
        public PayrollReporting PayrollReporting { get; set; }
        public PayrollCycle PayrollCycle { get; set; }

        /// <summary>
        /// True when the employee is paid in the given payroll cycle; an employee on the default
        /// cycle is paid in the cycle that is the default one.
        /// </summary>
        public bool IsValidPayrollCycle(PayrollCycle payrollCycle, bool isDefaultCycle)
        {
            return PayrollCycle == payrollCycle || (isDefaultCycle && PayrollCycle == PayrollCycle.Default);
        }

        /// <summary>
        /// The name as "LastName, FirstName", as Employee shows it.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", LastName, FirstName);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// A Payline timesheet: a client's (site's) pay for the period ending on PeriodEnding, by employee
    /// and cost account. PaylinePayrollImporter fills it; PaylinePayrollExporter writes it.
    /// </summary>
    public class Timesheet
    {
        private readonly List<TimesheetEmployee> m_employees = new List<TimesheetEmployee>();

        public Timesheet()
        {
            ClientId = string.Empty;
        }

        public string ClientId { get; set; }

        public DateTime PeriodEnding { get; set; }

        public PayrollCycle PayFrequencyCode { get; set; }

        public IEnumerable<TimesheetEmployee> Employees
        {
            get { return m_employees; }
        }

        /// <summary>
        /// The timesheet's employee of the id, added when not on it yet.
        /// </summary>
        public TimesheetEmployee AddEmployee(string employeeId)
        {
            TimesheetEmployee employee = m_employees.FirstOrDefault(o => o.EmployeeId == employeeId);
            if (employee == null)
            {
                employee = new TimesheetEmployee(employeeId);
                m_employees.Add(employee);
            }

            return employee;
        }
    }
}

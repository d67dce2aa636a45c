using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// One line of pay for a pay period as the payroll product paid it (read from its pay slips or
    /// pay file) or as generated from the payroll activity: the hours and amount of an item code
    /// paid to an employee in a department.
    /// </summary>
    public class PayImport
    {
        public PayImport()
        {
            ItemCode = string.Empty;
            JobNumber = string.Empty;
        }

        public Guid PayPeriodId { get; set; }

        public Guid EmployeeId { get; set; }

        public Guid DepartmentId { get; set; }

        public Guid ItemId { get; set; }

        public string ItemCode { get; set; }

        public string JobNumber { get; set; }

        public DateTime PayDate { get; set; }

        public decimal Hours { get; set; }

        public decimal Amount { get; set; }
    }
}

/*
 * One access card number held by an employee, with the employee's name for lists.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeCard
    {
        public Guid EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string CardNumber { get; set; }
    }
}

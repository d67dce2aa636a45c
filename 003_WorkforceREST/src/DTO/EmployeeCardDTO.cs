/*
 * Links a card number, held as text, to an employee id and name.
 */
using System;

namespace Workforce.REST.DTO
{
    public class EmployeeCardDTO
    {
        public string EmployeeName { get; set; }
        public Guid EmployeeId { get; set; }
        public string CardNumber { get; set; }       
    }
}

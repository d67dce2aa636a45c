/*
 * Pair of ids naming an employee's default wage rate classification and employee type.
 */
using System;

namespace Workforce.REST.DTO
{
    public class EmployeeDefaultClassificationDTO
    {
        public Guid WageRateClassificationId { get; set; }
        public Guid EmployeeTypeId { get; set; }
    }
}

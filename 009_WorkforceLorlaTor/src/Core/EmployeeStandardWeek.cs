/*
 * One day of an employee's standard working week: which week of the cycle and which day, and the
 * working hours category worked on it.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeStandardWeek
    {
        public EmployeeStandardWeek()
        {
            Category = new WorkingHoursCategory();
        }

        public Guid EmployeeId { get; set; }
        public int WeekNumber { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public WorkingHoursCategory Category { get; set; }
    }
}

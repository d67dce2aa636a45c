/*
 * Weekly unavailable period for an employee: a day of week with integer start and end times.
 */
using System;

namespace Workforce.REST.DTO
{
    public class EmployeeUnavailableRecordDTO
    {
        public Guid EmployeeId { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
    }
}

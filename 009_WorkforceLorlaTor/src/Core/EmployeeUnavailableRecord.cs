/*
 * One period of a week day in which an employee is not available. The times are coded as HHmm,
 * as DateExtensions.DecodeTime gives them (18:30 is 1830).
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeUnavailableRecord
    {
        public Guid EmployeeId { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }
}

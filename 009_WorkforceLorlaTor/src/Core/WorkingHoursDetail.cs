/*
 * The hours of one day of the week, for one week of the roster cycle and one working hours
 * category, in a working hours (standard week) definition.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WorkingHoursDetail
    {
        public WorkingHoursDetail()
        {
            Category = new WorkingHoursCategory();
        }

        public WorkingHoursCategory Category { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public int RosterCycleId { get; set; }
        public decimal NormalHours { get; set; }
        public decimal MinimumHours { get; set; }
        public decimal LeaveHours { get; set; }
        public decimal PublicHolidayLeaveHours { get; set; }
    }
}

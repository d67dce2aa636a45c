/*
 * How many days of a category a week of the roster cycle may have, at least and at most, in a
 * working hours definition. WorkingHourId is empty until the limit is saved with its definition.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WorkingHoursLimit
    {
        public WorkingHoursLimit()
        {
            WorkingHourId = Guid.Empty;
            Category = new WorkingHoursCategory();
        }

        public Guid WorkingHourId { get; set; }
        public WorkingHoursCategory Category { get; set; }
        public int RosterCycleId { get; set; }
        public int MinimumAmountInWeek { get; set; }
        public int MaximumAmountInWeek { get; set; }
    }
}

/*
 * A working hours (standard week) definition for a work type: the day-by-day hours for each week
 * of a cycle of WeekCycleCount weeks, the limits on day categories per week, the default hours
 * per week and the leave hours per day.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class WorkingHours : ICloneable
    {
        private List<WorkingHoursDetail> details = new List<WorkingHoursDetail>();
        private List<WorkingHoursLimit> limits = new List<WorkingHoursLimit>();

        public WorkingHours()
        {
            Id = Guid.Empty;
            Description = string.Empty;
            WorkType = new WorkType();
            WeekCycleCount = 1;
        }

        public Guid Id { get; set; }
        public string Description { get; set; }
        public WorkType WorkType { get; set; }
        public short WeekCycleCount { get; set; }
        public double DefaultHoursPerWeek { get; set; }
        public decimal LeaveHoursPerDay { get; set; }

        public IEnumerable<WorkingHoursDetail> Details
        {
            get { return details; }
        }

        public IEnumerable<WorkingHoursLimit> Limits
        {
            get { return limits; }
        }

        public void AddDetail(WorkingHoursDetail detail)
        {
            details.Add(detail);
        }

        /// <summary>
        /// Adds the limit unless it is already one of this definition's limits.
        /// </summary>
        public void AddLimit(WorkingHoursLimit limit)
        {
            if (!limits.Contains(limit))
            {
                limits.Add(limit);
            }
        }

        public void RemoveLimit(WorkingHoursLimit limit)
        {
            limits.Remove(limit);
        }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// A copy with its own lists of details and limits (the details and limits themselves are
        /// shared).
        /// </summary>
        public object Clone()
        {
            WorkingHours workingHours = (WorkingHours)MemberwiseClone();
            workingHours.details = new List<WorkingHoursDetail>(details);
            workingHours.limits = new List<WorkingHoursLimit>(limits);
            return workingHours;
        }
    }
}

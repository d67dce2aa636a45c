/*
 * Holds one employee's row in the weekly hours report. Hours to be worked and scheduled variance
 * read as zero for full-time and fixed-term work types, so only other work types show a target and
 * a gap.
 */
using Workforce.LorlaTor.Core;

namespace Workforce.Views.EmployeeWeeklyHours
{
    public struct EmployeeWeeklyHoursRecord
    {
        public string EmployeeName { get; set; }
        public WorkTypeCode WorkType { get; set; }
        public decimal ScheduledHours { get; set; }
        public decimal LeaveHours { get; set; }
		public decimal TotalScheduledHours { get { return ScheduledHours + LeaveHours; } }
        private decimal m_hours;

        private bool IsFullTimeWorkType
        {
            get { return WorkType == WorkTypeCode.FullTime || WorkType == WorkTypeCode.FixedTerm; }
        }

        public decimal HoursToBeWorked
        {
            get { return ( IsFullTimeWorkType ) ? 0 : m_hours; }
            set { m_hours = value; }
        }

        public decimal ScheduledVariance
        {
            // Example: a part-time row with 30 scheduled hours and 38 hours to be worked gives a
            // variance of -8.
            get { return ( IsFullTimeWorkType ) ? 0 : ScheduledHours - HoursToBeWorked; }
        }

        public decimal PreferredHours { get; set; }
        public decimal ActualHours { get; set; }
    }
}

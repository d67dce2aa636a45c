/*
 * Carries one leave record as plain settable properties: a roster time span for the leave dates,
 * separate integer start and end times, paid flags, and nested area and day-type objects.
 */
namespace Workforce.REST.DTO
{
    public class LeaveDTO
    {
        public int Id { get; set; }
        public RosterTimeSpanDTO LeaveDateTimeSpan { get; set; }
        public bool IsFullDay { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public bool IsPaid { get; set; }
        public bool IsPaidInAdvance { get; set; }
        public string IsPaidInWeekending { get; set; }
        public AreaDTO Area { get; set; }
        public DayTypeDTO DayType { get; set; }
    }
}

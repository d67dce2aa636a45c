/*
 * One day of a public holiday calendar: its date, the kind of day and a description; a part day
 * holiday has hhmm start and end times (0 for a whole day).
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class CalendarPublic
    {
        public CalendarPublic() : this(DateTime.MinValue, PublicDayType.None)
        {
        }

        public CalendarPublic(DateTime calendarDate, PublicDayType dayTypeCode)
        {
            Id = Guid.Empty;
            CalendarDate = calendarDate;
            DayTypeCode = dayTypeCode;
            Description = string.Empty;
        }

        public Guid Id { get; set; }
        public DateTime CalendarDate { get; set; }
        public PublicDayType DayTypeCode { get; set; }
        public string Description { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public int UpdateNumber { get; set; }
    }
}

/*
 * Public calendar date, with its date as DateTime and its day type as the core PublicDayType enum.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.REST.DTO
{
    public class CalendarPublicDTO
    {
        public Guid Id { get; set; }
        public DateTime CalendarDate { get; set; }
        public PublicDayType DayTypeCode { get; set; }
        public string Description { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }
}

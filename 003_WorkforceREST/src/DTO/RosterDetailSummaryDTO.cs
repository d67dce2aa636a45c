/*
 * A flattened roster entry in which area and duty are plain strings rather than nested objects. It
 * also holds the clock and three break spans, a decimal shift length, several flags and a DateTime
 * date.
 */
using System;

namespace Workforce.REST.DTO
{    
    public class RosterDetailSummaryDTO
    {        
        public string Area { get; set; }
        public string Duty { get; set; }
        public RosterTimeSpanDTO Clock { get; set; }
        public RosterTimeSpanDTO Break1 { get; set; }
        public RosterTimeSpanDTO Break2 { get; set; }
        public RosterTimeSpanDTO Break3 { get; set; }
        public decimal ShiftLength { get; set; }
        public bool UntilRequired { get; set; }
        public bool IsActual { get; set; }
        public bool IsApproved { get; set; }
        public DateTime RosterDetailDate { get; set; }
    }
}

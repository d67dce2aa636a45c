/*
 * One clock activity of a roster detail: the time clocked and the actual (applied) time.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class TimeAttendanceActivityTime
    {
        public TimeAttendanceActivityTime()
        {
            RosterDetailId = Guid.Empty;
            ActivityType = TimeAttendanceType.None;
            ClockTime = DateTime.MinValue;
            ActualTime = DateTime.MinValue;
        }

        public Guid RosterDetailId { get; set; }
        public TimeAttendanceType ActivityType { get; set; }
        public DateTime ClockTime { get; set; }
        public DateTime ActualTime { get; set; }
    }
}

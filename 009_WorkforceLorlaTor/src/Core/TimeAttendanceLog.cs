/*
 * One clock event read from a time clock: who (payroll number), what (the activity type), when,
 * on which terminal and from which application.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class TimeAttendanceLog
    {
        public TimeAttendanceLog()
        {
            ActivityDateTime = DateTime.MinValue;
            ActivityType = TimeAttendanceType.None;
        }

        public DateTime ActivityDateTime { get; set; }
        public TimeAttendanceType ActivityType { get; set; }
        public string PayrollNumber { get; set; }
        public string TerminalName { get; set; }
        public string ApplicationCode { get; set; }
    }
}

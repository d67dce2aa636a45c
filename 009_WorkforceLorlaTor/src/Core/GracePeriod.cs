/*
 * Clock-on and clock-off grace settings, in minutes, for the kiosk, area or employee that
 * ReferenceCode and ReferenceId point at: the grace minutes, the rounding increments for start and
 * end times, and the allowed total break length with its rounding increment. A new grace period
 * belongs to nothing (ReferenceCode None).
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class GracePeriod : ICloneable
    {
        public GracePeriod()
        {
            Id = Guid.Empty;
            ReferenceCode = GracePeriodReferenceCode.None;
            ReferenceId = Guid.Empty;
        }

        public Guid Id { get; set; }
        public GracePeriodReferenceCode ReferenceCode { get; set; }
        public Guid ReferenceId { get; set; }
        public int ClockOn { get; set; }
        public int ClockOff { get; set; }
        public int TotalLength { get; set; }
        public int StartIncrement { get; set; }
        public int EndIncrement { get; set; }
        public int BreakLengthIncrement { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

/*
 * Grace period rules linked to a reference by code and id, with integer clock-on, clock-off,
 * length and increment settings.
 */
using System;

namespace Workforce.REST.DTO
{
    public class GracePeriodDTO
    {
        public Guid Id { get; set; }
        public int ReferenceCode { get; set; }
        public Guid ReferenceId { get; set; }
        public int ClockOn { get; set; }
        public int ClockOff { get; set; }
        public int TotalLength { get; set; }
        public int StartIncrement { get; set; }
        public int EndIncrement { get; set; }
        public int BreakLengthIncrement { get; set; }
    }
}

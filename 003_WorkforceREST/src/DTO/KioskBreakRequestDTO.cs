/*
 * Break request from a kiosk, with a text request time and a break span.
 */
using System;

namespace Workforce.REST.DTO
{
    public class KioskBreakRequestDTO
    {
        public Guid KioskId { get; set; }
        public string RequestTime { get; set; }
        public RosterTimeSpanDTO Break { get; set; }
    }
}

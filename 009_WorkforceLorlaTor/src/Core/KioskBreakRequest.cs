/*
 * A break entered by hand at a kiosk, as sent to the server.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class KioskBreakRequest
    {
        public Guid KioskId { get; set; }
        public DateTime RequestTime { get; set; }
        public RosterTimeSpan Break { get; set; }
    }
}

/*
 * A range of dates on which a site blocks leave requests.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class CalendarBlockedRange
    {
        public CalendarBlockedRange()
        {
            Id = Guid.Empty;
            StartDate = DateTime.MinValue;
            EndDate = DateTime.MinValue;
            Site = new Area();
        }

        public Guid Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Area Site { get; set; }
    }
}

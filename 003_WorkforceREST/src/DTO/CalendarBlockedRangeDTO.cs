/*
 * Blocked date range for a site, with its start and end held as strings.
 */
using System;

namespace Workforce.REST.DTO
{
    public class CalendarBlockedRangeDTO
    {
        public Guid Id { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public Guid SiteId { get; set; }
    }
}

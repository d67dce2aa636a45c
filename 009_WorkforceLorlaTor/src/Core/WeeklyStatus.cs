/*
 * The processing state of one week (by its week ending) for a group of sites.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WeeklyStatus
    {
        public WeeklyStatus() : this(Guid.Empty, DateTime.MinValue)
        {
        }

        public WeeklyStatus(Guid groupId, DateTime weekending)
        {
            GroupId = groupId;
            Weekending = weekending;
            WeeklyStatusCode = WeeklyStatusCode.None;
        }

        public Guid GroupId { get; set; }
        public DateTime Weekending { get; set; }
        public WeeklyStatusCode WeeklyStatusCode { get; set; }
    }
}

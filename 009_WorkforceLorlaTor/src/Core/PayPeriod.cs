using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A pay period of a group, identified by its period ending date.
    /// </summary>
    public class PayPeriod
    {
        public PayPeriod()
        {
        }

        public PayPeriod(DateTime weekending, Guid groupId)
        {
            Weekending = weekending;
            GroupId = groupId;
        }

        public Guid Id { get; set; }

        public DateTime Weekending { get; set; }

        public bool IsSummaryUpdated { get; set; }

        public Guid GroupId { get; set; }
    }
}

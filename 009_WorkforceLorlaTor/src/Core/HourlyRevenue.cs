using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The revenue of a revenue stream of a site for one hour, actual or forecast (scheduled).
    /// </summary>
    public class HourlyRevenue
    {
        public Guid SiteId { get; set; }

        public Guid RevenueStreamId { get; set; }

        /// <summary>
        /// The start of the hour.
        /// </summary>
        public DateTime RevenueDateTime { get; set; }

        public decimal Amount { get; set; }

        public CostType CostType { get; set; }
    }
}

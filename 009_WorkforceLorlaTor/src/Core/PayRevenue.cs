using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The revenue of an area for a pay period.
    /// </summary>
    public class PayRevenue
    {
        public Guid AreaId { get; set; }

        public Guid PeriodEndingId { get; set; }

        public decimal Revenue { get; set; }

        public int UpdateNumber { get; set; }
    }
}

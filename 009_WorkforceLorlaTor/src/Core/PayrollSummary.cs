using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The calculated and actual hours and amounts of one pay item category for an area and week.
    /// </summary>
    public class PayrollSummary : IIdentifiable
    {
        public Guid Id { get; set; }
        public Guid AreaId { get; set; }
        public Guid PeriodEndingId { get; set; }
        public PayItemCategory Category { get; set; }
        public decimal CalculatedHours { get; set; }
        public decimal CalculatedAmount { get; set; }
        public decimal ActualHours { get; set; }
        public decimal ActualAmount { get; set; }
    }
}

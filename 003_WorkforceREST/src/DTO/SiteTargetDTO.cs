/*
 * Per-area targets that state wage cost both as a percentage and as an amount. They also hold an
 * apply type id, operational minutes, a string start-of-day and a bool array of working days.
 */
using System;

namespace Workforce.REST.DTO
{
    public class SiteTargetDTO
    {
        public Guid Id { get; set; }
        public Guid AreaId { get; set; }
        public decimal TargetWageCostPercentage { get; set; }
        public decimal TargetWageAmount { get; set; }
        public int TargetApplyTypeId { get; set; }
        public int TargetAverageAge { get; set; }
        public bool SpecificEmployeeTypes { get; set; }
        public int OperationalMinutes { get; set; }
        public string AreaStartOfDay { get; set; }
        public bool[] DaysWorking { get; set; }
    }
}

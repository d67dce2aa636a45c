/*
 * One roster (or schedule, template or shift set) of an area for a week: its status, description
 * and notes, the wage targets and trading hours copied from the site target when it was created,
 * and the roster it was based upon. DaysOfOperation holds one bit per day of the week, Sunday = 1.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class Roster
    {
        public Roster()
        {
            Id = Guid.Empty;
            Description = string.Empty;
            Notes = string.Empty;
            Area = new Area();
            Weekending = DateTime.MinValue;
            BasedUponRosterId = Guid.Empty;
            AreaStartOfDay = DateTime.MinValue;
        }

        public Guid Id { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public Area Area { get; set; }
        public DateTime Weekending { get; set; }
        public RosterStatus RosterStatus { get; set; }
        public bool IsActive { get; set; }
        public bool IsActivated { get; set; }
        public bool IsUserLocked { get; set; }
        public int StandardWorkingWeek { get; set; }
        public Guid BasedUponRosterId { get; set; }

        public decimal TargetWageCostPercent { get; set; }
        public decimal TargetWageAmount { get; set; }
        public TargetType TargetApplyTypeId { get; set; }
        public int TargetAverageAge { get; set; }
        public int DaysOfOperation { get; set; }
        public int OperationalMinutes { get; set; }
        public DateTime AreaStartOfDay { get; set; }
        public decimal RevenueAmount { get; set; }

        /// <summary>
        /// The first day of the roster's week, six days before the week ending (MinValue while the
        /// week ending is unset).
        /// </summary>
        public DateTime Weekstarting
        {
            get { return Weekending == DateTime.MinValue ? DateTime.MinValue : Weekending.AddDays(-6); }
        }

        /// <summary>
        /// A wage cost percentage or amount has been set.
        /// </summary>
        public bool IsTargetConfigured
        {
            get { return TargetWageCostPercent != 0 || TargetWageAmount != 0; }
        }

        /// <summary>
        /// The area trades on the given day, by the DaysOfOperation bit for that day.
        /// </summary>
        public bool IsValidForDayOfWeek(DayOfWeek dayOfWeek)
        {
            return (DaysOfOperation & (1 << (int)dayOfWeek)) != 0;
        }
    }
}

/*
 * One pay item worked out for an employee: the units and rate of a pay item type over a span of
 * time, for an area, roster detail, wage classification and (for penalties and allowances) a
 * penalty. Area, Employee and PayItemType start as empty objects so readers can fill in their ids.
 */
using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Core
{
    public class PayrollActivity
    {
        /// <summary>
        /// Sub targets written to PayItemSubTargetId for the three ranges of a broken workday penalty.
        /// </summary>
        public enum SubTargetValue
        {
            None = 0,
            PenaltyBreakingDayFirst = 1,
            PenaltyBreakingDaySecond = 2,
            PenaltyBreakingDayThird = 3
        }

        public PayrollActivity()
        {
            Area = new SimpleArea();
            Employee = new SimpleEmployee();
            PayItemType = new PayItemType();
            Description = string.Empty;
        }

        public Guid Id { get; set; }

        public SimpleArea Area { get; set; }

        public Guid RosterId { get; set; }

        public Guid RosterDetailId { get; set; }

        public SimpleEmployee Employee { get; set; }

        public PayItemType PayItemType { get; set; }

        public int PayItemTargetId { get; set; }

        public int PayItemSubTargetId { get; set; }

        public bool ActualIndicator { get; set; }

        public DateTime ApplicableFrom { get; set; }

        public DateTime ApplicableTo { get; set; }

        public decimal PayItemUnits { get; set; }

        public decimal PayItemRate { get; set; }

        /// <summary>
        /// The units paid at the rate.
        /// </summary>
        public decimal PayItemAmount
        {
            get { return PayItemUnits * PayItemRate; }
        }

        public int ProcessRecord { get; set; }

        public DateTime Weekending { get; set; }

        public bool ExtraIndicator { get; set; }

        public decimal BaseHourlyRate { get; set; }

        public Guid GroupId { get; set; }

        /// <summary>
        /// The id of the wage classification the activity is paid under.
        /// </summary>
        public Guid WageClassification { get; set; }

        public Guid PenaltyId { get; set; }

        public Guid EmployeeTypeWageRateId { get; set; }

        public PenaltyClassification Classification { get; set; }

        public string Description { get; set; }

        public RosterTimeSpan Break1 { get; set; }

        public RosterTimeSpan Break2 { get; set; }

        public RosterTimeSpan Break3 { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}

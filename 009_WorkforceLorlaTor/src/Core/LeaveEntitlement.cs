/*
 * Describes a leave entitlement rule: the day type it concerns, the rule kind with its amount and
 * minimum and maximum limits, the payroll cycle, a payment loading percentage, and whether
 * ordinary or overtime hours count. It keeps two private lists of day types, applicable hours and
 * leave hours. The lists change only through the set, clear and add methods and are exposed as
 * plain sequences.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class LeaveEntitlement
    {
        private Guid id;
        private string description;
        private DayType dayType;
        /// <summary>
        /// Starts empty and is never reassigned, so it is never null.
        /// </summary>
        private List<DayType> mApplicableHours = new List<DayType>();
        private LeaveEntitlementRuleType leaveRuleType;
        private decimal ruleAmount;
        private decimal ruleMinimumLimit;
        private decimal ruleMaximumLimit;
        private int payrollCycleId;
        private decimal paymentLoadingPercentage;
        private bool isOrdinaryHours;
        private bool isOvertimeHours;
        private List<DayType> mLeaveHours = new List<DayType>();

        public LeaveEntitlement()
        {
            DayType = new DayType();
        }

        public Guid Id { get { return id; } set { id = value; } }
        public string Description { get { return description; } set { description = value; } }
        public DayType DayType { get { return dayType; } set { dayType = value; } }
        public LeaveEntitlementRuleType RuleType { get { return leaveRuleType; } set { leaveRuleType = value; } }
        public decimal RuleAmount { get { return ruleAmount; } set { ruleAmount = value; } }
        public decimal RuleMinimumLimit { get { return ruleMinimumLimit; } set { ruleMinimumLimit = value; } }
        public decimal RuleMaximumLimit { get { return ruleMaximumLimit; } set { ruleMaximumLimit = value; } }
        public int PayrollCycleId { get { return payrollCycleId; } set { payrollCycleId = value; } }
        public decimal PaymentLoadingPercentage { get { return paymentLoadingPercentage; } set { paymentLoadingPercentage = value; } }
        public bool IsOrdinaryHours { get { return isOrdinaryHours; } set { isOrdinaryHours = value; } }
        public bool IsOvertimeHours { get { return isOvertimeHours; } set { isOvertimeHours = value; } }

        /// <summary>
        /// Replaces the whole list with the given sequence, keeping its order and any duplicates. A
        /// null sequence makes AddRange throw ArgumentNullException after the list has already been
        /// emptied.
        /// </summary>
        public void SetApplicableHours(IEnumerable<DayType> hours)
        {
            mApplicableHours.Clear();
            mApplicableHours.AddRange(hours);
        }

        public void ClearApplicableHours()
        {
            mApplicableHours.Clear();
        }

        public void AddApplicableHour(DayType dayType)
        {
            mApplicableHours.Add(dayType);
        }

        public void SetLeaveHours(IEnumerable<DayType> hours)
        {
            mLeaveHours.Clear();
            mLeaveHours.AddRange(hours);
        }

        public void ClearLeaveHours()
        {
            mLeaveHours.Clear();
        }

        public void AddLeaveHour(DayType dayType)
        {
            mLeaveHours.Add(dayType);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so an enumeration sees later changes and
        /// throws if a mutator runs while it is in progress.
        /// </summary>
        public IEnumerable<DayType> ApplicableHours
        {
            get { return mApplicableHours; }
        }

        public IEnumerable<DayType> LeaveHours
        {
            get { return mLeaveHours; }
        }

        /// <summary>
        /// A null Description adds nothing before the separator. The DayType created in the
        /// constructor keeps this from throwing unless DayType was later set to null.
        /// </summary>
        public override string ToString()
        {
            return Description + " - " + DayType.Description;
        }
    }
}

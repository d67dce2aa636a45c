/*
 * Adds a flat per-day general allowance to the last rostered record of a payroll day.
 * RetrievePenalties admits only active general-allowance penalties whose Field1 holds the
 * loading-per-day code and whose Field3 holds the auto-calculate code. Calculate wraps the
 * penalty, and for the loading-per-day type builds one activity of one unit at the penalty's
 * allowance rate. It attaches that activity to the record and returns it. Other allowance types
 * and the per-detail overload yield no activities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class GeneralAllowancePenaltyCalculator : IShiftPenaltyCalculator
    {
        private int mMinimumBreakMinutes = 0;
        public GeneralAllowancePenaltyCalculator(int minimumBreakMinutes)
        {
            PreviousShiftState = new ShiftState();
            mMinimumBreakMinutes = minimumBreakMinutes;
        }
        public ShiftState PreviousShiftState { get; set; }
        public bool IsSplitEachDay  {get { return false; }}
        public IEnumerable<Guid> OverwrittenStandardWagesPenalties
        {
            get { return null; }
        }
        public IEnumerable<PenaltyClassification> RetrieveOveridingClassifications()
        {
            return new List<PenaltyClassification>();
        }
        public IEnumerable<Penalty> RetrievePenalties(CalendarPublic publicCalendar, RosterTimeSpan timespan, WorkingHoursCategory standardDayType, EmployeeTypeClassification classification)
        {
            // Field1 and Field3 are compared as doubles against enum values, so only penalties
            // stored with exactly those codes are picked up.
            return classification.EmployeeType.Penalties.Where(o => o.IsActive && o.PenaltyType.Classification == PenaltyClassification.GeneralAllowance && o.Field1 == (double)PenaltyAllowanceType.LoadingPerDay && o.Field3 == (double)PenaltyApplicationMethod.AutoCalculate);
        }
        public IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty)
        {
            return new List<PayrollActivity>();
        }
        /// <summary>
        /// Takes the last element of RosteredRecords in its stored order, not sorted by time, so
        /// the chosen record depends on how the day's records were added. A day with no rostered
        /// records gets nothing.
        /// </summary>
        private IEnumerable<PayrollActivity> CalculateForDay(PayrollDate date, GeneralAllowancePenalty penalty)
        {
            var activities = new List<PayrollActivity>();
            
            //apply to last record
            var lastPayrollDetail = date.RosteredRecords.LastOrDefault();
            if (lastPayrollDetail != null)
            {
                var activity = new PayrollActivity();
                activity.Employee.Id = date.PayrollEmployee.Employee.Id;
                activity.Area.Id = lastPayrollDetail.Area.Id;
                activity.RosterId = lastPayrollDetail.RosterId;
                activity.RosterDetailId = lastPayrollDetail.RosterDetailId;
                activity.WageClassification = lastPayrollDetail.WageClassificationId;
                activity.EmployeeTypeWageRateId = lastPayrollDetail.EmployeeTypeWageRateId;
                // Both ends of the window are the record's roster detail date, which marks a
                // day-level item rather than a time range.
                activity.ApplicableFrom = lastPayrollDetail.RosterDetailDate;
                activity.ApplicableTo = lastPayrollDetail.RosterDetailDate;
                // One unit at the allowance rate, so the pay equals the rate, unrounded.
                activity.PayItemUnits = 1;
                activity.Classification = PenaltyClassification.GeneralAllowance;
                activity.PayItemRate = (decimal)penalty.PenaltyAllowanceRate;
                activity.ActualIndicator = date.PayrollEmployee.Container.CostType == CostType.Actual;
                activity.Description = penalty.Description;
                activity.PenaltyId = penalty.Id;
                activity.PayItemType.Id = 4;
                activity.ProcessRecord = (int)HandleActivity.Process;
                // The same instance is attached to the record and returned.
                lastPayrollDetail.AddPayroll(activity);
                activities.Add(activity);
            }
            return activities;
        }
        public IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty)
        {
            var generalPenalty = new GeneralAllowancePenalty(penalty);
            var penaltyAllowanceType =generalPenalty.PenaltyAllowanceType;
            // Only LoadingPerDay is handled; the default branch breaks out to an empty list.
            switch (penaltyAllowanceType)
            {
                default:
                    break;
                  case PenaltyAllowanceType.LoadingPerDay:
                return CalculateForDay(payrollDate, generalPenalty);
            }
            return new List<PayrollActivity>();
        }
    }
}

/*
 * Works out one break-time penalty payment for a payroll day when the first work block runs past
 * the penalty's threshold. Calculate(PayrollDate, Penalty) splits the day into work blocks with
 * the minimum break length given at construction and measures the first block. It then finds the
 * payroll detail covering that block's end. A new activity from BasePayrollActivity gets its
 * units, rate and window from the penalty's ForMethod and BasedOnMethod, is attached to that
 * detail and is returned. The per-detail overload produces nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class BreakTimeCalculator : IShiftPenaltyCalculator
    {
        /// <summary>
        /// Passed to WorktimeBreakdown when the day is split into work blocks; it is set once in
        /// the constructor.
        /// </summary>
        private int m_minimumBreakMinutes;
        public bool IsSplitEachDay  {get { return false; }}
        public ShiftState PreviousShiftState { get; set; }
        public IEnumerable<Guid> OverwrittenStandardWagesPenalties
        {
            get { return null; }
        }
        
        public BreakTimeCalculator(int minimumBreakMinutes)
        {
            PreviousShiftState = new ShiftState();
            m_minimumBreakMinutes = minimumBreakMinutes;
        }

        public IEnumerable<PenaltyClassification> RetrieveOveridingClassifications()
        {
            return new List<PenaltyClassification>();
        }

        public IEnumerable<Penalty> RetrievePenalties(CalendarPublic publicCalendar, RosterTimeSpan timespan, WorkingHoursCategory standardDayType, EmployeeTypeClassification classification)
        {
            // Take(1) limits the result to the first matching break-time penalty, so at most one
            // is applied even when the employee type defines several; no match gives an empty
            // sequence.
            return classification.EmployeeType.Penalties.Where(o => o.PenaltyType.Classification == PenaltyClassification.BreakTimes).Take(1);
        }

        /// <summary>
        /// Copies area, roster, employee, wage and cost-type fields from the detail into a new
        /// break-time activity, and clones each non-null break onto it.
        /// </summary>
        static PayrollActivity BasePayrollActivity(PayrollDetail detail)
        {
            var penaltyActivity = new PayrollActivity();
            
            penaltyActivity.Area.Id = detail.Area.Id;
            penaltyActivity.Area.Description = detail.Area.Description;
            penaltyActivity.Area.Abbreviation = detail.Area.Abbreviation;
            penaltyActivity.RosterId = detail.RosterId;
            penaltyActivity.RosterDetailId = detail.RosterDetailId;
            penaltyActivity.Employee.Id = detail.PayrollDate.PayrollEmployee.Employee.Id;
            penaltyActivity.PayItemType.Id = 1;
            penaltyActivity.PayItemSubTargetId = 0;
            penaltyActivity.WageClassification = detail.WageClassificationId;
            penaltyActivity.EmployeeTypeWageRateId = detail.EmployeeTypeWageRateId;
            penaltyActivity.ProcessRecord = (int)HandleActivity.Process;
            penaltyActivity.ActualIndicator = detail.PayrollDate.PayrollEmployee.Container.CostType == CostType.Actual;
            penaltyActivity.Classification = PenaltyClassification.BreakTimes;
            if (detail != null)
            {
                if (detail.Break1 != null) penaltyActivity.Break1 = detail.Break1.Clone() as RosterShift;
                if (detail.Break2 != null) penaltyActivity.Break2 = detail.Break2.Clone() as RosterShift;
                if (detail.Break3 != null) penaltyActivity.Break3 = detail.Break3.Clone() as RosterShift;
            }
            return penaltyActivity;
        }
        public IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty)
        {
            var activities = new List<PayrollActivity>();
            var breakTimePenalty = new BreakTimePenalty(penalty);
            var breakdown = payrollDate.WorktimeBreakdown(m_minimumBreakMinutes);
            // First needs at least one block; an empty breakdown throws InvalidOperationException
            // instead of returning no activities.
            var shift = breakdown.First(); //only interested where the break time should start or where the end time is.
            decimal workingHours = (decimal)shift.Duration.TotalHours;
            var detail = payrollDate.RetrievePayrollDetailAtTime(shift.End);
            // The test is strictly greater, so a block of exactly the threshold length earns
            // nothing; with a 5 h threshold a 6.5 h block passes.
            if (detail != null && workingHours > (decimal)breakTimePenalty.AllowanceAppliesAfterHours)
            { 
                var pa = BasePayrollActivity(detail);
                pa.PenaltyId = penalty.Id;
                // The window opens threshold hours into the block, e.g. a block starting 08:00
                // with a 5 h threshold gives 13:00.
                pa.ApplicableFrom = shift.Start.AddHours(breakTimePenalty.AllowanceAppliesAfterHours);
                decimal hours = 0;
                if (breakTimePenalty.ForMethod == BreakTimeForMethod.TimeUntilBreakStartsOrEndOfShift)
                {
                    // Pays for the time worked past the threshold up to the block end: a 6.5 h
                    // block with a 5 h threshold gives 1.5 units.
                    hours = workingHours - (decimal)breakTimePenalty.AllowanceAppliesAfterHours;
                    pa.ApplicableTo = shift.End;
                }
                else
                {
                    // Otherwise ForValue is divided by 60 to give hours, and the window collapses
                    // to a single instant at ApplicableFrom.
                    hours = (decimal)(breakTimePenalty.ForValue/60);
                    pa.ApplicableTo = pa.ApplicableFrom;
                }
                pa.PayItemUnits = hours;
                decimal rate = 0;
                // The per-hour method uses BasedOnValue directly as the hourly rate against the
                // hour units set above.
                if (breakTimePenalty.BasedOnMethod == BreakTimeBasedOnMethod.DollarPerHourOfPartTherof)
                {
                    rate = (decimal)breakTimePenalty.BasedOnValue;
                }
                else if (breakTimePenalty.BasedOnMethod == BreakTimeBasedOnMethod.FixedAmount)
                {
                    rate = (decimal)breakTimePenalty.BasedOnValue;
                    // A fixed amount forces units to 1, so the payment equals the rate once
                    // whatever the hours were.
                    pa.PayItemUnits = 1;
                }
                else
                {
                    // The remaining method treats BasedOnValue as a percentage of the detail's
                    // base hourly rate: 20 against 30.00 gives 6.00.
                    rate = ((decimal)breakTimePenalty.BasedOnValue) * (detail.BaseHourlyRate / 100);
                }
                // Math.Round on decimal uses banker's rounding by default, so 2.345 becomes 2.34.
                pa.PayItemRate = System.Math.Round(rate,2);
                pa.ProcessRecord = (int)HandleActivity.Process;
                pa.Description = penalty.Description;
                // The returned list holds the same instance that is already attached to the
                // detail.
                detail.AddPayroll(pa);
                activities.Add(pa);
            }
            return activities;
        }

        /// <summary>
        /// Per-detail calculation yields nothing; break time is worked out per day only.
        /// </summary>
        public IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty)
        {
            return new List<PayrollActivity>();
        }
    }
}

/*
 * Pays a broken-workday allowance for a payroll day, but only when the day's overtime penalty
 * amount is zero. Calculate picks one of two strategies from the penalty's calculation method.
 * CalculateBetweenShifts grades each gap between consecutive work blocks against three hour
 * ranges. CalculateRangeOfHours grades the span from the first to the last valid approved rostered
 * record, with the ranges optionally raised by the day's standard hours. When configured, either
 * strategy turns the allowance into a percentage of base wage, attaches the activity to a payroll
 * detail, and strips SpecialTimes activities from the day's paid records along with their minimum
 * targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class BrokenWorkDownPenaltyCalculator : IShiftPenaltyCalculator
    {
        /// <summary>
        /// Passed to WorktimeBreakdown when the day is split into blocks for the between-shifts
        /// method.
        /// </summary>
        private int mMinimumBreakTime = 0;
        public BrokenWorkDownPenaltyCalculator(int minimumBreakTime)
        {
            PreviousShiftState = new ShiftState();
            mMinimumBreakTime = minimumBreakTime;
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
            // Unlike the break-time calculator, this returns every broken-workday penalty, not
            // just the first.
            return classification.EmployeeType.Penalties.Where(o => o.PenaltyType.Classification == PenaltyClassification.BrokenWorkday);
        }
        public IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty)
        {
            return new List<PayrollActivity>();
        }

        /// <summary>
        /// Walks the gaps from the last pair of blocks back to the first, and each gap that falls
        /// in a range yields its own activity, so a day with three blocks can produce two
        /// allowances.
        /// </summary>
        private IEnumerable<PayrollActivity> CalculateBetweenShifts(PayrollDate date, BrokenWorkdayPenalty penalty)
        {
            var activities = new List<PayrollActivity>();
            List<RosterShift> shifts = date.WorktimeBreakdown(mMinimumBreakTime).ToList();
            // One block, or none, has no gap, so nothing is paid.
            if (shifts.Count <= 1) return activities;

            // The clones keep this method from touching the penalty's stored ranges.
            var firstBrokenRange = (PenaltyBrokenWorkDay)penalty.FirstBrokenRange.Clone();
            var secondBrokenRange = (PenaltyBrokenWorkDay)penalty.SecondBrokenRange.Clone();
            var thirdBrokenRange = (PenaltyBrokenWorkDay)penalty.ThirdBrokenRange.Clone();
                
            for (int i = shifts.Count - 1; i > 0; i--)
            {
                // Gap in hours from the end of the earlier block to the start of the later one,
                // e.g. 12:00 to 16:30 gives 4.5.
                double timeBetweenShifts = (shifts[i].Start - shifts[i - 1].End).TotalHours;
                decimal allowance = 0;
                int penaltyId = 0;
                // Ranges are tried first to third, and the first whose IsBetween test passes sets
                // the allowance and sub-target. A gap matching none leaves allowance at 0, which
                // stays 0 after the percentage step, so no activity is made.
                if (timeBetweenShifts.IsBetween(firstBrokenRange.HoursFrom, firstBrokenRange.HoursTo))
                {
                    allowance = (decimal)firstBrokenRange.AllowancePerDay;
                    penaltyId = (int)PayrollActivity.SubTargetValue.PenaltyBreakingDayFirst;
                }
                else if (timeBetweenShifts.IsBetween(secondBrokenRange.HoursFrom, secondBrokenRange.HoursTo))
                {
                    allowance = (decimal)secondBrokenRange.AllowancePerDay;
                    penaltyId = (int)PayrollActivity.SubTargetValue.PenaltyBreakingDaySecond;
                }
                else if (timeBetweenShifts.IsBetween(thirdBrokenRange.HoursFrom, thirdBrokenRange.HoursTo))
                {
                    allowance = (decimal)thirdBrokenRange.AllowancePerDay;
                    penaltyId = (int)PayrollActivity.SubTargetValue.PenaltyBreakingDayThird;
                }
                // The detail covering the end of the later block receives the activity.
                var detail = date.RetrievePayrollDetailAtTime(shifts[i].End);
                if (penalty.IsPaidAsPercentageOfBaseSalary)
                {
                    // The allowance becomes a percentage of the default classification's base wage
                    // rate, unrounded: 10 against 25.00 gives 2.50.
                    allowance = date.PayrollEmployee.Employee.DefaultClassification.BaseWageRate() * allowance / 100;
                }
                if (allowance != 0)
                {
                    var activity = new PayrollActivity();
                    activity.PayItemRate = allowance;
                    activity.RosterId = detail.RosterId;
                    activity.RosterDetailId = detail.RosterDetailId;
                    activity.PayItemUnits = 1;
                    activity.PenaltyId = penalty.Id;
                    activity.PayItemType.Id = 3;
                    activity.Employee.Id = date.PayrollEmployee.Employee.Id;
                    activity.Area.Id = date.PayrollEmployee.Employee.DefaultArea.Id;
                    activity.ProcessRecord = (int)HandleActivity.Process;
                    activity.ActualIndicator = date.PayrollEmployee.Container.CostType == CostType.Actual;
                    activity.WageClassification = detail.WageClassificationId;
                    activity.EmployeeTypeWageRateId = detail.EmployeeTypeWageRateId;
                    // The window spans the later block, not the gap itself.
                    activity.ApplicableFrom = shifts[i].Start;
                    activity.ApplicableTo = shifts[i].End;
                    activity.Classification = PenaltyClassification.BrokenWorkday;
                    activity.Description = penalty.Description;
                    activity.PayItemSubTargetId = penaltyId;
                    // Once an allowance is paid, every SpecialTimes activity on each paid record
                    // has its minimum target removed from the day, its rate zeroed and its entry
                    // removed from the record.
                    foreach (PayrollDetail pdetail in date.PaidRecords)
                    {
                        // A reverse index loop means removing at pacti does not shift the entries
                        // still to be visited.
                        for (int pacti = pdetail.Payroll.Count - 1; pacti >= 0; pacti--)
                        {
                            if (pdetail.Payroll[pacti].Classification == PenaltyClassification.SpecialTimes)
                            {
                                date.RemoveMimimumTarget(pdetail.Payroll[pacti].PenaltyId);
                                pdetail.Payroll[pacti].PayItemRate = 0;
                                pdetail.RemovePayroll(pacti);
                            }
                        }
                    }
                    detail.AddPayroll(activity);
                    activities.Add(activity);
                }
            }
            return activities;
        }

        /// <summary>
        /// Measures one span from the start of the earliest valid approved rostered record to the
        /// end of the latest-starting one, gaps included, and pays at most one allowance for it.
        /// </summary>
        private IEnumerable<PayrollActivity> CalculateRangeOfHours(PayrollDate date, BrokenWorkdayPenalty penalty)
        {
            var activities = new List<PayrollActivity>();
            // Only valid, approved records count, ordered by start time, so end is the record that
            // starts last.
            var details = date.RosteredRecords.Where(o => o.IsValid && o.IsApproved).OrderBy(o => o.StartTime);
            var start = details.FirstOrDefault();
            var end = details.LastOrDefault();
            // No qualifying record means no activity; when start is set, the same sequence has a
            // last element, so end is set too.
            if (start != null)
            {
                DateTime startTime = start.StartTime;
                DateTime endTime = start.EndTime;
                if (end != null)
                {
                    endTime = end.EndTime;
                }
                var firstBrokenRange = (PenaltyBrokenWorkDay)penalty.FirstBrokenRange.Clone();
                var secondBrokenRange = (PenaltyBrokenWorkDay)penalty.SecondBrokenRange.Clone();
                var thirdBrokenRange = (PenaltyBrokenWorkDay)penalty.ThirdBrokenRange.Clone();
                // Span in hours from first start to last end, e.g. 07:00 to 19:00 gives 12.
                double workingHours = (endTime - startTime).TotalHours;
                // AboveStandardRange raises every cloned range by the day's standard hours, or by
                // public-holiday hours on a public holiday: a 2 to 4 range with 8 standard hours
                // becomes 10 to 12.
                if (penalty.CalculationMethod == BrokeWorkdayMethod.AboveStandardRange)
                {
                    double standard = (double)date.StandardWorkingHours;
                    if (date.IsPublicHoliday())
                    {
                        standard = (double)date.StandardPublicHolidayHours;
                    }
                    firstBrokenRange.HoursFrom += standard;
                    firstBrokenRange.HoursTo += standard;
                    secondBrokenRange.HoursFrom += standard;
                    secondBrokenRange.HoursTo += standard;
                    thirdBrokenRange.HoursFrom += standard;
                    thirdBrokenRange.HoursTo += standard;
                }
                // This gate reads the penalty's unshifted first-range start, not the clone. Under
                // AboveStandardRange a span can pass here, miss every shifted range and pay
                // nothing.
                if (workingHours >= penalty.FirstBrokenRange.HoursFrom)
                {
                    decimal allowance = 0;
                    int penaltyId = 0;
                    if (workingHours.IsBetween(firstBrokenRange.HoursFrom, firstBrokenRange.HoursTo))
                    {
                        allowance = (decimal)firstBrokenRange.AllowancePerDay;
                        penaltyId = (int)PayrollActivity.SubTargetValue.PenaltyBreakingDayFirst;
                    }
                    else if (workingHours.IsBetween(secondBrokenRange.HoursFrom, secondBrokenRange.HoursTo))
                    {
                        allowance = (decimal)secondBrokenRange.AllowancePerDay;
                        penaltyId = (int)PayrollActivity.SubTargetValue.PenaltyBreakingDaySecond;
                    }
                    else if (workingHours.IsBetween(thirdBrokenRange.HoursFrom, thirdBrokenRange.HoursTo))
                    {
                        allowance = (decimal)thirdBrokenRange.AllowancePerDay;
                        penaltyId = (int)PayrollActivity.SubTargetValue.PenaltyBreakingDayThird;
                    }
                    if (penalty.IsPaidAsPercentageOfBaseSalary)
                    {
                        allowance = date.PayrollEmployee.Employee.DefaultClassification.BaseWageRate() * allowance / 100;
                    }
                    if (allowance != 0)
                    {
                        var activity = new PayrollActivity();
                        activity.PayItemRate = allowance;
                        // The activity takes the latest-starting record's roster, wage and break
                        // data, while its window covers the whole span.
                        activity.RosterId = end.RosterId;
                        activity.RosterDetailId = end.RosterDetailId;
                        activity.PayItemUnits = 1;
                        activity.PenaltyId = penalty.Id;
                        activity.PayItemType.Id = 3;
                        activity.Employee.Id = date.PayrollEmployee.Employee.Id;
                        activity.Area.Id = date.PayrollEmployee.Employee.DefaultArea.Id;
                        activity.ProcessRecord = (int)HandleActivity.Process;
                        activity.ActualIndicator = date.PayrollEmployee.Container.CostType == CostType.Actual;
                        activity.WageClassification = end.WageClassificationId;
                        activity.EmployeeTypeWageRateId = end.EmployeeTypeWageRateId;
                        activity.ApplicableFrom = startTime;
                        activity.ApplicableTo = endTime;
                        activity.Classification = PenaltyClassification.BrokenWorkday;
                        activity.Description = penalty.Description;
                        activity.PayItemSubTargetId = penaltyId;
                        if (end != null)
                        {
                            if (end.Break1 != null) activity.Break1 = end.Break1.Clone() as RosterShift;
                            if (end.Break2 != null) activity.Break2 = end.Break2.Clone() as RosterShift;
                            if (end.Break3 != null) activity.Break3 = end.Break3.Clone() as RosterShift;
                        }
                        // The same SpecialTimes clearing as the between-shifts method, run once
                        // when the allowance is paid.
                        foreach (PayrollDetail pdetail in date.PaidRecords)
                        {
                            for (int pacti = pdetail.Payroll.Count - 1; pacti >= 0; pacti--)
                            {
                                if (pdetail.Payroll[pacti].Classification == PenaltyClassification.SpecialTimes)
                                {
                                    date.RemoveMimimumTarget(pdetail.Payroll[pacti].PenaltyId);
                                    pdetail.Payroll[pacti].PayItemRate = 0;
                                    pdetail.RemovePayroll(pacti);
                                }
                            }
                        }
                        end.AddPayroll(activity);
                        activities.Add(activity);
                    }
                }
            }
            return activities;
        }
        
        /// <summary>
        /// Any nonzero overtime amount for the day means no broken-workday allowance at all.
        /// </summary>
        public IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty)
        {
            decimal overtime = payrollDate.CalculatePenaltyAmount(PenaltyClassification.Overtime);
            if (overtime == 0)
            {
                var brokenWorkDayPenalty = new BrokenWorkdayPenalty(penalty);
                // TimeBetweenPeriodOfWork grades gaps; every other method, AboveStandardRange
                // included, grades the overall span.
                if (brokenWorkDayPenalty.CalculationMethod == BrokeWorkdayMethod.TimeBetweenPeriodOfWork)
                {
                    return CalculateBetweenShifts(payrollDate, brokenWorkDayPenalty);
                }
                else
                {
                    return CalculateRangeOfHours(payrollDate, brokenWorkDayPenalty);
                }
            }
            return new List<PayrollActivity>();       
        }
    }
    
}

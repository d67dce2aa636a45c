/*
 * Splits one rostered payroll detail into up to three pay activities: ordinary hours first, then
 * overtime bands, following the three rules of an overtime penalty. Calculate(PayrollDetail,
 * Penalty) works out how many ordinary hours are left (StandardHours, then PreviousHours) and
 * builds the first range from the detail start. It then chains the second and third ranges end to
 * start, and GetAdjustedRange stretches each one across breaks. Process turns each range's overlap
 * with the detail into an activity. The mIgnorePreviousHours field links StandardHours and
 * PreviousHours, so StandardHours must run first in each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class OvertimeNextCalculator : IShiftPenaltyCalculator
    {
        /// <summary>
        /// Set by StandardHours when a shift crosses the spread end, read by PreviousHours, and
        /// cleared at the start of every Calculate(PayrollDetail, Penalty) call.
        /// </summary>
        private bool mIgnorePreviousHours = false;

        public OvertimeNextCalculator()
        {
            // Gives PreviousHours a state to read before any caller assigns one.
            PreviousShiftState = new ShiftState();
        }

        #region IShiftPenaltyCalculator Members

        /// <summary>
        /// Its ShiftHours are added in PreviousHours to the day's earlier rostered hours, so hours
        /// from an earlier shift use up ordinary hours.
        /// </summary>
        public ShiftState PreviousShiftState { get; set; }

        /// <summary>
        /// In most cases, the split of the payroll date includes a break as defined in the employees working hours.
        /// However, on some occasions the overtime is calculated ignoring those breaks.  This is a flag that indicates
        /// whether the processor should split the payroll date broken down by days/ordinary hours.
        /// </summary>
        public bool IsSplitEachDay { get { return true; } }

        public IEnumerable<Guid> OverwrittenStandardWagesPenalties
        {
            // Always null, not an empty sequence, so code that enumerates it needs a null check.
            get { return null; }
        }

        /// <summary>
        /// The date-level overload yields nothing; activities come only from the PayrollDetail
        /// overload.
        /// </summary>
        public IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty)
        {
            return new List<PayrollActivity>();
        }

        public IEnumerable<PenaltyClassification> RetrieveOveridingClassifications()
        {
            return new List<PenaltyClassification>();
        }

        /// <summary>
        /// Picks at most one overtime penalty for the shift, matched on a day code held in Field1
        /// and on the shift's day of week.
        /// </summary>
        public IEnumerable<Penalty> RetrievePenalties(CalendarPublic publicCalendar, RosterTimeSpan timespan, WorkingHoursCategory standardDayType, EmployeeTypeClassification classification)
        {
            int day;
            // Maps the calendar day type to the code compared against Field1; an unknown type
            // gives 0.
            switch (publicCalendar.DayTypeCode)
            {
                case PublicDayType.NormalDay:
                    day = 1000;
                    break;
                case PublicDayType.GeneralPublicHoliday:
                    day = 1001;
                    break;
                case PublicDayType.LimitedPublicHoliday:
                    day = 1002;
                    break;
                default:
                    day = 0;
                    break;
            }
            // When the public day has a start time and the shift starts on that day of year before
            // that time, the shift falls back to the normal-day code.
            if (publicCalendar.StartTime != 0)
            {
                if (timespan.Start.DayOfYear == publicCalendar.CalendarDate.DayOfYear)
                {
                    if (DateUtilities.DecodeTime(timespan.Start) < publicCalendar.StartTime)
                    {
                        day = 1000;
                    }
                }
            }
            // A rostered day off overrides every earlier code, public holidays included.
            if (standardDayType.Id == WorkingHoursCategory.RDO.Id) day = 1003;

            var available = classification.EmployeeType.Penalties.Where(p => p.PenaltyType.Classification == PenaltyClassification.Overtime && p.Field1 == day && p.IsValidForDay(timespan.Start.DayOfWeek));
            // Every candidate already has the same Field1, so the result is just the first match,
            // giving a list of zero or one penalty.
            var orderedPenalties = available.OrderByDescending(p => p.Field1);

            var retrievePenalties = new List<Penalty>();
            var firstPenalty = orderedPenalties.FirstOrDefault();
            if(firstPenalty != null)
            {
                retrievePenalties.Add(firstPenalty);
            }

            return retrievePenalties;
        }

        #endregion

        /// <summary>
        /// Returns the non-break hours worked from the beginning of the day to a specified time.
        /// </summary>
        private static decimal HoursWorkedUpUntil(PayrollDate payrollDate, DateTime untilTime)
        {
            // new decimal() is zero; the code uses it throughout as the zero value.
            var hoursWorked = new decimal();

            // Only rostered summaries on the same calendar date that start strictly before
            // untilTime count, and each one counts in full even if it ends after untilTime.
            var details = payrollDate.Summary.Where(o => o.IsRostered && o.StartTime.Date == untilTime.Date && o.StartTime < untilTime).ToList();
            foreach (var detail in details)
            {
                // Only the first two breaks are subtracted here.
                hoursWorked += PenaltyUtilities.HoursSubtractingBreaktime(detail.StartTime, detail.EndTime, (int)detail.Break1Minutes + (int)detail.Break2Minutes);
            }

            return hoursWorked;
        }

        /// <summary>
        /// For the specified PayrollDetail, this process prepares a payroll PayrollActivity.  
        /// If, however, the detail does not overlap the range then null is returned.
        /// </summary>
        private PayrollActivity Process(PayrollDetail detail, Penalty penalty, OvertimeRange range)
        {
            PayrollActivity payroll = null;

            // Intersection yields null when the detail and the range do not overlap, which is the
            // case where this method returns null.
            var procRange = new RosterTimeSpan(detail.StartTime, detail.EndTime).Intersection(range.Range);
            // A rule counts as overtime unless it is a normal-hours rule that is not flagged as
            // overtime.
            var isOvertime = range.Rule.ProcessingInstruction != PenaltyRuleProcessingInstruction.WorkingNormalHours || range.Rule.IsOvertime;
            if (procRange != null)
            {
                payroll = new PayrollActivity();
                payroll.Area.Id = detail.Area.Id;
                payroll.Area.Description = detail.Area.Description;
                payroll.Area.Abbreviation = detail.Area.Abbreviation;
                payroll.RosterId = detail.RosterId;
                payroll.RosterDetailId = detail.RosterDetailId;
                payroll.Employee.Id = detail.PayrollDate.PayrollEmployee.Employee.Id;
                payroll.WageClassification = detail.WageClassificationId;
                payroll.EmployeeTypeWageRateId = detail.EmployeeTypeWageRateId;

                if (range.Rule.ProcessingInstruction == PenaltyRuleProcessingInstruction.WorkingNormalHours)
                {
                    payroll.PayItemType.Id = PayItemType.Normal;
                }
                else
                {
                    payroll.PayItemType.Id = PayItemType.Overtime;
                }

                // A normal-hours rule not flagged as overtime carries no penalty id and is forced
                // back to a Normal pay item.
                if (isOvertime)
                {
                    payroll.PenaltyId = penalty.Id;
                }
                else
                {
                    payroll.WageClassification = detail.WageClassificationId;
                    payroll.PayItemType.Id = PayItemType.Normal;
                }

                payroll.ApplicableFrom = procRange.Start;
                payroll.ApplicableTo = procRange.End;

                // Units are the clipped span minus the break time the range was stretched over;
                // for example, 09:00–13:30 with 0.5 break hours gives 4 units.
                payroll.PayItemUnits = (decimal)(procRange.End - procRange.Start).TotalHours - range.BreakHours;
                // A fixed loading is added to the base rate. A percentage loading multiplies it,
                // so a base of 20 with a loading of 150 gives a rate of 30.
                if (range.Rule.IsLoadingFixedAmount)
                    payroll.PayItemRate = detail.BaseHourlyRate + (decimal)range.Rule.Loading;
                else
                    payroll.PayItemRate = detail.BaseHourlyRate * (decimal)(range.Rule.Loading / 100);

                payroll.ProcessRecord = (int)HandleActivity.Process;
                payroll.ExtraIndicator = isOvertime;

                payroll.BaseHourlyRate = detail.BaseHourlyRate;

                payroll.ProcessRecord = (int)HandleActivity.Process;
                payroll.ActualIndicator = detail.PayrollDate.PayrollEmployee.Container.CostType == CostType.Actual;
                payroll.Classification = PenaltyClassification.Overtime;

                payroll.Description = penalty.Description;
                // Sub-target 0 marks ordinary time, 1 a first range flagged as overtime, and 2 or
                // more the later overtime bands.
                payroll.PayItemSubTargetId = range.SubTarget;

                // Ordinary time that is not overtime is reported as plain normal wages with no
                // penalty classification.
                if (payroll.PayItemSubTargetId == 0 && !isOvertime)
                {
                    payroll.Classification = PenaltyClassification.None;
                    payroll.Description = "Normal Wages";
                }

                // Breaks are cloned so that the activity does not share break objects with the
                // detail.
                if (detail != null)
                {
                    if (detail.Break1 != null) payroll.Break1 = detail.Break1.Clone();
                    if (detail.Break2 != null) payroll.Break2 = detail.Break2.Clone();
                    if (detail.Break3 != null) payroll.Break3 = detail.Break3.Clone();
                }
            }

            return payroll;
        }

        /// <summary>
        /// Calculates the number of hours to be worked according to normal working hours.
        /// </summary>
        /// <remarks>
        /// - If the employee has an off-duty (for any reason) shift directly prior to the rostered worktime to be considered overtime, then the span of ordinary hours specified
        ///   within the penalty is scratched, and the whole shift is treated as overtime.
        /// - If the ordinary hours at the beginning of this shift happens to cross over the beginning of the Overtime as setup in the employees working hours, then
        ///   the ordinary hours of the shift is split at that point.  The first block of ordinary hours is processed as ordinary hours, while the second is overtime.
        /// </remarks>
        private decimal StandardHours(PayrollDetail detail, OvertimePenalty penalty)
        {
            // Each early return below is reached only when its condition holds; returning zero
            // makes the whole shift fall outside ordinary hours.
            var payrollEmployee = detail.PayrollDate.PayrollEmployee;
            // Example: the previous day's clock-off is 22:00, the shift starts at 06:00 and the
            // minimum gap is 10 hours; the gap of 8 hours is too short, so this returns 0.
            if(penalty.MinimimumBreakTimeBetweenShifts != 0)
            { // checking prior roster
                var shiftEnd = detail.PayrollDate.PayrollEmployee.PreviousDayOrdinaryHoursClockOff(detail.RosterDetailDate);
                if (shiftEnd != DateTime.MinValue)
                {
                    var breakTime = (detail.StartTime - shiftEnd).TotalHours;
                    if(breakTime > 0 && breakTime < penalty.MinimimumBreakTimeBetweenShifts)
                    {
                        return new decimal();
                    }
                }
            }
            // Same rest-gap test, but measured from the clock-off of the previous roster, with its
            // own minimum.
            if(payrollEmployee.PreviousRosterOrdinaryHoursClockOff != DateTime.MinValue && penalty.MinimimumBreakTimeBetweenShiftsNewRoster != 0)
            {
                var breakTime = (detail.StartTime - payrollEmployee.PreviousRosterOrdinaryHoursClockOff).TotalHours;
                if(breakTime > 0 && breakTime < penalty.MinimimumBreakTimeBetweenShiftsNewRoster)
                {
                    return new decimal();
                }
            }

            // When the weekly overtime start falls inside the shift, ordinary hours stop at that
            // point; for example, a start at 13:00 with weekly overtime from 16:00 gives 3.
            if (detail.StartTime < detail.PayrollDate.PayrollEmployee.WeeklyOvertimeStart && detail.EndTime > detail.PayrollDate.PayrollEmployee.WeeklyOvertimeStart)
            {
                return (decimal)(detail.PayrollDate.PayrollEmployee.WeeklyOvertimeStart - detail.StartTime).TotalHours;
            }

            // When the day's spread end falls inside the shift, ordinary hours run only up to it.
            if (penalty.Spread != 0)
            {
                var eod = detail.PayrollDate.SpreadEndtime(penalty.Spread);
                if(detail.StartTime < eod && detail.EndTime > eod)
                {
                    // The spread cut already fixes the ordinary block, so earlier hours must not
                    // shrink it again.
                    mIgnorePreviousHours = true;
                    return (decimal)(eod - detail.StartTime).TotalHours;
                }
            }

            // The value 24 is treated in GetNormalWorkingHoursRange as "the whole shift is
            // ordinary".
            return detail.PayrollDate.StandardWorkingHours;
        }

        private decimal PreviousHours(PayrollDetail detail)
        {
            if (mIgnorePreviousHours) return new decimal();
            // The day's rostered hours before this detail plus any hours carried in from the
            // previous shift.
            return HoursWorkedUpUntil(detail.PayrollDate, detail.StartTime) + PreviousShiftState.ShiftHours;
        }

        /// <summary>
        /// True only on normal-category days, when the shift starts after the weekly overtime start
        /// or, failing that, at or after the spread end.
        /// </summary>
        private static bool IsAlreadyInOvertime(OvertimePenalty penalty, PayrollDetail detail)
        {
            if (detail.StartTime > detail.PayrollDate.PayrollEmployee.WeeklyOvertimeStart)
            {
                if (detail.PayrollDate.StandardDayType.Id == WorkingHoursCategory.Normal.Id)
                {
                    return true;
                }
            }
            else if (penalty.Spread != 0 && detail.StartTime >= detail.PayrollDate.SpreadEndtime(penalty.Spread))
            {
                if (detail.PayrollDate.StandardDayType.Id == WorkingHoursCategory.Normal.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The return is an empty list when the detail has no employee; otherwise it holds one
        /// activity for each range that overlaps the detail.
        /// </summary>
        public IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty)
		{
            var list = new List<PayrollActivity>();
            // Must be reset before StandardHours runs, because a value left over from a previous
            // detail would zero PreviousHours.
            mIgnorePreviousHours = false;

            var employee = detail.PayrollDate.PayrollEmployee.Employee;
			if (employee == null)
			{
                return list;
			}

			var otPenalty = new OvertimePenalty(penalty);

            // StandardHours may set mIgnorePreviousHours, so it must run before PreviousHours.
            var standardHours = StandardHours(detail, otPenalty);
			var previousHours = PreviousHours(detail);

            var rangeOne = new OvertimeRange();
			rangeOne.Rule = otPenalty.FirstRange;
			// The zero-length start range stays in place when the shift is already in overtime;
			// later bands then start from the detail start.
			rangeOne.Range = new RosterTimeSpan(detail.StartTime, detail.StartTime);

			OvertimeRange rangeTwo = null;
			OvertimeRange rangeThree = null;
			var subtarget = 0;
            // A sub-target of 2 marks the whole detail as overtime, so the ordinary range is
            // skipped.
            if (IsAlreadyInOvertime(otPenalty, detail))
            {
                subtarget = 2;
            }

            if (subtarget == 0)
            {
                // Existing payroll on the detail is cleared only on the path that rebuilds the
                // ordinary range.
                detail.ClearPayroll();
                rangeOne = GetNormalWorkingHoursRange(rangeOne.Rule, previousHours, standardHours, detail);
            }

			// A "Next" rule gives a block of fixed length after the first range; a "Then" rule
			// runs to the end of the shift and is built only if time remains.
			if (otPenalty.SecondRange.ProcessingInstruction == PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified)
			{
                rangeTwo = GetNextRange(otPenalty.SecondRange, rangeOne.Range, detail);
			} 
            else if (otPenalty.SecondRange.ProcessingInstruction == PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified)
			{
                if (rangeOne.Range.End < detail.EndTime)
                {
                    rangeTwo = GetThenRange(otPenalty.SecondRange, rangeOne.Range, detail);
                }
			}

			// The third range follows the second when there is one, otherwise it follows the
			// first, and only when time remains before the shift ends.
			if (rangeTwo != null)
			{
				if (rangeTwo.Range.End < detail.EndTime)
				{
					rangeThree = GetThenRange(otPenalty.ThirdRange, rangeTwo.Range, detail);
				}
			}
			else if (rangeOne.Range.End < detail.EndTime)
			{
                rangeThree = GetThenRange(otPenalty.ThirdRange, rangeOne.Range, detail);
			}

            // An empty first range produces no activity and leaves the sub-target as it is.
            if (rangeOne.Range.Duration.TotalHours != 0)
			{
                if (rangeOne.Rule.IsOvertime) subtarget = 1;
                    
				rangeOne.SubTarget = subtarget;
                var payroll = Process(detail, penalty, rangeOne);
				if (payroll != null)
				{
                    list.Add(payroll);
				}

				// Bands after an ordinary or first range are numbered from 2.
				subtarget = 2;
			}

			if (rangeTwo != null)
			{
				rangeTwo.SubTarget = subtarget;

                var payroll = Process(detail, penalty, rangeTwo);
                if (payroll != null) list.Add(payroll);

				subtarget++;
			}

			if (rangeThree != null)
			{
				rangeThree.SubTarget = subtarget;

                var payroll = Process(detail, penalty, rangeThree);
                if (payroll != null) list.Add(payroll);

                subtarget++;
			}

            return list;
		}

        /// <summary>
        /// Pushes the range end out by the break hours that fall inside it. If the new end then
        /// lands inside break 1 or 2, it moves past that break as well. For example, 09:00 plus 4
        /// hours with a 12:00–12:30 break ends at 13:30. The passed range is changed in place and
        /// the total is stored on otRange.
        /// </summary>
        private static RosterTimeSpan GetAdjustedRange(OvertimeRange otRange, RosterTimeSpan range, PayrollDetail detail)
		{
			var breakHours = PenaltyUtilities.BreakHoursTaken(range, detail.Break1, detail.Break2, detail.Break3);
            otRange.BreakHours = breakHours;
			if (breakHours != new decimal())
			{
				range.End = range.End.AddHours((double)breakHours);
			}

			// Needs detail.Break1 and Break2 to be set, since both are read here directly.
			if (DateUtilities.Between(range.End, detail.Break1.Start, detail.Break1.End))
			{
				range.End = range.End.AddMinutes((double) detail.Break1Minutes);
                otRange.BreakHours += detail.Break1Minutes / 60m;
			}
			if (DateUtilities.Between(range.End, detail.Break2.Start, detail.Break2.End))
			{
				range.End = range.End.AddMinutes((double) detail.Break2Minutes);
                otRange.BreakHours += detail.Break2Minutes / 60m;
			}

			return range;
		}

        /// <summary>
        /// Builds a span from start and end times before adjusting it.
        /// </summary>
        private static RosterTimeSpan GetAdjustedRange(OvertimeRange range, DateTime startTime, DateTime endTime, PayrollDetail detail)
        {
            return GetAdjustedRange(range, new RosterTimeSpan(startTime, endTime), detail);
        }

        /// <summary>
        /// Builds a span from a start time and a length in hours before adjusting it.
        /// </summary>
        private static RosterTimeSpan GetAdjustedRange(OvertimeRange range, DateTime startTime, double hours, PayrollDetail detail)
        {
            return GetAdjustedRange(range, startTime, startTime.AddHours(hours), detail);
        }

        /// <summary>
        /// The length comes first from the rule's own Duration. Otherwise, a standard of 24 means
        /// the whole shift. Otherwise it is the standard minus hours already worked: 8 standard
        /// with 3 worked gives 5 hours.
        /// </summary>
        private OvertimeRange GetNormalWorkingHoursRange(PenaltyRule rule, decimal workedHours, decimal standardHours, PayrollDetail detail)
        {
            var otRange = new OvertimeRange();
            otRange.Rule = rule;

            var duration = 0D;
            if (rule.Duration != 0)
            {
                duration = rule.Duration;
            }
            else
            {
                if (standardHours != new decimal())
                {
                    if (standardHours == 24)
                    {
                        duration = (detail.EndTime - detail.StartTime).TotalHours;
                    }
                    else
                    {
                        var standardExcess = standardHours;
                        if (workedHours != new decimal())
                        {
                            standardExcess -= workedHours;
                        }
                        if (standardExcess > new decimal())
                        {
                            duration = (double)standardExcess;
                        }
                    }
                }
            }

            // A length of zero or less, such as when worked hours meet or pass the standard, gives
            // an empty range at the shift start.
            if (duration <= 0)
                otRange.Range = new RosterTimeSpan(detail.StartTime, detail.StartTime);
            else
                otRange.Range = GetAdjustedRange(otRange, detail.StartTime, duration, detail);

            return otRange;
        }

        /// <summary>
        /// Runs from the previous range's end to the shift end, widened over breaks; when
        /// previousRange is null, Range stays the default empty span.
        /// </summary>
        private OvertimeRange GetThenRange(PenaltyRule rule, RosterTimeSpan previousRange, PayrollDetail detail)
        {
            var otRange = new OvertimeRange();
            otRange.Rule = rule;

            if (previousRange != null)
            {
                otRange.Range = GetAdjustedRange(otRange, previousRange.End, detail.EndTime, detail);
                // When the previous range already ends past the shift, Range is set to null.
                if (otRange.Range.Start > detail.EndTime)
                {
                    otRange.Range = null;
                }
            }

            return otRange;
        }

        /// <summary>
        /// Returns null when the rule has no Duration, because Rule is then never set.
        /// </summary>
        private OvertimeRange GetNextRange(PenaltyRule rule, RosterTimeSpan previousRange, PayrollDetail detail)
        {
            var otRange = new OvertimeRange();
            if (rule.Duration != 0)
            {
                otRange.Rule = rule;
                otRange.Range = GetAdjustedRange(otRange, previousRange.End, rule.Duration, detail);
            }
            return otRange.Rule != null ? otRange : null;
        }
    }

    /// <summary>
    /// A wrapper over a RosterTimeSpan representing one segment of an overtime range.
    /// </summary>
    internal class OvertimeRange
    {
        public OvertimeRange()
        {
            // Range starts as an empty span so that callers can read its End without a null check.
            this.Range = new RosterTimeSpan();
        }

        public RosterTimeSpan Range { get; set; }
        public PenaltyRule Rule { get; set; }
        public int SubTarget { get; set; }
        /// <summary>
        /// Break time the range was stretched over; Process subtracts it from the units.
        /// </summary>
        public decimal BreakHours { get; set; }
    }
}

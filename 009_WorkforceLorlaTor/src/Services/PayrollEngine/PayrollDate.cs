/*
 * One calendar day of a payroll employee: the day's shift, leave and public holiday records
 * (Summary), the standard hours and day types that the employee calendar and working hours give
 * the day, and sums over the payroll activities of its records. Only valid, approved rostered
 * records count as time worked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class PayrollDate
    {
        private List<PayrollDetail> m_summary = new List<PayrollDetail>();
        private List<Guid> m_minimumTargets = new List<Guid>();

        public PayrollDate(DateTime calendarDate)
        {
            CalendarDate = calendarDate.Date;
            StandardDayType = new WorkingHoursCategory();
            IsDayTypeSpecified = true;
        }

        public DateTime CalendarDate { get; private set; }

        public PayrollEmployee PayrollEmployee { get; set; }

        #region Day

        public WorkingHoursCategory StandardDayType { get; set; }
        public DayType LeaveDayType { get; set; }
        public bool IsDayTypeSpecified { get; set; }
        public bool IsLeaveDayType { get; set; }
        public bool IsFullDayLeave { get; set; }
        public bool IsLoaded { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// The site's start of day as an hhmm time.
        /// </summary>
        public int SiteStartOfDay { get; set; }

        public decimal StandardWorkingHours { get; set; }
        public decimal StandardLeaveHours { get; set; }
        public decimal StandardPublicHolidayHours { get; set; }
        public decimal MinimumHours { get; set; }

        /// <summary>
        /// True when the day is a public holiday in the employee's calendar (in any calendar of the
        /// container when there is no employee); without a container, when the day holds a public
        /// holiday record.
        /// </summary>
        public bool IsPublicHoliday()
        {
            if (PayrollEmployee != null && PayrollEmployee.Container != null)
            {
                if (PayrollEmployee.Employee != null)
                    return PayrollEmployee.Container.IsPublicHoliday(PayrollEmployee.Employee.CalendarId, CalendarDate);
                return PayrollEmployee.Container.IsPublicHoliday(CalendarDate);
            }
            return PublicHolidayRecords.Any();
        }

        /// <summary>
        /// The time the spread of hours ends: spread hours after the start of the day's first worked
        /// shift, DateTime.MaxValue when nothing is worked.
        /// </summary>
        public DateTime SpreadEndtime(double spread)
        {
            PayrollDetail first = WorkedRecords.FirstOrDefault();
            if (first == null) return DateTime.MaxValue;
            return first.StartTime.AddHours(spread);
        }

        #endregion

        #region Records

        public ReadOnlyCollection<PayrollDetail> Summary
        {
            get { return m_summary.ToList().AsReadOnly(); }
        }

        public IEnumerable<PayrollDetail> RosteredRecords
        {
            get { return m_summary.Where(o => o.IsRostered).ToList(); }
        }

        /// <summary>
        /// Leave records, paid or not, public holiday leave included.
        /// </summary>
        public IEnumerable<PayrollDetail> LeaveRecords
        {
            get { return m_summary.Where(o => o.IsLeave).ToList(); }
        }

        public IEnumerable<PayrollDetail> PublicHolidayRecords
        {
            get { return m_summary.Where(o => o.IsPublicHoliday).ToList(); }
        }

        /// <summary>
        /// Every record but unpaid leave.
        /// </summary>
        public IEnumerable<PayrollDetail> PaidRecords
        {
            get { return m_summary.Where(o => !o.IsUnavailablePay).ToList(); }
        }

        /// <summary>
        /// Valid, approved rostered records in order of their start.
        /// </summary>
        private IEnumerable<PayrollDetail> WorkedRecords
        {
            get { return m_summary.Where(o => o.IsRostered && o.IsValid && o.IsApproved).OrderBy(o => o.StartTime).ToList(); }
        }

        public void AddSummary(PayrollDetail detail)
        {
            detail.PayrollDate = this;
            m_summary.Add(detail);
        }

        public bool RemoveSummary(PayrollDetail detail)
        {
            return m_summary.Remove(detail);
        }

        /// <summary>
        /// The worked record whose time holds the given time (a record ending at that time before one
        /// starting at it), or null.
        /// </summary>
        public PayrollDetail RetrievePayrollDetailAtTime(DateTime time)
        {
            return RetrievePayrollDetailAtTime(WorkedRecords, time);
        }

        public PayrollDetail RetrievePayrollDetailAtTime(Guid areaId, DateTime time)
        {
            return RetrievePayrollDetailAtTime(WorkedRecords.Where(o => o.Area.Id == areaId), time);
        }

        private static PayrollDetail RetrievePayrollDetailAtTime(IEnumerable<PayrollDetail> records, DateTime time)
        {
            return records.FirstOrDefault(o => o.StartTime < time && time <= o.EndTime)
                ?? records.FirstOrDefault(o => o.StartTime <= time && time <= o.EndTime);
        }

        /// <summary>
        /// The day's periods of work: the worked records less their breaks, where a gap shorter than
        /// minimumBreakMinutes (or none, within one area) does not end a period.
        /// </summary>
        public Collection<RosterShift> WorktimeBreakdown(int minimumBreakMinutes)
        {
            return WorktimeBreakdown(minimumBreakMinutes, true, true, true);
        }

        /// <summary>
        /// As WorktimeBreakdown(int), with each of the three breaks of a record splitting the work
        /// only when its flag is set.
        /// </summary>
        public Collection<RosterShift> WorktimeBreakdown(int minimumBreakMinutes, bool splitAtBreak1, bool splitAtBreak2, bool splitAtBreak3)
        {
            List<RosterShift> pieces = new List<RosterShift>();

            foreach (PayrollDetail record in WorkedRecords)
            {
                List<RosterTimeSpan> breaks = new List<RosterTimeSpan>();
                if (splitAtBreak1 && record.Break1.IsValid) breaks.Add(record.Break1);
                if (splitAtBreak2 && record.Break2.IsValid) breaks.Add(record.Break2);
                if (splitAtBreak3 && record.Break3.IsValid) breaks.Add(record.Break3);

                DateTime start = record.StartTime;
                foreach (RosterTimeSpan breakTime in breaks.Where(o => o.Start < record.EndTime && o.End > record.StartTime).OrderBy(o => o.Start))
                {
                    if (breakTime.Start > start)
                    {
                        pieces.Add(new RosterShift(start, breakTime.Start, record.Area.Id));
                    }
                    if (breakTime.End > start) start = breakTime.End;
                }
                if (start < record.EndTime)
                {
                    pieces.Add(new RosterShift(start, record.EndTime, record.Area.Id));
                }
            }

            Collection<RosterShift> result = new Collection<RosterShift>();
            foreach (RosterShift piece in pieces.OrderBy(o => o.Start))
            {
                RosterShift last = result.LastOrDefault();
                if (last != null)
                {
                    double gap = (piece.Start - last.End).TotalMinutes;
                    if (gap < minimumBreakMinutes || (gap <= 0 && piece.AreaId == last.AreaId))
                    {
                        if (piece.End > last.End)
                        {
                            last.End = piece.End;
                            last.AreaId = piece.AreaId;
                        }
                        continue;
                    }
                }
                result.Add(piece);
            }

            return result;
        }

        #endregion

        #region Minutes

        /// <summary>
        /// Minutes worked on the valid, approved rostered records, less unpaid breaks.
        /// </summary>
        public decimal RosteredForDay()
        {
            return WorkedRecords.Sum(o => o.TotalHours) * 60;
        }

        /// <summary>
        /// Minutes of paid leave.
        /// </summary>
        public decimal LeaveMinutesForDay()
        {
            return m_summary.Where(o => o.IsLeave && !o.IsUnavailablePay && o.IsValid).Sum(o => (decimal)(o.EndTime - o.StartTime).TotalMinutes);
        }

        /// <summary>
        /// Minutes of unpaid leave (unavailability).
        /// </summary>
        public decimal UnavailableMinutesForDay()
        {
            return m_summary.Where(o => o.IsUnavailablePay && o.IsValid).Sum(o => (decimal)(o.EndTime - o.StartTime).TotalMinutes);
        }

        /// <summary>
        /// Minutes worked and of paid leave.
        /// </summary>
        public decimal PaidMinutesForDay()
        {
            return RosteredForDay() + LeaveMinutesForDay();
        }

        #endregion

        #region Payroll

        private IEnumerable<PayrollActivity> Activities
        {
            get { return m_summary.SelectMany(o => o.Payroll).ToList(); }
        }

        public void ClearPayroll()
        {
            foreach (PayrollDetail detail in m_summary)
            {
                detail.ClearPayroll();
            }
            m_minimumTargets.Clear();
        }

        /// <summary>
        /// Drops a penalty from the day's minimum hours targets.
        /// </summary>
        public void RemoveMimimumTarget(Guid penaltyId)
        {
            m_minimumTargets.Remove(penaltyId);
        }

        public decimal PayrollAmount()
        {
            return Activities.Sum(o => o.PayItemAmount);
        }

        public decimal PayrollAmount(Guid rosterId)
        {
            return Activities.Where(o => o.RosterId == rosterId).Sum(o => o.PayItemAmount);
        }

        public decimal PayrollAmount(int[] payItemTypeFilter)
        {
            return Activities.Where(o => payItemTypeFilter.Contains(o.PayItemType.Id)).Sum(o => o.PayItemAmount);
        }

        public decimal RosterDetailPayrollAmount(Guid rosterDetailId)
        {
            return Activities.Where(o => o.RosterDetailId == rosterDetailId).Sum(o => o.PayItemAmount);
        }

        /// <summary>
        /// The amount of the activities of a penalty (targetId, Guid.Empty for none) and pay item type.
        /// </summary>
        public decimal CalculatePenaltyAmount(Guid targetId, int typeId)
        {
            return Activities.Where(o => o.PenaltyId == targetId && o.PayItemType.Id == typeId).Sum(o => o.PayItemAmount);
        }

        public decimal CalculatePenaltyAmount(PenaltyClassification classification)
        {
            return Activities.Where(o => o.Classification == classification).Sum(o => o.PayItemAmount);
        }

        public decimal CalculatePenaltyUnits(Guid targetId, int typeId)
        {
            return Activities.Where(o => o.PenaltyId == targetId && o.PayItemType.Id == typeId).Sum(o => o.PayItemUnits);
        }

        /// <summary>
        /// The latest ending activity of a penalty and pay item type, or null.
        /// </summary>
        public PayrollActivity LastPenalty(Guid targetId, int typeId)
        {
            return Activities.Where(o => o.PenaltyId == targetId && o.PayItemType.Id == typeId)
                .OrderBy(o => o.ApplicableTo).LastOrDefault();
        }

        /// <summary>
        /// The latest ordinary hours: pay item type 0 without a penalty.
        /// </summary>
        public PayrollActivity LastOrdinaryHours()
        {
            return LastPenalty(Guid.Empty, 0);
        }

        #endregion

        public override string ToString()
        {
            return CalendarDate.ToShortDateString();
        }
    }
}

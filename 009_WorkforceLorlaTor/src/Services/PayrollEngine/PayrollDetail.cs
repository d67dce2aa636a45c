/*
 * One shift, leave or public holiday record of an employee's payroll date, with the payroll
 * activities the engine worked out for it and the warnings raised against it. A record holds both
 * the scheduled and the actual times of its roster detail; StartTime, EndTime and the breaks read
 * and write the side that CostType names (Actual for a new record).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class PayrollDetail : ICloneable
    {
        private List<PayrollActivity> m_payroll = new List<PayrollActivity>();
        private List<PayrollWarning> m_warnings = new List<PayrollWarning>();
        private bool m_isApproved;

        public PayrollDetail()
        {
            Area = new SimpleArea();
            Actual = new RosterDateTime();
            Scheduled = new RosterDateTime();
            DutyCode = new BaseCode();
            CostType = CostType.Actual;
        }

        public Guid RosterDetailId { get; set; }
        public Guid RosterId { get; set; }
        public SimpleArea Area { get; set; }
        public BaseCode DutyCode { get; set; }
        public CostType CostType { get; set; }

        public PayrollDate PayrollDate { get; set; }

        /// <summary>
        /// The date of the payroll date holding this record, DateTime.MinValue when it has none.
        /// </summary>
        public DateTime RosterDetailDate
        {
            get { return PayrollDate == null ? DateTime.MinValue : PayrollDate.CalendarDate; }
        }

        public Guid EmployeeTypeId { get; set; }
        public Guid WageClassificationId { get; set; }
        public Guid EmployeeTypeWageRateId { get; set; }

        public decimal BaseHourlyRate { get; set; }
        public decimal AppliedHourlyRate { get; set; }
        public decimal LeaveHourlyRate { get; set; }

        public bool IsRostered { get; set; }
        /// <summary>
        /// Approved for payment. A record of scheduled times is approved as it is scheduled (the
        /// preprocessor reads schedules as approved, the roster editor saves them so); only actual
        /// times wait for approval.
        /// </summary>
        public bool IsApproved
        {
            get { return m_isApproved || CostType == CostType.Scheduled; }
            set { m_isApproved = value; }
        }

        public bool IsLeave { get; set; }
        public bool IsUnavailablePay { get; set; }
        public bool IsPublicHoliday { get; set; }
        public bool IsPaidInAdvance { get; set; }
        public bool UntilRequired { get; set; }

        public int AuctionId { get; set; }

        public bool IsAuctioned
        {
            get { return AuctionId != 0; }
        }

        #region Times

        public RosterDateTime Actual { get; set; }
        public RosterDateTime Scheduled { get; set; }

        private RosterDateTime Times
        {
            get { return CostType == CostType.Actual ? Actual : Scheduled; }
        }

        public DateTime StartTime
        {
            get { return Times.Clock.Start; }
            set { Times.Clock.Start = value; }
        }

        public DateTime EndTime
        {
            get { return Times.Clock.End; }
            set { Times.Clock.End = value; }
        }

        public RosterTimeSpan Break1
        {
            get { return Times.Break1; }
            set { Times.Break1 = value; }
        }

        public RosterTimeSpan Break2
        {
            get { return Times.Break2; }
            set { Times.Break2 = value; }
        }

        public RosterTimeSpan Break3
        {
            get { return Times.Break3; }
            set { Times.Break3 = value; }
        }

        /// <summary>
        /// Minutes of the first break when it is set and unpaid, otherwise 0.
        /// </summary>
        public decimal Break1Minutes
        {
            get { return UnpaidMinutes(Break1); }
        }

        public decimal Break2Minutes
        {
            get { return UnpaidMinutes(Break2); }
        }

        public decimal Break3Minutes
        {
            get { return UnpaidMinutes(Break3); }
        }

        private static decimal UnpaidMinutes(RosterTimeSpan breakTime)
        {
            if (breakTime == null || !breakTime.IsValid || breakTime.IsPaid) return 0;
            return (decimal)breakTime.Duration.TotalMinutes;
        }

        /// <summary>
        /// The start and end are both set.
        /// </summary>
        public bool IsValid
        {
            get { return Times.IsValid; }
        }

        public bool HasBreak
        {
            get { return Break1.IsValid || Break2.IsValid || Break3.IsValid; }
        }

        /// <summary>
        /// Hours from start to end less the unpaid breaks.
        /// </summary>
        public decimal TotalHours
        {
            get
            {
                if (!IsValid) return 0;
                return (decimal)(EndTime - StartTime).TotalHours - (Break1Minutes + Break2Minutes + Break3Minutes) / 60m;
            }
        }

        /// <summary>
        /// Clears the start, end and breaks of the side that CostType names.
        /// </summary>
        public void ResetTime()
        {
            Times.Clock = new RosterTimeSpan();
            Times.Break1 = new RosterTimeSpan();
            Times.Break2 = new RosterTimeSpan();
            Times.Break3 = new RosterTimeSpan();
        }

        /// <summary>
        /// Puts the set breaks first and in order of their start: Break1 is the earliest.
        /// </summary>
        public void OrderBreaks()
        {
            List<RosterTimeSpan> breaks = new[] { Break1, Break2, Break3 }
                .OrderBy(o => o.IsValid ? 0 : 1).ThenBy(o => o.Start).ToList();
            Break1 = breaks[0];
            Break2 = breaks[1];
            Break3 = breaks[2];
        }

        /// <summary>
        /// Cuts the breaks back to the start and end of the shift; a break wholly outside the shift
        /// is cleared.
        /// </summary>
        public void TruncateBreaks()
        {
            if (!IsValid) return;

            Break1 = Truncate(Break1);
            Break2 = Truncate(Break2);
            Break3 = Truncate(Break3);
        }

        private RosterTimeSpan Truncate(RosterTimeSpan breakTime)
        {
            if (!breakTime.IsValid) return breakTime;

            RosterTimeSpan result = breakTime.Intersection(new RosterTimeSpan(StartTime, EndTime));
            return result ?? new RosterTimeSpan();
        }

        #endregion

        #region Payroll

        public ReadOnlyCollection<PayrollActivity> Payroll
        {
            get { return m_payroll.AsReadOnly(); }
        }

        public void AddPayroll(PayrollActivity activity)
        {
            m_payroll.Add(activity);
        }

        public void RemovePayroll(int index)
        {
            m_payroll.RemoveAt(index);
        }

        public void RemovePayroll(PayrollActivity activity)
        {
            m_payroll.Remove(activity);
        }

        public void ClearPayroll()
        {
            m_payroll.Clear();
        }

        #endregion

        #region Warnings

        public ReadOnlyCollection<PayrollWarning> Warnings
        {
            get { return m_warnings.AsReadOnly(); }
        }

        /// <summary>
        /// Adds a warning about this record, dated on the record's start (or its date when it has no
        /// times) and naming the employee of its payroll date.
        /// </summary>
        public PayrollWarning AddWarning(string message, PayrollWarningType warningType)
        {
            string employee = PayrollDate != null && PayrollDate.PayrollEmployee != null
                ? PayrollDate.PayrollEmployee.ToString() : string.Empty;
            DateTime date = IsValid ? StartTime : RosterDetailDate;

            PayrollWarning warning = new PayrollWarning(message, employee, date, warningType, false);
            m_warnings.Add(warning);
            return warning;
        }

        public void ClearWarnings()
        {
            m_warnings.Clear();
        }

        public void ClearWarnings(PayrollWarningType warningType)
        {
            m_warnings.RemoveAll(o => o.WarningType == warningType);
        }

        #endregion

        /// <summary>
        /// A copy with its own times, area and duty code, and no payroll or warnings; it keeps the
        /// payroll date, but is not one of that date's records.
        /// </summary>
        public object Clone()
        {
            PayrollDetail detail = (PayrollDetail)MemberwiseClone();
            detail.Actual = Actual.Clone();
            detail.Scheduled = Scheduled.Clone();
            detail.Area = new SimpleArea { Id = Area.Id, SiteId = Area.SiteId, GroupId = Area.GroupId, Description = Area.Description, Abbreviation = Area.Abbreviation };
            detail.DutyCode = (BaseCode)DutyCode.Clone();
            detail.m_payroll = new List<PayrollActivity>();
            detail.m_warnings = new List<PayrollWarning>();
            return detail;
        }
    }
}

/*
 * One shift of a roster: the employee, area and date it belongs to, its scheduled, actual and
 * clocked times, the employee type and classification on each side, leave taken instead of work,
 * and its approval. Approve and UnApprove keep the approval flag, user and time together. Clone
 * returns a copy whose times, leave, area and codes are separate instances.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class RosterDetail : ICloneable
    {
        private Dictionary<ClockType, bool> clockTypes = new Dictionary<ClockType, bool>();

        public RosterDetail()
        {
            Id = Guid.Empty;
            RosterId = Guid.Empty;
            RosterDetailDate = DateTime.MinValue;
            Employee = new Employee();
            Area = new Area();
            Actual = new RosterDateTime();
            Scheduled = new RosterDateTime();
            Clock = new RosterDateTime();
            NotAvailable = new Leave();
            ActualDutyCode = new BaseCode();
            ScheduledDutyCode = new BaseCode();
            ApproveDateTime = DateTime.MinValue;
            Status = TimeAttendanceRosterDetailStatus.None;
        }

        public Guid Id { get; set; }
        public Guid RosterId { get; set; }
        public DateTime RosterDetailDate { get; set; }
        public Employee Employee { get; set; }
        public Area Area { get; set; }

        public RosterDateTime Actual { get; set; }
        public RosterDateTime Scheduled { get; set; }
        /// <summary>
        /// The times clocked at a kiosk.
        /// </summary>
        public RosterDateTime Clock { get; set; }

        public Guid ActualEmployeeTypeId { get; set; }
        public Guid ActualClassificationCodeId { get; set; }
        public ICode ActualDutyCode { get; set; }
        public Guid ScheduledEmployeeTypeId { get; set; }
        public Guid ScheduledClassificationCodeId { get; set; }
        public ICode ScheduledDutyCode { get; set; }

        /// <summary>
        /// Leave or unavailability recorded on this shift.
        /// </summary>
        public Leave NotAvailable { get; set; }

        /// <summary>
        /// The shift records leave: its day type is a leave type.
        /// </summary>
        public bool IsLeave
        {
            get { return NotAvailable != null && NotAvailable.DayType != null && NotAvailable.DayType.IsLeave; }
        }

        public bool Worked { get; set; }
        public bool UntilRequired { get; set; }
        public bool IsLocked { get; set; }
        public int AuctionId { get; set; }
        public TimeAttendanceRosterDetailStatus Status { get; set; }

        public bool IsApproved { get; set; }
        public DateTime ApproveDateTime { get; set; }
        public SecurityUser ApprovingUser { get; set; }

        public void Approve(DateTime approveDateTime, SecurityUser approvingUser)
        {
            IsApproved = true;
            ApproveDateTime = approveDateTime;
            ApprovingUser = approvingUser;
        }

        public void UnApprove()
        {
            IsApproved = false;
            ApproveDateTime = DateTime.MinValue;
            ApprovingUser = null;
        }

        /// <summary>
        /// Records whether the time of the given clock type passed its checks.
        /// </summary>
        public void AddClockType(ClockType clockType, bool isValid)
        {
            clockTypes[clockType] = isValid;
        }

        /// <summary>
        /// Sets the start of the scheduled (Projected/Scheduled) or actual shift to the time of day of
        /// newStartTime on the roster date; a time before the area's start of day falls on the next
        /// day. DateTime.MinValue clears the start.
        /// </summary>
        public void SetClockStartTime(CostType costType, DateTime newStartTime)
        {
            RosterDateTime times = costType == CostType.Actual ? Actual : Scheduled;

            if (newStartTime == DateTime.MinValue)
            {
                times.Clock.Start = DateTime.MinValue;
                return;
            }

            DateTime start = RosterDetailDate.Date.Add(newStartTime.TimeOfDay);

            if (start < Area.StartOfDay(RosterDetailDate))
            {
                start = start.AddDays(1);
            }

            times.Clock.Start = start;
        }

        /// <summary>
        /// Minutes of actual breaks.
        /// </summary>
        public int ActualBreakTime()
        {
            return Actual.BreakMinutes();
        }

        /// <summary>
        /// Minutes of scheduled breaks.
        /// </summary>
        public int ScheduledBreakTime()
        {
            return Scheduled.BreakMinutes();
        }

        public object Clone()
        {
            RosterDetail detail = (RosterDetail)MemberwiseClone();
            detail.clockTypes = new Dictionary<ClockType, bool>(clockTypes);
            detail.Actual = Actual.Clone();
            detail.Scheduled = Scheduled.Clone();
            detail.Clock = Clock.Clone();
            detail.NotAvailable = (Leave)NotAvailable.Clone();
            detail.Area = (Area)Area.Clone();
            detail.ActualDutyCode = (ICode)ActualDutyCode.Clone();
            detail.ScheduledDutyCode = (ICode)ScheduledDutyCode.Clone();
            return detail;
        }
    }
}

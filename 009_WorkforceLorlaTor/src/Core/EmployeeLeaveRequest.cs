/*
 * A leave request made by an employee (at a kiosk or online): the day type and the dates and times
 * asked for, the reason, and its approval state. Approve and Deny record who decided and when; a
 * denial also keeps the reason given.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeLeaveRequest
    {
        public EmployeeLeaveRequest()
        {
            Id = Guid.Empty;
            GroupId = Guid.Empty;
            Employee = new Employee();
            DayType = new DayType();
            ApprovalStatus = EmployeeLeaveRequestApprovalStatus.Unapproved;
            RequestedDateTime = DateTime.MinValue;
            ApprovalDateTime = DateTime.MinValue;
            FromDateTime = DateTime.MinValue;
            ToDateTime = DateTime.MinValue;
        }

        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public Employee Employee { get; set; }
        public DayType DayType { get; set; }
        public EmployeeLeaveRequestApprovalStatus ApprovalStatus { get; set; }
        public DateTime RequestedDateTime { get; set; }
        public DateTime ApprovalDateTime { get; set; }
        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
        /// <summary>
        /// hhmm start and end times; both 0 for full days.
        /// </summary>
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public string RequestReason { get; set; }
        public string DenialReason { get; set; }
        public SecurityUser Approver { get; set; }
        /// <summary>
        /// The request cancels leave rather than asking for it.
        /// </summary>
        public bool IsCancellation { get; set; }

        public void Approve(SecurityUser approver)
        {
            ApprovalStatus = EmployeeLeaveRequestApprovalStatus.Approved;
            Approver = approver;
            ApprovalDateTime = DateTime.Now;
        }

        public void Deny(string denialReason, SecurityUser approver)
        {
            ApprovalStatus = EmployeeLeaveRequestApprovalStatus.Denied;
            DenialReason = denialReason;
            Approver = approver;
            ApprovalDateTime = DateTime.Now;
        }
    }
}

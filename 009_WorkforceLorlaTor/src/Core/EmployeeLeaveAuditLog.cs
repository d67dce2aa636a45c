/*
 * One entry in an employee's leave audit history: the day type, the period from and to, what
 * happened (RequestType; AuditRequestType is the same value under the name the change emails
 * use), when, by whom and with what comment.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeLeaveAuditLog
    {
        public EmployeeLeaveAuditLog()
        {
            Id = Guid.Empty;
            GroupId = Guid.Empty;
            DayType = new DayType();
            FromDateTime = DateTime.MinValue;
            ToDateTime = DateTime.MinValue;
            RequestedDateTime = DateTime.MinValue;
            Comment = string.Empty;
        }

        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public SimpleEmployee Employee { get; set; }
        public DayType DayType { get; set; }
        public LeaveRequestAuditType RequestType { get; set; }

        public LeaveRequestAuditType AuditRequestType
        {
            get { return RequestType; }
            set { RequestType = value; }
        }

        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
        public DateTime RequestedDateTime { get; set; }
        public string Comment { get; set; }
        public SecurityUser User { get; set; }
        public bool IsCertificateRequired { get; set; }
    }
}

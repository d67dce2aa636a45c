/*
 * One audited change to the actual times of a roster detail: who made it, from which screen, for
 * what reason and when, the times before (Initial) and after (Adjusted), and the kind of change.
 * CancelAdjustmentReason is the entry a user picks to cancel a change instead of giving a reason;
 * CancelAdjustment is the adjustment that stands for such a cancelled change.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class TimeAttendanceAdjustment
    {
        public static readonly BaseCode CancelAdjustmentReason = new BaseCode { Id = new Guid("8E3C1B7A-5D2F-4A61-9C0E-7B4D2A1F6E30"), Description = "Cancel Change", IsStatic = true };

        public static readonly TimeAttendanceAdjustment CancelAdjustment = new TimeAttendanceAdjustment { AdjustmentReason = CancelAdjustmentReason };

        public TimeAttendanceAdjustment()
        {
            Id = Guid.Empty;
            UserId = Guid.Empty;
            AdjustmentReason = new BaseCode();
            AuditDateTime = DateTime.MinValue;
            Initial = new RosterDateTime();
            Adjusted = new RosterDateTime();
            AreaId = Guid.Empty;
            EmployeeId = Guid.Empty;
            RosterDetailId = Guid.Empty;
        }

        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public TimeAttendanceAdjustmentSource Source { get; set; }
        public BaseCode AdjustmentReason { get; set; }
        public DateTime AuditDateTime { get; set; }
        public RosterDateTime Initial { get; set; }
        public RosterDateTime Adjusted { get; set; }
        public Guid AreaId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid RosterDetailId { get; set; }
        public TimeAttendanceAdjustmentType AdjustmentType { get; set; }
    }
}

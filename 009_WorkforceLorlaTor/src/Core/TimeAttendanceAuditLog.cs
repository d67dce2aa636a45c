/*
 * One time and attendance audit record, as ITimeAttendanceAuditManager stores it under its Id.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class TimeAttendanceAuditLog
    {
        public Guid Id { get; set; }
    }
}

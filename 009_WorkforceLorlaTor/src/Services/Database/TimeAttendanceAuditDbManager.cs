using System;
using System.Collections.ObjectModel;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Time and attendance audit records. Nothing in the program writes or reads them (the
    /// adjustments to timesheets are audited by TimeAttendanceAdjustmentDbManager), so every member
    /// throws NotSupportedException.
    /// </summary>
    public class TimeAttendanceAuditDbManager : BaseDBManager, ITimeAttendanceAuditManager
    {
        public TimeAttendanceAuditDbManager()
        {
        }

        public TimeAttendanceAuditDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public void Create(TimeAttendanceAuditLog log)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public TimeAttendanceAuditLog Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public Collection<TimeAttendanceAuditLog> RetrieveList(DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public Collection<TimeAttendanceAuditLog> RetrieveList(DateTime startDate, DateTime endDate, Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, TimeAttendanceAuditLog log)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Stores time-and-attendance audit logs with create, retrieve, update and delete by Guid. It lists
 * them for a start and end date, optionally narrowed to one employee id.
 */
using System;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ITimeAttendanceAuditManager
    {
        void Create(TimeAttendanceAuditLog log);
        void Delete(Guid id);
        TimeAttendanceAuditLog Retrieve(Guid id);
        Collection<TimeAttendanceAuditLog> RetrieveList(DateTime startDate, DateTime endDate);
        Collection<TimeAttendanceAuditLog> RetrieveList(DateTime startDate, DateTime endDate, Guid employeeId);
        void Update(Guid id, TimeAttendanceAuditLog log);
    }
}

/*
 * Leave audit entry read by CalendarRESTManager.RetrieveAuditLog. Its times are DateTime values,
 * and the employee, day type and acting user arrive as nested DTOs.
 */
using System;

namespace Workforce.REST.DTO
{
    public class EmployeeLeaveAuditLogDTO
    {  
        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public SimpleEmployeeDTO Employee { get; set; }
        public DayTypeDTO DayType { get; set; }
        public int RequestType { get; set; }
        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
        public DateTime RequestedDateTime { get; set; }
        public string Comment { get; set; }
        public SecurityUserDTO User { get; set; }        
    }
}

/*
 * Activity a kiosk reports for an employee: the time as text, its kind as the core
 * TimeAttendanceType enum, and ids for roster detail, authoriser, area and duty code.
 */
using System;
using Workforce.REST.DTO;
using Workforce.LorlaTor.Core;

namespace Workforce.REST.DTO
{
    public class KioskActivityRequestDTO
    {
        public Guid Id { get; set; }
        public Guid KioskId { get; set; }
        public string ActivityTime { get; set; }
        public TimeAttendanceType ActivityType { get; set; }
        public Guid RosterDetailId { get; set; }
        public Guid AuthorisingId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid AreaId { get; set; }
        public bool IsBreakPaid { get; set; }
        public Guid DutyCodeId { get; set; }
        public bool IsOffline { get; set; }        
    }
}

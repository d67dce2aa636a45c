/*
 * One employee calendar day from the service; the date is text, NotAvailable nests a LeaveDTO, and
 * Status is a plain integer.
 */
using System;

namespace Workforce.REST.DTO
{
    public class CalendarEmployeeDTO
    {
        public LeaveDTO NotAvailable { get; set; }
        public string CalendarDate { get; set; }
        public Guid EmployeeId { get; set; }
        public string UserComments { get; set; }
        public int Status { get; set; }
        public bool IsRequested { get; set; }
        public bool IsCancelled { get; set; }
        public Guid ApprovedBy { get; set; }
    }
}

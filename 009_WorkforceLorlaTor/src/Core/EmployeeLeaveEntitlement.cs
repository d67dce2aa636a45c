/*
 * A leave entitlement rule applied to one employee from a start date.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeLeaveEntitlement
    {
        public EmployeeLeaveEntitlement()
        {
            Id = Guid.Empty;
            EmployeeId = Guid.Empty;
            Entitlement = new LeaveEntitlement();
            StartDate = DateTime.MinValue;
        }

        public Guid Id { get; set; }
        public Guid EmployeeId { get; set; }
        public LeaveEntitlement Entitlement { get; set; }
        public DateTime StartDate { get; set; }
    }
}

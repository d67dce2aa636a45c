/*
 * An employee's leave balance for one day type.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeLeaveBalance
    {
        public EmployeeLeaveBalance()
        {
            EmployeeId = Guid.Empty;
            DayType = new DayType();
        }

        public Guid EmployeeId { get; set; }
        public DayType DayType { get; set; }
    }
}

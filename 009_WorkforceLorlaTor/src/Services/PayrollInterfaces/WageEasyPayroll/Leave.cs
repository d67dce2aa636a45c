/*
 * A leave entry on a WageEasy time card: the period taken, its hours and the WageEasy leave type
 * (item code). Not the roster's Workforce.LorlaTor.Core.Leave; this one is found first inside
 * this namespace.
 */
using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class Leave
    {
        public Leave()
        {
            LeaveType = string.Empty;
        }

        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public decimal Hours { get; set; }
        public string LeaveType { get; set; }
    }
}

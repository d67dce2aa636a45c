/*
 * A span of worked time on a WageEasy time card: start and end, the department worked in and, when
 * pay rates are exported, the WageEasy pay rate code.
 */
using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class ShiftHour
    {
        public ShiftHour()
        {
            Department = string.Empty;
            PayRateCode = string.Empty;
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Department { get; set; }
        public bool IsPayRateCodeExported { get; set; }
        public string PayRateCode { get; set; }
    }
}

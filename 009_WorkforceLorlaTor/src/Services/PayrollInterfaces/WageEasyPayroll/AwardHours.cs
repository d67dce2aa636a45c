/*
 * The award (standard) hours of a part day on a WageEasy time card.
 */
using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class AwardHours
    {
        public DateTime Date { get; set; }
        public decimal Hours { get; set; }
    }
}

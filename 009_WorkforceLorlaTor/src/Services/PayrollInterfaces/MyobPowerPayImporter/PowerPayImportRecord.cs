using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobPowerPayImporter
{
    /// <summary>
    /// One line of a MYOB PowerPay pay file: what an employee was paid for an item code in a location
    /// and department on a pay date. Unit tells what Quantity counts (HOURS, or another unit).
    /// </summary>
    public class PowerPayImportRecord
    {
        public PowerPayImportRecord()
        {
            EmployeeCode = string.Empty;
            LocationCode = string.Empty;
            DepartmentCode = string.Empty;
            JobNumber = string.Empty;
            ItemCode = string.Empty;
            Unit = string.Empty;
        }

        public string EmployeeCode { get; set; }
        public DateTime PayDate { get; set; }
        public string LocationCode { get; set; }
        public string DepartmentCode { get; set; }
        public string JobNumber { get; set; }
        public string ItemCode { get; set; }
        public string Unit { get; set; }
        public decimal Quantity { get; set; }
        public decimal Amount { get; set; }
    }
}

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// Hours of a Payline pay element (item code) for an employee in a cost account.
    /// </summary>
    public class PayElement
    {
        public PayElement()
        {
            EmployeeId = string.Empty;
            CostAccountCode = string.Empty;
            PayElementCode = string.Empty;
        }

        public string EmployeeId { get; set; }
        public string CostAccountCode { get; set; }
        public string PayElementCode { get; set; }
        public decimal Hours { get; set; }
    }
}

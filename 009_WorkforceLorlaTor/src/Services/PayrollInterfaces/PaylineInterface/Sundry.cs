namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// A Payline sundry: an amount added to or deducted from an employee's pay, in a cost account.
    /// </summary>
    public class Sundry
    {
        public Sundry()
        {
            EmployeeId = string.Empty;
            CostAccountCode = string.Empty;
            SundryCode = string.Empty;
        }

        public string EmployeeId { get; set; }
        public string CostAccountCode { get; set; }
        public string SundryCode { get; set; }
        public SundryType SundryType { get; set; }
        public decimal Amount { get; set; }
    }
}

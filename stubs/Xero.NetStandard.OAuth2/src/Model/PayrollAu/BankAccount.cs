/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): a bank account an
 * employee is paid into.
 */
namespace Xero.NetStandard.OAuth2.Model.PayrollAu
{
    public class BankAccount
    {
        public string StatementText { get; set; }
        public string AccountName { get; set; }
        public string BSB { get; set; }
        public string AccountNumber { get; set; }
        public bool? Remainder { get; set; }
    }
}

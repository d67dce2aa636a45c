/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): an employee's home
 * address in Payroll (AU).
 */
namespace Xero.NetStandard.OAuth2.Model.PayrollAu
{
    public class HomeAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public State? Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }
}

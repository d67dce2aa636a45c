/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): an employee's tax
 * declaration in Payroll (AU).
 */
namespace Xero.NetStandard.OAuth2.Model.PayrollAu
{
    public class TaxDeclaration
    {
        public string TaxFileNumber { get; set; }
        public EmploymentBasis? EmploymentBasis { get; set; }
    }
}

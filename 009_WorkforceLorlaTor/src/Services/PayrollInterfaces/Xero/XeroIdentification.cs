/*
 * Supplies the fixed identity and setup flags for the Xero payroll interface, with every property
 * returning a constant.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    public class XeroIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 11; }
        }

        public string ApplicationCode
        {
            get { return "Xero"; }
        }

        public string Name
        {
            get { return "Xero Payroll"; }
        }

        /// <summary>
        /// Both flags are always true, so this interface allows manual code setup and summary data
        /// creation.
        /// </summary>
        public bool AllowManualCodeSetup
        {
            get { return true; }
        }

        public bool CreateSummaryData
        {
            get { return true; }
        }
    }
}

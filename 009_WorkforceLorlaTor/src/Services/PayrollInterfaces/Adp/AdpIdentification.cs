/*
 * Supplies fixed identification values for the ADP payroll interface through
 * IPayrollIdentification: a numeric application id, a short code, a display name, and flags
 * enabling manual code setup and summary data creation.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Adp
{
    using PayrollInterfaces;

    public class AdpIdentification : IPayrollIdentification
    {
        #region IPayrollIdentification Members

        public int ApplicationId
        {
            get { return 8; }
        }

        public string ApplicationCode
        {
            get { return "ADP"; }
        }

        public string Name
        {
            get { return "ADP Payroll"; }
        }

        public bool AllowManualCodeSetup
        {
            get { return true; }
        }

        public bool CreateSummaryData
        {
            get { return true; }
        }

        #endregion IPayrollIdentification Members
    }
}

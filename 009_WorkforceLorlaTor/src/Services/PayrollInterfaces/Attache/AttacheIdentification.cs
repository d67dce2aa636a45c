/*
 * Supplies fixed identification values for the Attache payroll interface through
 * IPayrollIdentification: a numeric application id, identical code and display name, and flags
 * enabling manual code setup and summary data creation.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Attache
{
    using PayrollInterfaces;

    public class AttacheIdentification : IPayrollIdentification
    {
        #region IPayrollIdentification Members

        public int ApplicationId
        {
            get { return 12; }
        }

        public string ApplicationCode
        {
            get { return "Attache"; }
        }

        public string Name
        {
            get { return "Attache"; }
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

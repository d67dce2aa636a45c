/*
 * Identity of MYOB PowerPay (PayrollInterfaceType 1). Summary data creation is off: its pay import
 * data is read from PowerPay's own pay file (MyobPowerPayImportPresenter) and stays as imported.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class MyobPowerPayIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 1; }
        }

        public string ApplicationCode
        {
            get { return "MYOBPowerPay"; }
        }

        public string Name
        {
            get { return "MYOB PowerPay"; }
        }

        public bool AllowManualCodeSetup
        {
            get { return true; }
        }

        public bool CreateSummaryData
        {
            get { return false; }
        }
    }
}

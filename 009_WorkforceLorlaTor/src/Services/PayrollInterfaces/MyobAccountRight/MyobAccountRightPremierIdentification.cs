/*
 * Supplies fixed identification values for the MYOB AccountRight Premier payroll interface:
 * application id, code and display name. Manual code setup and summary data creation are both
 * enabled.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight
{
    public class MyobAccountRightPremierIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 4; }
        }

        public string ApplicationCode
        {
            get { return "MYOBPrem"; }
        }

        public string Name
        {
            get { return "MYOB AccountRight Premier"; }
        }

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

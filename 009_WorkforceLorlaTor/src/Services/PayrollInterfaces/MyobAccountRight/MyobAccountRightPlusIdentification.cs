/*
 * Supplies fixed identification values for the MYOB AccountRight Plus payroll interface:
 * application id, code and display name. Manual code setup and summary data creation are both
 * enabled.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight
{
    public class MyobAccountRightPlusIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 6; }
        }

        public string ApplicationCode
        {
            get { return "MYOBAccRightPlus"; }
        }
        
        public string Name
        {
            get { return "Myob AccountRight Plus"; }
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

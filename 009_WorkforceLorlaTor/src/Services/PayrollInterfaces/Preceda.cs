/*
 * Identifies the Preceda payroll system through IPayrollIdentification, with fixed values:
 * application id 2, code PRECEDA, manual code setup allowed and summary data created.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class Preceda : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 2; }
        }

        public string ApplicationCode
        {
            get { return "PRECEDA"; }
        }

        public string Name
        {
            get { return "Preceda Payroll"; }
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

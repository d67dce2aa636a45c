/*
 * Fixed identity of a payroll product: application id 9, with a code and name kept equal to the
 * database application option row. Manual code setup is allowed. CreatePayrollSummary regenerates
 * import data for this product because summary data is on.
 */
using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Greentree
{
    public class GreentreeIdentification : IPayrollIdentification
    {

        public int ApplicationId
        {
            get { return 9; } // Consistent with database ApplicationOption.Id
        }

        public string ApplicationCode
        {
            get { return "Greentree"; } // Consistent with database ApplicationOption.Code
        }

        public string Name
        {
            get { return "Greentree Payroll"; } // Consistent with database ApplicationOption.Name
        }

        public bool AllowManualCodeSetup
        {
            get { return true; } // Default to true for existing/new clients.
        }

        public bool CreateSummaryData
        {
            get { return true; }
        }
    }
}

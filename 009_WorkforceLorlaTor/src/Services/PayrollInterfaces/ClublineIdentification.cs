/*
 * Fixed identity of a payroll product: application id 15, with a code and name kept equal to the
 * database application option row. Manual code setup is allowed. Summary data creation is on,
 * which makes CreatePayrollSummary regenerate import data.
 */
using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class ClublineIdentification : IPayrollIdentification
    {

        public int ApplicationId
        {
            get { return 15; } // Consistent with database ApplicationOption.Id
        }

        public string ApplicationCode
        {
            get { return "Clubline"; } // Consistent with database ApplicationOption.Code
        }

        public string Name
        {
            get { return "Clubline"; } // Consistent with database ApplicationOption.Name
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

/*
 * Fixed identity of a payroll product: application id 13, with a code and name kept equal to the
 * database application option row. Manual code setup is allowed. Summary data creation is on, so
 * CreatePayrollSummary regenerates import data for each pay period.
 */
using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Meridian
{
    public class MeridianIdentification : IPayrollIdentification
    {

        public int ApplicationId
        {
            get { return 13; } // Consistent with database ApplicationOption.Id
        }

        public string ApplicationCode
        {
            get { return "Meridian"; } // Consistent with database ApplicationOption.Code
        }

        public string Name
        {
            get { return "MicrOpay Meridian"; } // Consistent with database ApplicationOption.Name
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

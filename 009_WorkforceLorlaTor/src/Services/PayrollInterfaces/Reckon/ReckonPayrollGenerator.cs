using RENDALOR.Configuration;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Reckon
{
    /// <summary>
    /// Reads the payroll activity for the Reckon export.
    /// </summary>
    public class ReckonPayrollGenerator : GenericPayrollImporter
    {
        public ReckonPayrollGenerator(IPayrollInterface payrollInterface, IConfiguration configuration)
            : base(payrollInterface, configuration)
        {
        }
    }
}

using RENDALOR.Configuration;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Chris21
{
    /// <summary>
    /// Reads the payroll activity for the Chris21 export; the presenter asks for leave to keep its
    /// dates (one record per leave taken).
    /// </summary>
    public class Chris21PayrollGenerator : GenericPayrollImporter
    {
        public Chris21PayrollGenerator(IPayrollInterface payrollInterface, IConfiguration configuration)
            : base(payrollInterface, configuration)
        {
        }
    }
}

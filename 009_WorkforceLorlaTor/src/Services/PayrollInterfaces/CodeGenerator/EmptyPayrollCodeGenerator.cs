/*
 * Generator whose employee code is always empty, so GenerateEmployeeCodes stores an empty code.
 * This override leaves Seed unchanged.
 */
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator
{
    public class EmptyPayrollCodeGenerator : BaseCodeGenerator
    {
        public override string GenerateEmployeeCode(string locationCode, Employee employee, int level)
        {
            return string.Empty;
        }
    }
}

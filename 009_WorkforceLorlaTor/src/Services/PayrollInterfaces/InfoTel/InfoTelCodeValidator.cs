/*
 * Fixes the InfoTel code length limits at 5 for department, 30 for pay item, 6 for wage rate and
 * 10 for employee codes. InfoTelCodeGenerator reads the employee limit to size the codes it
 * generates.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel
{
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;

    /// <summary>
    /// Code validator for InfoTel
    /// </summary>
    public class InfoTelCodeValidator : BaseCodeValidator
    {
        /// <summary>
        /// The InfoTel Department Code length.
        /// </summary>
        private const int InfoTelDepartmentCodeLength = 5;
        private const int InfoTelPayItemCodeLength = 30;
        private const int InfoTelWageRateCodeLength = 6;
        private const int InfoTelEmployeeCodeLength = 10;

        /// <summary>
        /// The argument order must match the base constructor: department, pay item, wage rate,
        /// then employee.
        /// </summary>
        public InfoTelCodeValidator()
            : base(InfoTelDepartmentCodeLength, InfoTelPayItemCodeLength, InfoTelWageRateCodeLength, InfoTelEmployeeCodeLength)
        {
        }
    }
}

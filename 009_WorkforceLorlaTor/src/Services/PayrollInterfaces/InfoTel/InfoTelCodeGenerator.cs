namespace Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel
{
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;

    /// <summary>
    /// Payroll code generator for InfoTel
    /// </summary>
    public class InfoTelCodeGenerator : BaseCodeGenerator
    {
        /// <summary>
        /// Generates the employee code for the InfoTel integration.
        /// </summary>
        /// <param name="locationCode">The InfoTel location code.</param>
        /// <param name="employee">The employee record.</param>
        /// <param name="level">The rule level.</param>
        /// <returns>The InfoTel employee code.</returns>
        public override string GenerateEmployeeCode(string locationCode, Employee employee, int level)
        {
            InfoTelCodeValidator validator = new InfoTelCodeValidator();

            int maximumCodeLength = validator.MaximumEmployeeCodeLength;

            return GenerateCode(
                string.Concat(StringUtilities.Left(employee.LastName, maximumCodeLength - 2), employee.FirstName),
                maximumCodeLength,
                level);
        }
    }
}

/*
 * Configures the base code validator with Attache's length limits: 20 characters for department
 * and wage rate codes, and 8 for pay item and employee codes, matching the generator's limit.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Attache
{
    using Validator;

    public class AttacheCodeValidator : BaseCodeValidator
    {
        #region Fields

        private const int MaximumDepartmentLength = 20;
        private const int MaximumPayItemLength = 8;
        private const int MaximumWageRateLength = 20;
        private const int MaximumEmployeeLength = 8;

        #endregion Fields

        #region Constructors

        public AttacheCodeValidator()
            : base(MaximumDepartmentLength, MaximumPayItemLength, MaximumWageRateLength, MaximumEmployeeLength)
        {
        }

        #endregion Constructors
    }
}

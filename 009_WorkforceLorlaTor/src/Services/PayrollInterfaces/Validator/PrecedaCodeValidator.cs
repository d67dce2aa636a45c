/*
 * Sets up the shared base validator with fixed arguments 8, 2, 2 and 12.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    public class PrecedaCodeValidator : BaseCodeValidator
    {
        public PrecedaCodeValidator() : base(8, 2, 2, 12)
        {
        }
    }
}

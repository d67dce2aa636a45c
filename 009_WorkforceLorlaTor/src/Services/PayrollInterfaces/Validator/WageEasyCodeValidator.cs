/*
 * Gives the base validator three arguments of 20 and a fourth of 19.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    public class WageEasyCodeValidator : BaseCodeValidator
    {
        public WageEasyCodeValidator()
            : base(20, 20, 20, 19)
        {
        }
    }
}

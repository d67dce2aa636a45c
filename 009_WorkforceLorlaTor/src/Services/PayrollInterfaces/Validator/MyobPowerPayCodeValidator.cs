/*
 * Gives the base validator four fixed arguments, all of them 6.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    public class MyobPowerPayCodeValidator : BaseCodeValidator
    {
        public MyobPowerPayCodeValidator()
            : base(6, 6, 6, 6)
        {
        }
    }
}

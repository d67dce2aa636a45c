/*
 * Sets up the shared base validator with fixed arguments 15, 2, 2 and 10.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    public class PaylineCodeValidator : BaseCodeValidator
    {
        public PaylineCodeValidator(): base(15, 2, 2, 10)
        {
        }
    }
}

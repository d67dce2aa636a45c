/*
 * Passes four fixed values to the base code validator for this payroll product.
 */
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Meridian
{
    public class MeridianCodeValidator : BaseCodeValidator
    {
        public MeridianCodeValidator()
            : base(20, 20, 20, 8)
        {
        }
    }
}

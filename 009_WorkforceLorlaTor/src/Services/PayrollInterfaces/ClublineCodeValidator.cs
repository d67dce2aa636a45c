/*
 * Passes four fixed values to the base code validator for this payroll product.
 */
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class ClublineCodeValidator : BaseCodeValidator
    {
        public ClublineCodeValidator()
            : base(6, 100, 6, 40)
        {
        }
    }
}

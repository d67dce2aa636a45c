/*
 * Sets up the shared base validator with this payroll system's own four constructor arguments.
 */
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class Talent2CodeValidator : BaseCodeValidator
    {
        public Talent2CodeValidator()
            : base(18, 3, 3, 10)
        {
        }
    }
}

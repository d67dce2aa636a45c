/*
 * Gives the base validator three arguments of 31 and a fourth of 15.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    public class MyobPremiereCodeValidator : BaseCodeValidator
    {
        public MyobPremiereCodeValidator()
            : base(31, 31, 31, 15)
        {
        }
    }
}

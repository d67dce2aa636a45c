/*
 * The validator of the payroll products that have none of their own: the base checks, with the
 * widths of the columns that keep the codes (ifDepartment.Code, ItemCode.ItemCode, ifEmployee.Code).
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    public class DefaultCodeValidator : BaseCodeValidator
    {
        public DefaultCodeValidator()
            : base(20, 31, 31, 50)
        {
        }
    }
}

/*
 * The classification an employee is rostered as by default for one reference (for example a duty
 * code). A new record starts with an empty classification and reference whose Ids callers set.
 */
namespace Workforce.LorlaTor.Core
{
    public class EmployeeClassificationDefault
    {
        public EmployeeClassificationDefault()
        {
            Classification = new EmployeeTypeClassification();
            Reference = new BaseCode();
        }

        public EmployeeTypeClassification Classification { get; set; }
        public ICode Reference { get; set; }
        public EmployeeClassificationDefaultReferenceType ReferenceType { get; set; }
    }
}

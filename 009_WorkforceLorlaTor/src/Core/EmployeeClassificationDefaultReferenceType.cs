/*
 * Classification default references: Duty is 0 and Area is 1.
 */
namespace Workforce.LorlaTor.Core
{
    public enum EmployeeClassificationDefaultReferenceType
    {
        Duty = 0,
        Area = 1,
    }
}

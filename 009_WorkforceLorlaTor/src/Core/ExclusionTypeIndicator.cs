/*
 * Exclusion targets: area, employee type, wage award or work type, with None at 0.
 */
namespace Workforce.LorlaTor.Core
{
    public enum ExclusionTypeIndicator
    {
        None = 0,
        Area = 1,
        EmployeeType = 2,
        WageAward = 3,
        WorkType = 4,
    }
}

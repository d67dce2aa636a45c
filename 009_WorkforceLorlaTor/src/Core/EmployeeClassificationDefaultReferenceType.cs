/*
 * Classification default references: Duty is 0 and Area is 1.
 */
namespace Workforce.LorlaTor.Core
{
    public enum EmployeeClassificationDefaultReferenceType
    {
        Duty = 0,
        Area = 1,

        /// <summary>
        /// The duty defaults: the roster editor reads the employee's roster duty defaults under
        /// EmployeeDutyGroup, so both names share the Duty value.
        /// </summary>
        EmployeeDutyGroup = Duty,
        Roster = Duty,
        Schedule = 2,
    }
}

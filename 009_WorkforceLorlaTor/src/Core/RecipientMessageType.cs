/*
 * Message recipient kinds: an employee, an employee type or an area.
 */
namespace Workforce.LorlaTor.Core
{
    public enum RecipientMessageType
    {
        Employee = 0,
        EmployeeType = 1,
        Area = 2,

        /// <summary>
        /// A single employee (recipient type 0 in the recipient list).
        /// </summary>
        IndividualEmployee = Employee,
    }
}

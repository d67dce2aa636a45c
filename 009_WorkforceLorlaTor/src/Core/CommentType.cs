/*
 * Lists the comment categories as explicit integer codes; None is zero and the other values are
 * not contiguous.
 */
namespace Workforce.LorlaTor.Core
{
    public enum CommentType
    {
        None = 0,
        Site = 23,
        Department = 24,
        Area = 25,
        Shift = 26,
        Employee = 27,
        WageRate = 28,
        EmployeeType = 29,
        Roster = 130,
        Revenue = 137,
    }
}

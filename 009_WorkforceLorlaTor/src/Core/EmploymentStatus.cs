/*
 * Employment states with explicit numbers, where no member has the value 1.
 */
namespace Workforce.LorlaTor.Core
{
    public enum EmploymentStatus
    {
        None = 0,
        Current = 2,
        Terminated = 3,
        Pending = 4,

        /// <summary>
        /// An active employee is a current one; an inactive one has not started yet.
        /// </summary>
        Active = Current,
        InActive = Pending,
    }
}

/*
 * Availability entry kinds, including leave and leave-cancellation requests, with None at 0.
 */
namespace Workforce.LorlaTor.Core
{
    public enum EmployeeAvailabilityType
    {
        None = 0,
        Full = 1,
        Partial = 2,
        LeaveRequest = 3,
        LeaveCancellationRequest = 4,
    }
}

/*
 * Leave request audit actions, from approval and rejection through to cancellation requests.
 */
namespace Workforce.LorlaTor.Core
{
    public enum LeaveRequestAuditType
    {
        None = 0,
        Approved = 1,
        Rejected = 2,
        Add = 3,
        Remove = 4,
        LeaveRequest = 5,
        LeaveRequestCancellation = 6,
        LeaveChangeRecorded = Add,
        LeaveChangeRemoved = Remove,
        LeaveRequestApproved = LeaveRequest,
        LeaveRequestCancelled = LeaveRequestCancellation,
    }
}

/*
 * Leave request approval states, starting with Unapproved at 0, converted by
 * EmployeeLeaveRequestApprovalStatusTypeConverter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(EmployeeLeaveRequestApprovalStatusTypeConverter))]
    public enum EmployeeLeaveRequestApprovalStatus
    {
        Unapproved = 0,
        Cancelled = 1,
        Approved = 2,
        Denied = 3,
    }
}

/*
 * Names the security flag that the leave request list checks, as the SecurityFlag numbers that
 * SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SecurityPermissions
    {
        public const int EditEmployeeLeaveRequest = SecurityFlag.LeaveApprovalsEdit;
    }
}

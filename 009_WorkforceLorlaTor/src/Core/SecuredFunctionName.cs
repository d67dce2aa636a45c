/*
 * Names the security flags that the leave settings (day types) and the leave planner check, as the
 * SecurityFlag numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SecuredFunctionName
    {
        public const int AddDayType = SecurityFlag.LeaveSettingsAdd;
        public const int EditDayType = SecurityFlag.LeaveSettingsEdit;

        public const int LeavePlanner_Edit = SecurityFlag.LeaveApprovalsEdit;
    }
}

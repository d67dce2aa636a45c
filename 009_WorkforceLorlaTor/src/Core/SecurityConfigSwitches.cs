/*
 * Names the security flags that the roster editor checks, as the SecurityFlag numbers that
 * SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SecurityConfigSwitches
    {
        /// <summary>
        /// Editing the schedule, and editing actuals when the actuals overlay is shown.
        /// </summary>
        public const int Edit = SecurityFlag.RosterEditorSchedulesEdit;
        public const int EditActuals = SecurityFlag.RosterEditorActualsEdit;

        public const int CreateShifts = SecurityFlag.CreateNewShifts;
        public const int ViewFinancialData = SecurityFlag.ViewRosterFinancials;
        public const int EmployeeCalendar = SecurityFlag.EmployeeCalendarsView;
        public const int EditPublicCalendar = SecurityFlag.PublicCalendarEdit;

        /// <summary>
        /// Seeing the pending leave requests.
        /// </summary>
        public const int LeavePlanner = SecurityFlag.LeaveApprovalsView;
    }
}

/*
 * Names the security flags that the calendar editor (working hours calendars) and the settings
 * screen check, as the SecurityFlag numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class Permissions
    {
        public const int ConfigureWorkingHours = SecurityFlag.WorkingHoursAdd;
        public const int ModifyWorkingHours = SecurityFlag.WorkingHoursEdit;
        public const int DeleteWorkingHours = SecurityFlag.WorkingHoursDelete;

        public const int SettingsConfiguration = SecurityFlag.SiteSettingsEdit;
    }
}

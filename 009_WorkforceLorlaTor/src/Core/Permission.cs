/*
 * Names the security flags that the working hours and working hours category screens check, as the
 * SecurityFlag numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class Permission
    {
        public const int CreateNewWorkingHoursRecord = SecurityFlag.WorkingHoursAdd;
        public const int UpdateAnyWorkingHour = SecurityFlag.WorkingHoursEdit;
        public const int DeleteAnyWorkingHours = SecurityFlag.WorkingHoursDelete;

        public const int CreateNewWorkingHoursCategory = SecurityFlag.WorkingHoursCategoriesAdd;
        public const int UpdateAnyWorkingHoursCategory = SecurityFlag.WorkingHoursCategoriesEdit;
        public const int DeleteAnyWorkingHoursCategory = SecurityFlag.WorkingHoursCategoriesDelete;
    }
}

/*
 * Names the security flag that the employee standard week screen checks, as the SecurityFlag
 * numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SecureResource
    {
        public const int AddStandardWorkingWeek = SecurityFlag.EmployeeStandardWorkingWeekEdit;
    }
}

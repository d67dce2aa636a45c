/*
 * Names the security flags that the break time setup list checks, as the SecurityFlag numbers that
 * SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class WorkforcePermission
    {
        public const int BreakTimeSetupAdd = SecurityFlag.BreakTimesAdd;
        public const int BreakTimeSetupEdit = SecurityFlag.BreakTimesEdit;
        public const int BreakTimeSetupDelete = SecurityFlag.BreakTimesDelete;
    }
}

/*
 * Names the security flag that the weekly financials screen checks, as the SecurityFlag numbers
 * that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SecurityFunction
    {
        public const int WeeklyFinancialsProcess = SecurityFlag.PayrollWeeklyFinancialsExecute;
    }
}

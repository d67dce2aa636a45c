/*
 * Names the security flag that the WageEasy pay rate import checks, as the SecurityFlag numbers
 * that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class ActionID
    {
        public const int indEditWageEasyPayRatesImport = SecurityFlag.WageCategoriesEdit;
    }
}

/*
 * Names the security flags behind the buttons of the system (non-static) codes screen, as the
 * SecurityFlag numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core.Security
{
    public static class Button
    {
        public const int NonStaticCodeAdd = SecurityFlag.SystemCodesAdd;
        public const int NonStaticCodeEdit = SecurityFlag.SystemCodesEdit;
        public const int NonStaticCodeDelete = SecurityFlag.SystemCodesDelete;
    }
}

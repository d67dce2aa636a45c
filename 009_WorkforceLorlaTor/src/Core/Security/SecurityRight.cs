/*
 * Names the security flags that the item code screens check, as the SecurityFlag numbers that
 * SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core.Security
{
    public static class SecurityRight
    {
        public const int AddItemCodes = SecurityFlag.ItemCodesAdd;
        public const int UpdateItemCodeLinks = SecurityFlag.ItemCodesEdit;
        public const int DeleteItemCodes = SecurityFlag.ItemCodesDelete;
    }
}

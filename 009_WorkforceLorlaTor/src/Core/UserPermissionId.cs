/*
 * Names the security flags that the override pay entitlement screen checks, as the SecurityFlag
 * numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class UserPermissionId
    {
        public const int WorkforceAddEntitlements = SecurityFlag.OverrideEntitlementsCodesAdd;
        public const int WorkforceEditEntitlements = SecurityFlag.OverrideEntitlementsCodesEdit;
        public const int WorkforceRemoveEntitlements = SecurityFlag.OverrideEntitlementsCodesDelete;
    }
}

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A pay entitlement added by hand, overriding those of the award.
    /// </summary>
    public class OverridePayEntitlement : PayEntitlement
    {
    }
}

/*
 * Provision kinds: server, group or non-synced multi-group site, with None at 0.
 */
namespace Workforce.LorlaTor.Core
{
    public enum ProvisionType
    {
        None = 0,
        Server = 1,
        Group = 2,
        NonSyncedMultiGroupSite = 3,

        // A group that synchronises with a server.
        Client = Group,
    }
}

/*
 * Stand-in (see SyncStandIn): a sync scope template, the tables of one schema version that are
 * synchronised.
 */
namespace Sync.Library
{
    public class ScopeTemplate
    {
        public string Name { get; set; }
        public int Version { get; set; }
    }
}

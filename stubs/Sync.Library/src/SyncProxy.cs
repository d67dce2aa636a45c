/*
 * Stand-in (see SyncStandIn): the HTTP client of the sync server.
 */
using System;

namespace Sync.Library
{
    public class SyncProxy
    {
        public SyncProxy(string apiKey, string baseAddress)
        {
        }

        /// <summary>
        /// Creates a group on the sync server and returns its id.
        /// </summary>
        public Guid CreateGroup(string groupName)
        {
            throw SyncStandIn.NotAvailable();
        }

        /// <summary>
        /// Whether the sync server lets a client move to this schema version.
        /// </summary>
        public bool CanUpgradeClient(Version version)
        {
            throw SyncStandIn.NotAvailable();
        }
    }
}

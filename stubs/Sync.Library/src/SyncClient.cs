/*
 * Stand-in (see SyncStandIn): synchronisation of a client database with the sync server over TCP.
 */
using System;

namespace Sync.Library
{
    public class SyncClient
    {
        public SyncClient(string host, int port)
        {
        }

        public bool IsClientProvisioned(Guid groupId, int templateVersion, string connectionString)
        {
            throw SyncStandIn.NotAvailable();
        }

        public void ProvisionServer(Guid groupId)
        {
            throw SyncStandIn.NotAvailable();
        }

        public void ProvisionClient(Guid groupId, int templateVersion, string connectionString)
        {
            throw SyncStandIn.NotAvailable();
        }

        public void Synchronise(Guid groupId, int templateVersion, string connectionString)
        {
            throw SyncStandIn.NotAvailable();
        }
    }
}

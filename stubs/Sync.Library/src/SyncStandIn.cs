/*
 * Stand-in for Sync.Library: there is no sync server here, and the SQL Server sync provisioning
 * that the library does cannot run on this machine. Every call fails with NotSupportedException,
 * so only databases without synchronisation can be installed or upgraded.
 */
using System;

namespace Sync.Library
{
    internal static class SyncStandIn
    {
        public static NotSupportedException NotAvailable()
        {
            return new NotSupportedException("Database synchronisation (Sync.Library) is not available.");
        }
    }
}

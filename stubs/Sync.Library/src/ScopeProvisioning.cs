/*
 * Stand-in (see SyncStandIn): the sync scopes and scope templates of a database.
 */
using System.Collections.Generic;

namespace Sync.Library
{
    public class ScopeProvisioning
    {
        public ScopeProvisioning(string connectionString)
        {
        }

        public IEnumerable<ScopeTemplate> RetrieveScopeTemplates()
        {
            throw SyncStandIn.NotAvailable();
        }

        public void RemoveScope(string name)
        {
            throw SyncStandIn.NotAvailable();
        }

        public void CreateScopeTemplate(ScopeTemplate template, IEnumerable<string> tableNames)
        {
            throw SyncStandIn.NotAvailable();
        }

        public void Deprovision()
        {
            throw SyncStandIn.NotAvailable();
        }
    }
}

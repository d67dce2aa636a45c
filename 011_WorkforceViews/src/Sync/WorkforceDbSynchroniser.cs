using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Core;
using Sync.Library;

namespace Workforce.Views
{
    /// <summary>
    /// The synchronisation of Workforce databases through Sync.Library: a client database with the
    /// sync server (at serverIp:serverPort, TCP for provisioning and syncing, HTTP for the server's
    /// questions), and the scope templates of the server database (the database of
    /// BaseDBManager.GlobalConnectionString), one per schema version, named Workforce_{version}
    /// and covering every table of the schema.
    /// </summary>
    public class WorkforceDbSynchroniser
    {
        public bool CanUpgradeClient(Version toVersion, string serverIp, int serverPort)
        {
            return new SyncProxy(string.Empty, string.Format("http://{0}:{1}", serverIp, serverPort)).CanUpgradeClient(toVersion);
        }

        public bool IsClientProvisionedTCP(Guid groupId, int templateVersion, string serverIp, int serverPort, string connectionString)
        {
            return new SyncClient(serverIp, serverPort).IsClientProvisioned(groupId, templateVersion, connectionString);
        }

        public void ProvisionServerTCP(Guid groupId, string serverIp, int serverPort)
        {
            new SyncClient(serverIp, serverPort).ProvisionServer(groupId);
        }

        public void ProvisionClientTCP(Guid groupId, int templateVersion, string connectionString, string serverIp, int serverPort)
        {
            new SyncClient(serverIp, serverPort).ProvisionClient(groupId, templateVersion, connectionString);
        }

        public void SynchroniseTcp(Guid groupId, int templateVersion, string connectionString, string serverIp, int serverPort)
        {
            new SyncClient(serverIp, serverPort).Synchronise(groupId, templateVersion, connectionString);
        }

        public void Deprovision(string connectionString)
        {
            new ScopeProvisioning(connectionString).Deprovision();
        }

        public IEnumerable<ScopeTemplate> ScopeTemplates()
        {
            return new ScopeProvisioning(BaseDBManager.GlobalConnectionString).RetrieveScopeTemplates();
        }

        public void RemoveScope(string name)
        {
            new ScopeProvisioning(BaseDBManager.GlobalConnectionString).RemoveScope(name);
        }

        public bool HasScopeVersion(int templateVersion)
        {
            return ScopeTemplates().Any(o => o.Version == templateVersion);
        }

        public void CreateScopeTemplate(int templateVersion, Database schema)
        {
            var template = new ScopeTemplate { Name = "Workforce_" + templateVersion, Version = templateVersion };
            new ScopeProvisioning(BaseDBManager.GlobalConnectionString).CreateScopeTemplate(template, schema.Tables.Select(o => o.TableName).ToList());
        }
    }
}

/*
 * The Kibana sync settings (KibanaSyncConfigSwitches), kept in the database like the site
 * settings, for no group and under the configuration name KIBANA.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WorkforceKibanaConfiguration : WorkforceDatabaseConfiguration
    {
        public WorkforceKibanaConfiguration(string connectionString)
            : base(connectionString, Guid.Empty, "KIBANA")
        {
        }
    }
}

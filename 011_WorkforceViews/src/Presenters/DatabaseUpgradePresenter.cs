/*
 * Drives a database install or upgrade behind an upgrade view and records sync settings for the
 * site group. A public entry method (CreateNewDatabase, CreateNewSyncClient, UpdateSyncClient or
 * UpdateExistingDatabase) fills the shared installProperties, attaches itself to the view and
 * shows it. Start then publishes global install properties and hands installProperties to the
 * BackgroundWorker. worker_DoWork creates the database if needed, settles the group id, installs
 * the schema package, then does the sync provisioning, configuration and server scope work.
 * Progress and completion come back through the worker's events to the view.
 */
namespace Workforce.Views.Presenters {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using LorlaTor.Core;
    using LorlaTor.Core.Extensions;
    using RENDALOR.Database.Comparator.Core;
    using RENDALOR.Database.Comparator.Plugins;
    using Interfaces;
    using LorlaTor.Services;
    using LorlaTor.Services.Interfaces;
    using Sync.Library;

    /// <summary>
    /// One instance serves one upgrade run at a time: installProperties is replaced by each entry
    /// method and read by the worker thread, so Start must follow an entry method and not overlap a
    /// running job.
    /// </summary>
    public class DatabaseUpgradePresenter : IDisposable {
        /// <summary> Log4Net. </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DatabaseUpgradePresenter));
        private IUpgradeView m_view;
        private IApplicationVersionManager m_versionManager;
        private bool m_testMode;
        private bool m_ignorePlugins;
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Set by the entry methods and read by Start, worker_DoWork and the plugin handler; null
        /// until an entry method runs and again after Dispose.
        /// </summary>
        private InstallArgs installProperties = null;

        /// <summary>
        /// The worker's handlers are wired once here, so the same worker is reused for every Start;
        /// cancellation support lets the installer stop a run through the worker.
        /// </summary>
        public DatabaseUpgradePresenter(IUpgradeView view, IApplicationVersionManager versionManager) {
            this.m_view = view;
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            this.m_versionManager = versionManager;
        }

        public bool PromptForBackup() {
            return true;
        }

        /// <summary>
        /// Stores the group locally under the caller's id rather than a new one, so the local row
        /// matches any id already chosen for the run.
        /// </summary>
        static Guid CreateGroup(string groupName, Guid groupId) {
            Area group = new Area();
            group.Id = groupId;
            group.Description = groupName;
            group.IsActive = true;
            IAreaManager areaMgr = IoC.Resolve<IAreaManager>();
            areaMgr.CreateGroup(group);
            return group.Id;
        }

        /// <summary>
        /// With a server address, the sync server creates the group and its returned id replaces
        /// args.Group.Id. Without one, the existing id is returned unchanged.
        /// </summary>
        static Guid CreateGroup(InstallArgs args) {
            if (string.IsNullOrEmpty(args.ServerIP) == false) {
                string BaseAddress = string.Format("http://{0}:{1}", args.ServerIP, args.ServerPort);
                SyncProxy syncProxy = new SyncProxy(string.Empty, BaseAddress);
                args.Group.Id = syncProxy.CreateGroup(args.Group.Description);
            }

            return args.Group.Id;
        }

        /// <summary>
        /// Connects to master, because the target database does not exist yet and cannot be the
        /// initial catalog.
        /// </summary>
        static void CreateDatabase(string connectionString, string databaseName) {
            log.InfoFormat("Creating Database {0}", databaseName);
            using (RENDALOR.Database.Core.ConnectionInfo connectionInfo = new RENDALOR.Database.Core.ConnectionInfo()) {
                connectionInfo.Parse(connectionString);
                connectionInfo.InitialCatalog = "master";
                using (SqlConnection dbCn = new SqlConnection(connectionInfo.ToString())) {

                    dbCn.Open();
                    try {
                        using (SqlCommand cmd = dbCn.CreateCommand()) {
                            // A closing bracket in the name is doubled so it stays inside the
                            // bracketed identifier, e.g. a]b becomes [a]]b]; a null name becomes
                            // an empty identifier.
                            cmd.CommandText = "CREATE DATABASE [" + (databaseName ?? string.Empty).Replace("]", "]]") + "]";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    finally { dbCn.Close(); }
                }
            }
        }

        /// <summary>
        /// Queries master's sys.databases so the check works whether or not the target database
        /// exists; the name goes in as a parameter.
        /// </summary>
        static bool DatabaseExists(string connectionString, string databaseName) {
            using (RENDALOR.Database.Core.ConnectionInfo connectionInfo = new RENDALOR.Database.Core.ConnectionInfo()) {
                connectionInfo.Parse(connectionString);
                connectionInfo.InitialCatalog = "master";
                using (SqlConnection dbCn = new SqlConnection(connectionInfo.ToString())) {
                    dbCn.Open();
                    try {
                        using (SqlCommand cmd = dbCn.CreateCommand()) {
                            cmd.CommandText = "SELECT COUNT(*) FROM sys.databases WHERE name=@name";
                            cmd.Parameters.Add(new SqlParameter("@Name", databaseName));
                            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                        }
                    }
                    finally {
                        dbCn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after worker_DoWork ends on any path. Controls are re-enabled first so the screen
        /// is usable even after a failure; an exception thrown in worker_DoWork arrives here as
        /// e.Error and is only logged and shown, not rethrown.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            m_view.EnableControls();
            if (e.Error != null) {
                log.Warn(e.Error.Message);
                m_view.DisplayError("Error occurred during upgrade. Check log file for more information.", "Error");
            } else if (e.Cancelled) {
                log.Info("Cancelled by user");
            }
        }

        /// <summary>
        /// Forwards percentages that the installer reports through the worker.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            m_view.SetProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Takes the database name from the connection string's initial catalog and creates it when
        /// missing; returns true only when it created one.
        /// </summary>
        static bool CheckForCreate(string connectionString) {
            using (RENDALOR.Database.Core.ConnectionInfo csb = new RENDALOR.Database.Core.ConnectionInfo()) {
                csb.Parse(connectionString);
                if (!DatabaseExists(connectionString, csb.InitialCatalog)) {
                    CreateDatabase(connectionString, csb.InitialCatalog);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the sync server whether this client may move to toVersion; a false answer stops the
        /// upgrade in worker_DoWork before any schema change.
        /// </summary>
        static bool CheckClientUpdate(Version toVersion, InstallArgs args) {
            WorkforceDbSynchroniser synchroniser = new WorkforceDbSynchroniser();
            return synchroniser.CanUpgradeClient(toVersion, args.ServerIP, args.ServerPort);
        }

        /// <summary>
        /// Runs only for client groups. The sync version and last sync time are recorded before
        /// provisioning is checked, so they are written even if provisioning or sync fails later.
        /// </summary>
        static void PerformSync(Guid groupId, InstallArgs args) {
            log.InfoFormat("Performing Sync with template version: {0}, host: {1}:{2}", args.TemplateVersion, args.ServerIP, args.ServerPort);
            WorkforceDbSynchroniser synchroniser = new WorkforceDbSynchroniser();
            IoC.Resolve<ISyncInfoManager>().SetSyncVersion(groupId, args.TemplateVersion);
            IoC.Resolve<ISyncInfoManager>().SetLastSyncTime(groupId, DateTime.Now);
            // If this client is not provisioned for the template version, its existing
            // provisioning is removed first, then the server and the client are provisioned again
            // in that order before syncing.
            if (!synchroniser.IsClientProvisionedTCP(groupId, args.TemplateVersion, args.ServerIP, args.ServerPort, RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString)) {
                synchroniser.Deprovision(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString);
                log.Info("Provision Server");
                synchroniser.ProvisionServerTCP(groupId, args.ServerIP, args.ServerPort);
                log.Info("Provision Client");
                synchroniser.ProvisionClientTCP(groupId, args.TemplateVersion, RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString, args.ServerIP, args.ServerPort);
            }
            log.Info("Synchronise");
            // Sync failures are logged with their inner exception and swallowed, so the install
            // still completes and reports success.
            try {
                synchroniser.SynchroniseTcp(groupId, args.TemplateVersion, RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString, args.ServerIP, args.ServerPort);
            } catch (Exception ex) {
                log.Warn(ex.Message, ex);
                if (ex.InnerException != null) {
                    log.Warn(ex.InnerException.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Every existing scope template is removed before the template for templateVersion is
        /// created, so only the new version remains afterwards.
        /// </summary>
        static void CreateServerScope(int templateVersion, Database schema) {
            log.Info("Installing latest server scope template.");
            WorkforceDbSynchroniser synchroniser = new WorkforceDbSynchroniser();

            IEnumerable<ScopeTemplate> scopes = synchroniser.ScopeTemplates();
            foreach (ScopeTemplate scope in scopes) {
                log.InfoFormat("Removing scope {0}", scope.Name);
                synchroniser.RemoveScope(scope.Name);
            }

            synchroniser.CreateScopeTemplate(templateVersion, schema);
        }

        /// <summary>
        /// Runs on the worker thread with installProperties as e.Argument, so args and
        /// installProperties are the same object and setting Group.Id on one updates the other.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e) {
            // TickCount is in milliseconds; it is compared with a second reading at the end for
            // the elapsed-time log.
            int tick = System.Environment.TickCount;

            InstallArgs args = (InstallArgs)e.Argument;

            // The database must exist before any group or schema work, because every later step
            // connects through the global connection string.
            CheckForCreate(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString);
            if (args.IsSyncUpdate) {
                // A new sync database asks the server for the group id when a server address is
                // given; a new non-sync database gets a locally generated id instead.
                if (args.IsNewDatabase) {
                    installProperties.Group.Id = CreateGroup(args);
                } else {
                    log.InfoFormat("Attempting Connection to Sync Server {0}:{1}", args.ServerIP, args.ServerPort);
                    if (!CheckClientUpdate(args.Schema.SchemaVersion(), args)) {
                        log.Warn("Server denied the update to this version");

                        // Throwing here leaves e.Result unset and raises an error, so the
                        // completion handler logs it and shows the error.
                        throw new InvalidOperationException("Server denied the update to this version");
                    }
                    log.Info("Success");
                }
            } else if (args.IsNewDatabase) {
                installProperties.Group.Id = Guid.NewGuid().ToComb();
            }

            // The group id may have changed above, so the value Start published is overwritten
            // before the installer reads it.
            GlobalInstallProperties.Instance().SetProperty("GroupId", new InstallProperty(installProperties.Group.Id.ToString()));

            /* Get Database Name from ConnectionString */
            using (RENDALOR.Database.Core.ConnectionInfo csb = new RENDALOR.Database.Core.ConnectionInfo()) {
                csb.Parse(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString);
                // Database is copied from InitialCatalog so the package below targets the catalog
                // named in the connection string.
                csb.Database = csb.InitialCatalog;

                InstallationPackage package = new InstallationPackage(args.Schema, RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString);
                package.DatabaseName = csb.Database;
                package.ForceReinstall = false;

                // The installer gets the worker and the event args so it can report progress and
                // see cancellation through them.
                DatabaseInstaller installer = new DatabaseInstaller(this.worker, ref e);
                installer.TestMode = TestMode;
                installer.IgnorePlugins = IgnorePlugins;

                // Resources are extracted before InstallPackage, which runs the schema and its
                // plugins.
                args.Schema.ExtractResources();
                // Subscribed before InstallPackage so that every plugin run in this install is
                // counted.
                installer.AfterExecutePlugin += installer_AfterExecutePlugin;

                installer.InstallPackage(package);

                // Only new non-sync databases create the local group here, after the schema
                // exists; sync databases got their id from the server earlier.
                if (args.IsSyncUpdate == false && args.IsNewDatabase) {
                    // as CreateGoup might have already been called just before a create scope, this time we need to pass the specific
                    // groupid because the server doesnt know what it is otherwise and will create a new one if we didnt
                    CreateGroup(args.Group.Description, installProperties.Group.Id);
                }

                if (args.IsSyncUpdate) {
                    if (args.Group.ProvisionType == ProvisionType.Client) {
                        PerformSync(installProperties.Group.Id, args);
                    }

                    // Only new sync databases get sync settings written, for example mode AutoSync
                    // with the chosen host and port; existing databases keep the settings they
                    // already have.
                    if (args.IsNewDatabase) {
                        log.Info("Writing Sync Configuration Settings");
                        WorkforceDatabaseConfiguration config = new WorkforceDatabaseConfiguration(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString, installProperties.Group.Id);
                        config.SetProperty(SiteSettingConfigSwitches.SyncMode, SyncMode.AutoSync);
                        config.SetProperty(SiteSettingConfigSwitches.SyncHost, args.ServerIP);
                        config.SetProperty(SiteSettingConfigSwitches.SyncPort, args.ServerPort);
                        config.Save();
                    }
                }

                // Server groups rebuild scope templates only when the requested template version
                // is not already present, so running the upgrade again does not remove and
                // recreate them.
                if (args.Group.ProvisionType == ProvisionType.Server && !HasLatestSyncTemplateInstalled(args.TemplateVersion)) {
                    CreateServerScope(args.TemplateVersion, args.Schema);
                }

                // True is set only after every step has finished.
                e.Result = true;
                int tock = System.Environment.TickCount;
                // Elapsed milliseconds become whole seconds, e.g. 135000 ms gives 135 s, logged as
                // 2 minutes, 15 seconds.
                int timeDiff = (tock - tick) / 1000;
                int timeMins = timeDiff / 60;

                if (timeMins == 0)
                    log.InfoFormat("Executed in {0} seconds", timeDiff);
                else
                    log.InfoFormat("Executed in {0} minutes, {1} seconds", timeMins, timeDiff - timeMins * 60);
            }
        }

        /// <summary>
        /// Counts how many times each recorded plugin has run, stored as configuration under the
        /// group and the UPGRADE name.
        /// </summary>
        void installer_AfterExecutePlugin(object sender, SkeletonDbPlugin plugin) {
            log.InfoFormat("Finished Executing Plugin {0}", plugin.GetType().Name);
            if (plugin.IsExecutionRecorded) {
                WorkforceDatabaseConfiguration config = new WorkforceDatabaseConfiguration((sender as DatabaseInstaller).ConnectionString, installProperties.Group.Id, "UPGRADE");
                string configProperty = string.Format("{0}.RunCount", plugin.GetType().Name);

                // A non-empty alias replaces the type name in the key, e.g. alias Fixup gives
                // Fixup.RunCount.
                if (string.IsNullOrEmpty(plugin.Alias) == false) {
                    configProperty = string.Format("{0}.RunCount", plugin.Alias);
                }

                // A missing key reads as 0, so a first run stores 1 and each later run adds one.
                int runCount = config.GetInt(configProperty, 0);

                config.SetProperty(configProperty, ++runCount);
                config.Save();
            }
        }

        public bool TestMode {
            get { return this.m_testMode; }
            set { this.m_testMode = value; }
        }

        public bool IgnorePlugins {
            get { return this.m_ignorePlugins; }
            set { this.m_ignorePlugins = value; }
        }

        /// <summary>
        /// Logs the server, workstation, SQL Server version and database of the global connection
        /// for the upgrade log.
        /// </summary>
        private void LogSqlInstanceInformation() {
            using (SqlConnection dbCn = new SqlConnection(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString)) {
                dbCn.Open();
                try {
                    log.InfoFormat("Server: {0}", dbCn.DataSource);
                    log.InfoFormat("Upgrade Workstation: {0}", dbCn.WorkstationId);
                    log.InfoFormat("Sql Server Version: {0}", dbCn.ServerVersion);
                    log.InfoFormat("Database: {0}", dbCn.Database);
                } finally { dbCn.Close(); }
            }
        }

        /// <summary>
        /// Logs the current version when the version manager finds one, and uses the target schema
        /// version for the log and the window title; installProperties must already be set.
        /// </summary>
        private void LogWorkforceVersion() {
            var currentVersion = this.m_versionManager.RetrieveCurrentVersion();
            if (currentVersion != null)
                log.InfoFormat("Current Database Version: {0}", currentVersion.DatabaseVersion.ToString());
            string targetVersion = installProperties.Schema.SchemaVersion().ToString();
            log.InfoFormat("Updating to Database Version: {0}", targetVersion);
            m_view.Title = String.Format("Database Upgrade v{0}", targetVersion);
        }

        /// <summary>
        /// True as soon as one row comes back for a table named Config.
        /// </summary>
        private bool ConfigTableExists() {
            using (SqlConnection dbCn = new SqlConnection(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString)) {
                dbCn.Open();

                try {
                    using (SqlCommand cmd = dbCn.CreateCommand()) {
                        cmd.CommandText = "SELECT name FROM sys.Tables WHERE name='Config'";
                        using (SqlDataReader sdr = cmd.ExecuteReader()) {
                            if (sdr.Read()) {
                                return true;
                            }
                        }
                    }
                } finally {
                    dbCn.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// The Config table is checked first, so a database without it counts as unlocked instead
        /// of failing the query.
        /// </summary>
        private bool IsLocked() {
            if (ConfigTableExists()) {
                using (SqlConnection dbCn = new SqlConnection(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString)) {
                    dbCn.Open();

                    try {
                        using (SqlCommand cmd = dbCn.CreateCommand()) {
                            cmd.CommandText = "SELECT ConfigValue FROM Config WHERE ConfigKey='DatabaseLock' AND ConfigName='UPGRADE'";
                            using (SqlDataReader sdr = cmd.ExecuteReader()) {
                                // Any matching row counts as a lock; the ConfigValue itself is not
                                // examined.
                                if (sdr.Read()) {
                                    return true;
                                }
                            }
                        }
                    } finally {
                        dbCn.Close();
                    }
                }
            }
            return false;
        }

        private static bool HasLatestSyncTemplateInstalled(int templateVersion) {
            WorkforceDbSynchroniser synchroniser = new WorkforceDbSynchroniser();

            return synchroniser.HasScopeVersion(templateVersion);
        }

        /// <summary>
        /// Both the question and the yes/no answer are logged at debug level.
        /// </summary>
        private bool DisplayPrompt(string message, string title) {
            log.Debug(message);
            var result = m_view.DisplayPrompt(message, title);
            log.DebugFormat("User said: {0}", (result ? "Yes" : "No"));
            return result;
        }

        /// <summary>
        /// A new plain database has no server address, so Start marks it as not a sync client and
        /// worker_DoWork generates the group id locally.
        /// </summary>
        public void CreateNewDatabase(Database schema, string groupName) {
            installProperties = new InstallArgs();
            installProperties.Schema = schema;
            installProperties.Group.Description = groupName;
            installProperties.IsNewDatabase = true;

            // The view is attached before Display and removed in finally, so it is detached even
            // if Display throws.
            m_view.AttachPresenter(this);

            try {
                m_view.Display();
            } finally {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// The server address and the Client provision type make worker_DoWork request the group id
        /// from the server, sync the client and write its sync settings.
        /// </summary>
        public void CreateNewSyncClient(Database schema, string groupName, int templateVersion, string serverIP, int serverPort) {
            installProperties = new InstallArgs();
            installProperties.Schema = schema;
            installProperties.Group.Description = groupName;
            installProperties.Group.ProvisionType = ProvisionType.Client;
            installProperties.ServerIP = serverIP;
            installProperties.ServerPort = serverPort;
            installProperties.IsNewDatabase = true;
            installProperties.TemplateVersion = templateVersion;

            m_view.AttachPresenter(this);

            try {
                m_view.Display();
            } finally {
                m_view.RemovePresenter();
            }
        }

        public void UpdateSyncClient(Area group, Database schema, int templateVersion, string serverIp, int serverPort) {
            installProperties = new InstallArgs();
            installProperties.Schema = schema;
            // The group is cloned so the run can change Group.Id without touching the caller's
            // object.
            installProperties.Group = (Area)group.Clone();
            installProperties.IsNewDatabase = false;
            installProperties.TemplateVersion = templateVersion;
            installProperties.ServerIP = serverIp;
            installProperties.ServerPort = serverPort;

            m_view.AttachPresenter(this);

            try {
                LogSqlInstanceInformation();
                LogWorkforceVersion();
                log.Info("Updating Sync Client");

                // Refusing to continue only disables the controls; the view is still displayed so
                // the user can see why.
                if (IsLocked()) {
                    if (DisplayPrompt(
                            "Database is currently locked due to another user running the upgrade, Do you wish to continue anyway?",
                            "Database is locked") == false) {
                        m_view.DisableControls();
                    }
                }

                m_view.Display();
            } finally {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// No server address is stored, so Start marks this as not a sync client; scope templates
        /// are rebuilt only for Server groups.
        /// </summary>
        public void UpdateExistingDatabase(Area group, Database schema, int templateVersion) {
            installProperties = new InstallArgs();
            installProperties.Schema = schema;
            installProperties.Group = (Area)group.Clone();
            installProperties.IsNewDatabase = false;
            installProperties.TemplateVersion = templateVersion;

            // The clients warning is shown only when the server lacks the requested template
            // version; refusing disables the controls before the view is attached.
            if (group.ProvisionType == ProvisionType.Server) {
                if (!HasLatestSyncTemplateInstalled(templateVersion)) {
                    if (DisplayPrompt(
                            "Upgrading a Server Database, all clients will also need to be upgraded before they can continue sending/receiving data, Do you wish to continue anyway?",
                            "Sync Update") == false) {
                        m_view.DisableControls();
                    }
                }
            }

            m_view.AttachPresenter(this);

            try {
                LogSqlInstanceInformation();
                LogWorkforceVersion();
                if (IsLocked()) {
                    if (DisplayPrompt(
                            "Database is currently locked due to another user running the upgrade, Do you wish to continue anyway?",
                            "Database is locked") == false) {
                        m_view.DisableControls();
                    }
                }

                m_view.Display();
            } finally {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// Requires installProperties from an entry method; returns at once while the work
        /// continues on the worker thread.
        /// </summary>
        public void Start() {
            // Path.GetTempPath ends with a separator, so the data directory is a SQL folder under
            // the temp directory.
            GlobalInstallProperties.Instance().
                SetProperty("DataDir", new InstallProperty
                {
                    Value = Path.GetTempPath() + "SQL\\"
                }
            );

            // A sync client is inferred only from a non-empty server address.
            if (string.IsNullOrEmpty(installProperties.ServerIP) == false) {
                GlobalInstallProperties.Instance().SetProperty("IsSyncClient", new InstallProperty("true"));
            } else {
                GlobalInstallProperties.Instance().SetProperty("IsSyncClient", new InstallProperty("false"));
            }

            // For new databases this is still the initial id; worker_DoWork publishes the final
            // one.
            GlobalInstallProperties.Instance().SetProperty("GroupId", new InstallProperty(installProperties.Group.Id.ToString()));

            worker.RunWorkerAsync(installProperties);
        }

        /// <summary>
        /// Clears the shared arguments and disposes the view.
        /// </summary>
        public void Dispose() {
            this.installProperties = null;
            this.m_view.Dispose();
        }
    }
}

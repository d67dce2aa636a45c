/*
 * Installs or upgrades a database from a package while reporting progress through a background
 * worker. The steps run in a fixed order: optionally recreate the database, load plugins, run the
 * database before plugins, compare each schema table with the live one and run the resulting SQL,
 * run the database after plugins, run the deferred marked-for-death SQL, then run the plugins tied
 * to that last step. Every statement goes through one executor that only logs in test mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using RENDALOR.Database.Comparator.Engines.MSSQL;
using RENDALOR.Database.Comparator.Interfaces;
using RENDALOR.Database.Comparator.Plugins;
using RENDALOR.Database.Comparator.Xml;
using log4net;

namespace RENDALOR.Database.Comparator.Core
{
	public class DatabaseInstaller
	{
		private static readonly ILog log = LogManager.GetLogger(typeof (DatabaseInstaller));
		private PluginXMLImporter m_pluginImporter;
		private PluginList m_plugins;
		private BackgroundWorker m_worker;
		private DoWorkEventArgs m_args;
		private List<string> m_markedForDeathSql = new List<string>();
		public string ConnectionString { get; private set; }

		public event ExecutePlugin AfterExecutePlugin;

		/// <summary>
		/// The event args are kept so cancellation can set Cancel on them. A null worker is
		/// rejected because every step reports progress through it.
		/// </summary>
		public DatabaseInstaller(BackgroundWorker worker, ref DoWorkEventArgs e)
		{
			if (worker == null)
			{
				throw new ArgumentNullException("worker");
			}

			Target = SQLTarget.MSSQL2000;
			m_markedForDeathSql.Clear();
			m_worker = worker;
			m_args = e;
			m_pluginImporter = new PluginXMLImporter();
			ConnectionString = string.Empty;
		}

        public bool TestMode { get; set; }
		public SQLTarget Target { get; set; }
		public bool IgnorePlugins { get; set; }

		public void InstallPackage(InstallationPackage package)
		{
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }

			// Progress runs from 0 to 10 during setup and from 10 to 90 across the tables. It ends
			// at 100 in the finally block even when a step throws.
			m_worker.ReportProgress(0);
			if (string.IsNullOrEmpty(package.DatabaseName))
			{
				throw new NullReferenceException("No database name specified");
			}

			m_worker.ReportProgress(1);
			// Publishes the schema version as the global Version property before any database
			// work.
			GlobalInstallProperties.Instance().SetProperty("Version", new InstallProperty(package.Schema.SchemaVersion().ToString()));
			try
			{
				m_worker.ReportProgress(2);
				m_worker.ReportProgress(3);
				bool isReinstall = false;
				if (package.ForceReinstall)
				{
					log.Info("Database reinstall forced");
					isReinstall = true;
				}

				m_worker.ReportProgress(4);
				if (RENDALORDatabase.DatabaseExists(package.DatabaseName, package.ConnectionString) == false)
				{
					log.InfoFormat("Database {0} not found, installing database", package.DatabaseName);
					isReinstall = true;
				}

				// This is set before CreatePhysicalDb, which checks, drops and creates through
				// this connection string.
				ConnectionString = package.ConnectionString;
				if (isReinstall)
				{
					CreatePhysicalDb(package.DatabaseName);
				}

				m_worker.ReportProgress(8);

				log.InfoFormat("Opening connection to {0}", package.DatabaseName);

				log.DebugFormat("Database name: {0}", package.DatabaseName);
				ConnectionString = package.ConnectionString;
				m_worker.ReportProgress(10);
				if (m_worker.CancellationPending)
				{
					m_args.Cancel = true;;
				}
				else
				{
					// Plugins must be loaded before any plugin step, and the marked-for-death SQL
					// runs between the two groups of database after plugins.
					ImportPlugins();
					ExecuteInitialisationPlugins(package);
					CompareLiveDbToSchema(package);
					ExecuteFinalisationPlugins(package, false);
					ExecuteMarkedForDeath();
					ExecuteFinalisationPlugins(package, true);
				}
			}
			finally
			{
                m_worker.ReportProgress(100);
			}
		}

		/// <summary>
		/// Null or empty SQL is skipped. In test mode the statement is only logged at Info level.
		/// Otherwise each call opens, uses and closes its own connection.
		/// </summary>
		private void ExecuteSql(string sql)
        {
			if (!string.IsNullOrEmpty(sql))
			{
				if (TestMode)
				{
					log.Info(sql);
				}
				else
				{
					log.Debug(sql);
					using (var conn = new SqlConnection(ConnectionString))
					{
						conn.Open();
						try
						{
							using (SqlCommand cmd = conn.CreateCommand())
							{
								// Zero removes the command timeout, so long schema changes are not
								// cut off.
								cmd.CommandTimeout = 0;
								cmd.CommandText = sql;
								try
								{
									cmd.ExecuteNonQuery();
								}
								catch (Exception e)
								{
									// Logs the failing command's details, then rethrows so the
									// install stops.
									log.Debug(RENDALORDatabase.GetSqlCommandErrorString(cmd));
									log.Error("Error executing SQL", e);
									throw;
								}
							}
						}
						finally
						{
							conn.Close();
						}
					}
				}
			}
		}

	    private void ExecuteMarkedForDeath()
	    {
	        foreach (string sql in m_markedForDeathSql)
	        {
		        ExecuteSql(sql);
	        }
	    }

        /// <summary>
        /// Runs database plugins for the After point, or for AfterMarkedForDeath when the flag is
        /// set. It returns at once if no plugins were loaded.
        /// </summary>
        private void ExecuteFinalisationPlugins(InstallationPackage package, bool isAfterMarkedForDeath)
		{
			if (m_plugins == null)
			{
				return;
			}

			IEnumerable<SkeletonDbPlugin> plugins = null;

			if (isAfterMarkedForDeath)
			{
				plugins = m_plugins.Plugins(PluginType.Database, ExecutionPoint.AfterMarkedForDeath);
			}
			else
			{
				plugins = m_plugins.Plugins(PluginType.Database, ExecutionPoint.After);
			}

			if (plugins != null)
			{
				foreach (SkeletonDbPlugin plugin in plugins)
				{
					if (EvaluateConditions(plugin))
					{
						log.InfoFormat("Executing Plugin {0}", plugin.Name);
						try
						{
							string text = plugin.Execute(this);
							if (AfterExecutePlugin != null)
							{
								AfterExecutePlugin(this, plugin);
							}
							// Output is split on CRLF with empty lines dropped, and each remaining
							// line runs as its own statement. For example, A, CRLF, CRLF, B runs A
							// and then B.
							string[] sqls = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
							foreach (string sql in sqls)
							{
								ExecuteSql(sql);
							}
						}
						catch (Exception e)
						{
							log.Error(string.Format("Error executing plugin {0}", plugin.Name), e);
							throw;
						}
					}
				}
			}
		}

		private void SetCurrentTable(string tableName)
		{
			GlobalInstallProperties.Instance().SetProperty("CurrentTable", new InstallProperty(tableName));
		}

		/// <summary>
		/// Walks the schema tables in dependency order. For each one it sets the global
		/// CurrentTable, runs the table before plugins, imports the live table, executes the
		/// generated difference SQL and runs the table after plugins.
		/// </summary>
		private void CompareLiveDbToSchema(InstallationPackage package)
		{
			var comparisonProducer = new MSSQLComparisonProducer(ConnectionString);
			var liveDBDataImporter = new MSSQLTableImporter(ConnectionString);

			int count = package.Schema.Tables.Count;
			int processed = 0;

			try
			{
                var tables = package.Schema.OrderedTableList;
                foreach(var table in tables)
                {
                	log.InfoFormat("Checking {0} for changes", table.TableName);
					SetCurrentTable(table.TableName);
					table.Collation = package.Schema.Collation;
					ExecuteInitTablePlugins(table.TableName);
					DbTable dbTable = liveDBDataImporter.Import(table.TableName, package.DatabaseName, package.Schema.Collation);
                    IEnumerable<string> sql = comparisonProducer.DoComparison(table, dbTable, package.DatabaseName);

                    foreach (string s in sql)
                    {
                        ExecuteSql(s);
                    }
					ExecuteFinTablePlugins(table.TableName);
					processed++;

					// Maps table progress into the range 10 to 90. For example, 2 of 4 tables done
					// gives round(0.5 * 80) + 10 = 50. With no tables the loop body never runs, so
					// there is no division by zero.
					m_worker.ReportProgress((int) Math.Round(((decimal) processed/count)*80)+10);
				}
				log.InfoFormat("Completed {0} tables", processed);
                // Marked-for-death SQL is gathered only after every table has been compared, then
                // deferred to ExecuteMarkedForDeath.
                comparisonProducer.ClearAlterationSql();
                comparisonProducer.ProcessMarkedForDeath();
                m_markedForDeathSql.AddRange(comparisonProducer.AlterationSql);
			}
			catch (Exception e)
			{
				log.Error("Error comparing databases", e);
				throw;
			}
		}

		/// <summary>
		/// All conditions must pass, so a plugin with no conditions always qualifies. Each
		/// condition names its evaluator type by string, and a fresh evaluator is created and set
		/// up with the connection string.
		/// </summary>
		private bool EvaluateConditions(SkeletonDbPlugin plugin)
		{
			foreach (Condition condition in plugin.Conditions)
			{
				IConditionEvaluator evaluator = (IConditionEvaluator)Activator.CreateInstance(Type.GetType(condition.Evaluator));
				evaluator.Setup(ConnectionString, typeof(SqlConnection));
				if (evaluator.IsValidFor(condition) == false)
				{
					return false;
				}
			}

			return true;
		}

		private void ExecuteFinTablePlugins(string tableName)
		{
			if (m_plugins == null)
			{
				return;
			}

			IEnumerable<SkeletonDbPlugin> plugins = m_plugins.Plugins(PluginType.Table, ExecutionPoint.After);
			foreach (SkeletonDbPlugin plugin in plugins)
			{
				if (EvaluateConditions(plugin))
				{
					// Table plugins run only for tables listed in their mappings, and receive the
					// table name through the CurrentTable option.
					if (plugin.Mappings[tableName] != null)
					{
						plugin.Options["CurrentTable"] = tableName;
						log.InfoFormat("Executing Plugin {0}", plugin.Name);
						try
						{
							string text = plugin.Execute(this);
							if (AfterExecutePlugin != null)
							{
								AfterExecutePlugin(this, plugin);
							}
							string[] sqls = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
							foreach (string sql in sqls)
							{
								ExecuteSql(sql);
							}
						}
						catch (Exception e)
						{
							log.Error(string.Format("Error executing plugin {0}", plugin.Name), e);
							throw;
						}
					}
				}
			}
		}

		/// <summary>
		/// Works like ExecuteFinTablePlugins but for the Before point, and runs before the live
		/// import for the table.
		/// </summary>
		private void ExecuteInitTablePlugins(string tableName)
		{
			if (m_plugins == null)
			{
				return;
			}

			IEnumerable<SkeletonDbPlugin> plugins = m_plugins.Plugins(PluginType.Table, ExecutionPoint.Before);
			foreach (SkeletonDbPlugin plugin in plugins)
			{
				if (EvaluateConditions(plugin))
				{
					if (plugin.Mappings[tableName] != null)
					{
						plugin.Options["CurrentTable"] = tableName;
						log.InfoFormat("Executing Plugin {0}", plugin.Name);
						try
						{
							string text = plugin.Execute(this);
							if (AfterExecutePlugin != null)
							{
								AfterExecutePlugin(this, plugin);
							}
							string[] sqls = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
							foreach (string sql in sqls)
							{
								ExecuteSql(sql);
							}
						}
						catch (Exception e)
						{
							log.Error(string.Format("Error executing plugin {0}", plugin.Name), e);
							throw;
						}
					}
				}
			}
		}

		private void ExecuteInitialisationPlugins(InstallationPackage package)
		{
			if (m_plugins == null)
			{
				return;
			}

			IEnumerable<SkeletonDbPlugin> plugins = m_plugins.Plugins(PluginType.Database, ExecutionPoint.Before);
			foreach (SkeletonDbPlugin plugin in plugins)
			{
				if (EvaluateConditions(plugin))
				{
					log.InfoFormat("Executing Plugin {0}", plugin.Name);
					try
					{
						string text = plugin.Execute(this);
						if (AfterExecutePlugin != null)
						{
							AfterExecutePlugin(this, plugin);
						}
						string[] sqls = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string sql in sqls)
						{
							ExecuteSql(sql);
						}
					}
					catch (Exception e)
					{
						log.Error(string.Format("Error executing plugin {0}", plugin.Name), e);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// With IgnorePlugins set, or when the plugins file is missing, the plugin list stays null
		/// and every plugin step returns early.
		/// </summary>
		private void ImportPlugins()
		{
			if (IgnorePlugins)
			{
				return;
			}
			try
			{
                // DataDir is joined to the file name directly, so it must end with a path
                // separator.
                string pluginsFileName = GlobalInstallProperties.Instance().Property("DataDir").Value + "plugins.xml";
				log.InfoFormat("Importing plugins from {0}", pluginsFileName);
				if (File.Exists(pluginsFileName))
				{
					m_plugins = m_pluginImporter.DoImport(pluginsFileName);
					foreach (SkeletonDbPlugin plugin in m_plugins)
					{
						log.DebugFormat("Configuring Plugin {0}", plugin.Name);
						plugin.Setup(ConnectionString);
						plugin.TestMode = TestMode;
					}
				}
			}
			catch (Exception e)
			{
				log.Warn("Error importing plugin XML", e);
				throw;
			}
		}

		/// <summary>
		/// Drops any existing database of that name before creating it, so a forced reinstall loses
		/// the existing data.
		/// </summary>
		private void CreatePhysicalDb(string dbName)
		{
			log.InfoFormat("Creating database {0}", dbName);
			if (RENDALORDatabase.DatabaseExists(dbName, ConnectionString))
			{
				RENDALORDatabase.DropDatabase(dbName, ConnectionString);
			}
			RENDALORDatabase.CreateDatabase(dbName, ConnectionString);
		}
	}
}

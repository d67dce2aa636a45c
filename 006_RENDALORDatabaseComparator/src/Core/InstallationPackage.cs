namespace RENDALOR.Database.Comparator.Core
{
	/// <summary>
	/// What DatabaseInstaller installs: the target schema, where, and whether to start afresh.
	/// </summary>
	public class InstallationPackage
	{
		public InstallationPackage(Database schema, string connectionString)
		{
			Schema = schema;
			ConnectionString = connectionString;
			DatabaseName = string.Empty;
		}

		public Database Schema { get; private set; }
		public string ConnectionString { get; private set; }
		public string DatabaseName { get; set; }
		public bool ForceReinstall { get; set; }
	}
}

/*
 * Holds a database connection string and provider name, then builds provider-specific connections
 * from them. Every constructor parses the connection string before storing it, so malformed syntax
 * fails at construction rather than at connect time. The instance provider falls back to the
 * static process-wide defaults, which therefore have to be set before instances are built. A
 * static lookup finds a data-link settings file, checking the user's folder first and then the
 * common system folder.
 */
namespace RENDALOR.Database.Core
{
    using System;
    using System.Data.Common;
    using System.IO;

    public class BaseDBManager
    {
        protected string c_string = string.Empty;

        /// <summary>
        /// The initializer reads GlobalProvider when each instance is created, so later changes to
        /// it leave existing instances unaffected.
        /// </summary>
        protected string c_provider = GlobalProvider;

        public BaseDBManager(string connectionString, string provider)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("Invalid Connection String", "connectionString");
            }

            if (string.IsNullOrEmpty(provider))
            {
                throw new ArgumentException("Invalid provider", "provider");
            }

            // Assigning ConnectionString makes the builder parse the text, and it throws
            // ArgumentException on malformed key/value syntax.
            DbConnectionStringBuilder dcsb = new DbConnectionStringBuilder();
            dcsb.ConnectionString = connectionString;

            this.c_string = connectionString;
            this.c_provider = provider;
        }

        public BaseDBManager(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("Invalid Connection String", "connectionString");

            DbConnectionStringBuilder dcsb = new DbConnectionStringBuilder();
            try
            {
                dcsb.ConnectionString = connectionString;
            }
            catch (ArgumentException argEx)
            {
                // The provider is not set here, so it keeps the GlobalProvider value captured by
                // the field initializer.
                throw new ArgumentException("Invalid Connection String", argEx);
            }

            this.c_string = connectionString;
        }

        public BaseDBManager()
        {
            // An empty global string parses without error, so construction succeeds and
            // GetConnection throws later instead.
            string connectionString = GlobalConnectionString;
            DbConnectionStringBuilder dcsb = new DbConnectionStringBuilder();
            dcsb.ConnectionString = connectionString;

            this.c_string = connectionString;
            this.c_provider = GlobalProvider;
        }

        public string ConnectionString
        {
            get
            {
                return this.c_string;
            }
            set
            {
                // The setter stores the value without parsing it, unlike the constructors.
                this.c_string = value;
            }
        }

        public string Provider
        {
            get
            {
                if (string.IsNullOrEmpty(this.c_provider))
                    return "System.Data.SqlClient";

                return this.c_provider;
            }
        }

        public static string SolvevioUdl
        {
            get
            {
                var localAppData = string.Format(@"{0}\Contoso\Solvevio.udl", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                var programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                // For example, "C:\Program Files (x86)" becomes "C:\Program Files", so the common
                // data-links folder under the non-x86 path is used.
                if (programFilesPath.EndsWith(" (x86)"))
                    programFilesPath = programFilesPath.Replace(" (x86)", string.Empty);
                var programFilesDataLinks = string.Format(@"{0}\Common Files\System\Ole DB\Data Links\Solvevio.udl", programFilesPath);

                // Returns the per-user file if it exists, otherwise the common one, otherwise an
                // empty string.
                return File.Exists(localAppData) ? localAppData : (File.Exists(programFilesDataLinks) ? programFilesDataLinks : string.Empty);
            }
        }

        public DbConnection GetConnection()
        {
            if (string.IsNullOrEmpty(this.c_string))
            {
                throw new ArgumentException("Connection String Not Specified");
            }

            // GetFactory throws if no factory is registered under that invariant name. The
            // connection is returned unopened, and the caller is responsible for opening and
            // disposing it.
            DbProviderFactory dbf = DbProviderFactories.GetFactory(this.Provider);
            DbConnection conn = dbf.CreateConnection();
            conn.ConnectionString = this.c_string;

            return conn;
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BaseDBManager));

        public static string GlobalConnectionString = string.Empty;

        public static string GlobalProvider = "System.Data.SqlClient";
    }
}

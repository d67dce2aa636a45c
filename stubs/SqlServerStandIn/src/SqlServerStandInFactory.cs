/*
 * Stand-in for SQL Server. SQL Server cannot run on the machines this program is built and tested on,
 * so PostgreSQL does the work: this ADO.NET provider, registered under the invariant name
 * "SqlServerStandIn", hands every command to Npgsql and rewrites on the way the SQL Server forms that
 * the program's SQL uses (see SqlRewriter). The program's own SQL stays as it is.
 *
 * Registration (app.config / test config):
 *   <system.data><DbProviderFactories>
 *     <add name="SQL Server stand-in" invariant="SqlServerStandIn" description="SQL Server stand-in over PostgreSQL"
 *          type="SqlServerStandIn.SqlServerStandInFactory, SqlServerStandIn" />
 *   </DbProviderFactories></system.data>
 * The connection string is an Npgsql one (Host=127.0.0.1;Port=...;Database=...;Username=...).
 */
using System;
using System.Data.Common;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public const string InvariantName = "SqlServerStandIn";

        /// <summary>
        /// The instance DbProviderFactories looks up by reflection.
        /// </summary>
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        static SqlServerStandInFactory()
        {
            EnableLegacyTimestamps();
        }

        private SqlServerStandInFactory()
        {
        }

        /// <summary>
        /// SQL Server's datetime has no time zone, so DateTime values of any Kind are written as
        /// "timestamp without time zone". Npgsql 8 reads this switch once, before its first use
        /// (Mono ignores the switch in config files), so it is set in code.
        /// </summary>
        internal static void EnableLegacyTimestamps()
        {
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new Npgsql.NpgsqlParameter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new DbConnectionStringBuilder();
        }
    }
}

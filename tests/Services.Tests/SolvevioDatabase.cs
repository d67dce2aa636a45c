using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using RENDALOR.Database.Core;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The Solvevio POS database stand-in: a database of its own, made for this run on the SQL Server
    /// stand-in's server (the one WFM_DB_CONNECTION names, which stubs/SqlServerStandIn/start-db.sh
    /// started), with the tables of stubs/SolvevioPos/Solvevio.sql and the routines of Solvevio.pg.sql;
    /// dropped at the end.
    /// </summary>
    public sealed class SolvevioDatabase : IDisposable
    {
        private const string Provider = "SqlServerStandIn";
        private readonly string mServer;
        private readonly string mName = "solvevio_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public SolvevioDatabase()
        {
            string workforce = Environment.GetEnvironmentVariable("WFM_DB_CONNECTION");
            if (string.IsNullOrEmpty(workforce))
            {
                throw new InvalidOperationException("WFM_DB_CONNECTION is not set: start the database with stubs/SqlServerStandIn/start-db.sh");
            }

            BaseDBManager.GlobalProvider = Provider;
            var builder = new DbConnectionStringBuilder { ConnectionString = workforce };
            builder["Database"] = "postgres";
            mServer = builder.ConnectionString;
            Run(mServer, "CREATE DATABASE " + mName);
            builder["Database"] = mName;
            ConnectionString = builder.ConnectionString;

            // The schema is SQL Server's; the stand-in's translator turns it into PostgreSQL.
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SolvevioDatabase).Assembly.CodeBase).LocalPath), "StandIns");
            using (Process translate = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" \"{1}\"", Path.Combine(folder, "schema2pg.py"), Path.Combine(folder, "Solvevio.sql")))
                { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string schema = translate.StandardOutput.ReadToEnd();
                translate.WaitForExit();
                Execute(schema);
            }

            Execute(File.ReadAllText(Path.Combine(folder, "Solvevio.pg.sql")));
        }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// Runs SQL on the Solvevio database, with values as @p0, @p1, ...
        /// </summary>
        public void Execute(string sql, params object[] values)
        {
            Run(ConnectionString, sql, values);
        }

        public object Scalar(string sql, params object[] values)
        {
            using (DbConnection connection = new BaseDBManager(ConnectionString, Provider).GetConnection())
            {
                connection.Open();
                return Command(connection, sql, values).ExecuteScalar();
            }
        }

        private static void Run(string connectionString, string sql, params object[] values)
        {
            using (DbConnection connection = new BaseDBManager(connectionString, Provider).GetConnection())
            {
                connection.Open();
                Command(connection, sql, values).ExecuteNonQuery();
            }
        }

        private static DbCommand Command(DbConnection connection, string sql, object[] values)
        {
            DbCommand command = connection.CreateDefaultCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public void Dispose()
        {
            Run(mServer, "DROP DATABASE IF EXISTS " + mName + " WITH (FORCE)");
        }
    }

    [CollectionDefinition("Solvevio")]
    public sealed class SolvevioCollection : ICollectionFixture<SolvevioDatabase>
    {
    }
}

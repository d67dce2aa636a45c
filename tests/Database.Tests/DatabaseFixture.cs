using System;
using System.Data.Common;
using RENDALOR.Database.Core;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Points the data managers at the SQL Server stand-in: the database that
    /// stubs/SqlServerStandIn/start-db.sh started, named by WFM_DB_CONNECTION.
    /// </summary>
    public sealed class DatabaseFixture
    {
        public DatabaseFixture()
        {
            string connection = Environment.GetEnvironmentVariable("WFM_DB_CONNECTION");
            if (string.IsNullOrEmpty(connection))
            {
                throw new InvalidOperationException("WFM_DB_CONNECTION is not set: start the database with stubs/SqlServerStandIn/start-db.sh");
            }

            BaseDBManager.GlobalProvider = "SqlServerStandIn";
            BaseDBManager.GlobalConnectionString = connection;
        }

        /// <summary>
        /// Runs SQL for the rows that a test needs and that no manager under test writes.
        /// </summary>
        public static void Execute(string sql, params object[] values)
        {
            using (DbConnection connection = new BaseDBManager().GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        parameter.Value = values[i] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The first value of the first row of a query.
        /// </summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (DbConnection connection = new BaseDBManager().GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        parameter.Value = values[i] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }

                    return command.ExecuteScalar();
                }
            }
        }
    }

    [CollectionDefinition("Database")]
    public sealed class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}

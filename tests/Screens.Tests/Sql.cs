using System;
using System.Data.Common;
using RENDALOR.Database.Core;

namespace Screens.Tests
{
    /// <summary>
    /// Rows that other screens make, put into the program's database by the screen tests, with
    /// values as @p0, @p1, ...
    /// </summary>
    internal static class Sql
    {
        public static void Execute(string sql, params object[] values)
        {
            Run(sql, values, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// The first value of the first row of a query.
        /// </summary>
        public static object Scalar(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteScalar());
        }

        private static object Run(string sql, object[] values, Func<DbCommand, object> run)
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

                    return run(command);
                }
            }
        }
    }
}

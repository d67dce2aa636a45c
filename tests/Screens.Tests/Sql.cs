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
            using (DbConnection connection = new BaseDBManager().GetConnection())
            {
                connection.Open();
                DbCommand command = connection.CreateDefaultCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }

                command.ExecuteNonQuery();
            }
        }
    }
}

using System;
using System.Data.SqlClient;
using System.Text;

namespace RENDALOR.Database.Comparator.Core
{
	/// <summary>
	/// Server-level work on a SQL Server database. Each call connects to master, since the database
	/// itself may not exist.
	/// </summary>
	public static class RENDALORDatabase
	{
		public static bool DatabaseExists(string databaseName, string connectionString)
		{
			using (var cn = new SqlConnection(MasterConnectionString(connectionString)))
			{
				cn.Open();
				try
				{
					using (SqlCommand cmd = cn.CreateCommand())
					{
						cmd.CommandText = "SELECT COUNT(*) FROM sys.databases WHERE name = @name";
						cmd.Parameters.AddWithValue("@name", databaseName);
						return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
					}
				}
				finally
				{
					cn.Close();
				}
			}
		}

		public static void CreateDatabase(string databaseName, string connectionString)
		{
			ExecuteOnMaster("CREATE DATABASE [" + EscapeIdentifier(databaseName) + "]", connectionString);
		}

		public static void DropDatabase(string databaseName, string connectionString)
		{
			ExecuteOnMaster("DROP DATABASE [" + EscapeIdentifier(databaseName) + "]", connectionString);
		}

		/// <summary>
		/// The command's text and parameter values, for the log after a failed command.
		/// </summary>
		public static string GetSqlCommandErrorString(SqlCommand cmd)
		{
			var buffer = new StringBuilder();
			buffer.AppendLine("Error executing: " + cmd.CommandText);
			foreach (SqlParameter parameter in cmd.Parameters)
			{
				buffer.AppendLine(string.Format("{0} = {1}", parameter.ParameterName, parameter.Value));
			}
			return buffer.ToString();
		}

		private static void ExecuteOnMaster(string sql, string connectionString)
		{
			using (var cn = new SqlConnection(MasterConnectionString(connectionString)))
			{
				cn.Open();
				try
				{
					using (SqlCommand cmd = cn.CreateCommand())
					{
						cmd.CommandTimeout = 0;
						cmd.CommandText = sql;
						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					cn.Close();
				}
			}
		}

		private static string MasterConnectionString(string connectionString)
		{
			var builder = new SqlConnectionStringBuilder(connectionString);
			builder.InitialCatalog = "master";
			return builder.ConnectionString;
		}

		private static string EscapeIdentifier(string name)
		{
			return (name ?? string.Empty).Replace("]", "]]");
		}
	}
}

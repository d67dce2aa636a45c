/*
 * Helpers for running SQL through the provider-neutral ADO.NET classes: a plain text command for a
 * connection, typed parameters whose null values become DBNull, defaults stored as NULL, and typed
 * reads from a data reader by ordinal or by column name that hand back a default for NULL. Every
 * method is an extension method, so it is called either as DBUtilities.X(target, ...) or as
 * target.X(...).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace RENDALOR.Database.Core
{
	public static class DBUtilities
	{
		/// <summary>
		/// Creates a text command on the connection; the caller sets its SQL and disposes it.
		/// </summary>
		public static DbCommand CreateDefaultCommand(this DbConnection connection)
		{
			DbCommand command = connection.CreateCommand();
			command.CommandType = CommandType.Text;
			return command;
		}

		/// <summary>
		/// Adds a parameter to the command and returns it, so its direction can still be set. A null
		/// value is sent as DBNull, and an enum as its number.
		/// </summary>
		public static DbParameter CreateParameter(this DbCommand command, string name, DbType type, object value)
		{
			if (value is Enum)
			{
				value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
			}

			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.DbType = type;
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Returns null when the value is its type's default (Guid.Empty, DateTime.MinValue, 0, null),
		/// so that it is stored as NULL; otherwise the value itself.
		/// </summary>
		public static object NullIfDefault<T>(this T value)
		{
			return NullIfDefault(value, default(T));
		}

		/// <summary>
		/// Returns null when the value equals the given default; otherwise the value itself.
		/// </summary>
		public static object NullIfDefault<T>(this T value, T defaultValue)
		{
			if (EqualityComparer<T>.Default.Equals(value, defaultValue))
			{
				return null;
			}

			return value;
		}

		public static T ValueAs<T>(this DbDataReader reader, int ordinal)
		{
			return ValueAs(reader, ordinal, default(T));
		}

		/// <summary>
		/// Reads the column at the ordinal as T, or returns defaultValue when it is NULL. Numbers are
		/// converted between widths (a smallint read as byte or int), enums are read from their
		/// number or name, and Guids from text or bytes.
		/// </summary>
		public static T ValueAs<T>(this DbDataReader reader, int ordinal, T defaultValue)
		{
			if (reader.IsDBNull(ordinal))
			{
				return defaultValue;
			}

			object value = reader.GetValue(ordinal);
			if (value is T)
			{
				return (T)value;
			}

			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (target.IsEnum)
			{
				if (value is string)
				{
					return (T)Enum.Parse(target, (string)value, true);
				}
				return (T)Enum.ToObject(target, value);
			}

			if (target == typeof(Guid))
			{
				byte[] bytes = value as byte[];
				return (T)(object)(bytes != null ? new Guid(bytes) : new Guid(value.ToString()));
			}

			return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}

		public static Guid ValueAsUniqueIdentifier(this DbDataReader reader, string columnName)
		{
			return ValueAsUniqueIdentifier(reader, columnName, Guid.Empty);
		}

		public static Guid ValueAsUniqueIdentifier(this DbDataReader reader, string columnName, Guid defaultValue)
		{
			return ValueAs(reader, reader.GetOrdinal(columnName), defaultValue);
		}

		public static int ValueAsInt(this DbDataReader reader, string columnName)
		{
			return ValueAsInt(reader, columnName, 0);
		}

		public static int ValueAsInt(this DbDataReader reader, string columnName, int defaultValue)
		{
			return ValueAs(reader, reader.GetOrdinal(columnName), defaultValue);
		}

		public static DateTime ValueAsDateTime(this DbDataReader reader, string columnName)
		{
			return ValueAsDateTime(reader, columnName, DateTime.MinValue);
		}

		public static DateTime ValueAsDateTime(this DbDataReader reader, string columnName, DateTime defaultValue)
		{
			return ValueAs(reader, reader.GetOrdinal(columnName), defaultValue);
		}

		public static string ValueAsString(this DbDataReader reader, string columnName)
		{
			return ValueAsString(reader, columnName, string.Empty);
		}

		public static string ValueAsString(this DbDataReader reader, string columnName, string defaultValue)
		{
			return ValueAs(reader, reader.GetOrdinal(columnName), defaultValue);
		}

		public static decimal ValueAsDecimal(this DbDataReader reader, string columnName)
		{
			return ValueAsDecimal(reader, columnName, 0M);
		}

		public static decimal ValueAsDecimal(this DbDataReader reader, string columnName, decimal defaultValue)
		{
			return ValueAs(reader, reader.GetOrdinal(columnName), defaultValue);
		}

		public static bool ValueAsBoolean(this DbDataReader reader, string columnName)
		{
			return ValueAsBoolean(reader, columnName, false);
		}

		public static bool ValueAsBoolean(this DbDataReader reader, string columnName, bool defaultValue)
		{
			return ValueAs(reader, reader.GetOrdinal(columnName), defaultValue);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// One command on a new connection of a data manager: its SQL, its parameters (added by
    /// addParameters, which may be null) and what is done with it. For the manager members that run
    /// a single statement.
    /// </summary>
    internal static class BaseDBManagerCommands
    {
        public static T Run<T>(this BaseDBManager manager, string sql, Action<DbCommand> addParameters, Func<DbCommand, T> execute)
        {
            return manager.Run(Prepare(sql, addParameters), execute);
        }

        /// <summary>
        /// One command on a new connection, given its SQL and parameters by prepare (for SQL that is
        /// made while its parameters are added).
        /// </summary>
        public static T Run<T>(this BaseDBManager manager, Action<DbCommand> prepare, Func<DbCommand, T> execute)
        {
            using (DbConnection connection = manager.GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    prepare(command);
                    return execute(command);
                }
            }
        }

        private static Action<DbCommand> Prepare(string sql, Action<DbCommand> addParameters)
        {
            return command =>
            {
                command.CommandText = sql;
                if (addParameters != null)
                {
                    addParameters(command);
                }
            };
        }

        public static int Execute(this BaseDBManager manager, string sql, Action<DbCommand> addParameters)
        {
            return manager.Run(sql, addParameters, command => command.ExecuteNonQuery());
        }

        public static object Scalar(this BaseDBManager manager, string sql, Action<DbCommand> addParameters)
        {
            return manager.Run(sql, addParameters, command => command.ExecuteScalar());
        }

        /// <summary>
        /// The number that the query returns (a COUNT).
        /// </summary>
        public static int Count(this BaseDBManager manager, string sql, Action<DbCommand> addParameters)
        {
            return Convert.ToInt32(manager.Scalar(sql, addParameters), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The counts (second column) that the query returns for each id (first column), such as
        /// those of a GROUP BY.
        /// </summary>
        public static Dictionary<Guid, int> ReadCounts(this BaseDBManager manager, string sql, Action<DbCommand> addParameters)
        {
            var counts = new Dictionary<Guid, int>();
            foreach (KeyValuePair<Guid, int> count in manager.ReadList(sql, addParameters,
                reader => new KeyValuePair<Guid, int>(DBUtilities.ValueAs(reader, 0, Guid.Empty), Convert.ToInt32(reader.GetValue(1), CultureInfo.InvariantCulture))))
            {
                counts.Add(count.Key, count.Value);
            }

            return counts;
        }

        /// <summary>
        /// True when the query returns a row.
        /// </summary>
        public static bool Exists(this BaseDBManager manager, string sql, Action<DbCommand> addParameters)
        {
            return manager.Run(sql, addParameters, command =>
            {
                using (DbDataReader reader = command.ExecuteReader())
                {
                    return reader.Read();
                }
            });
        }

        /// <summary>
        /// Each row of the query as read by read.
        /// </summary>
        public static List<T> ReadList<T>(this BaseDBManager manager, string sql, Action<DbCommand> addParameters, Func<DbDataReader, T> read)
        {
            return manager.ReadList(sql, addParameters, reader => reader, (reader, unused) => read(reader));
        }

        /// <summary>
        /// Each row of the query as read by read, given what columns made of the reader before the
        /// first row (such as the ordinals of its columns).
        /// </summary>
        public static List<T> ReadList<TColumns, T>(this BaseDBManager manager, string sql, Action<DbCommand> addParameters, Func<DbDataReader, TColumns> columns, Func<DbDataReader, TColumns, T> read)
        {
            return manager.ReadList(Prepare(sql, addParameters), columns, read);
        }

        /// <summary>
        /// Each row of the command that prepare makes, as read by read given what columns made of
        /// the reader before the first row.
        /// </summary>
        public static List<T> ReadList<TColumns, T>(this BaseDBManager manager, Action<DbCommand> prepare, Func<DbDataReader, TColumns> columns, Func<DbDataReader, TColumns, T> read)
        {
            return manager.Run(prepare, command =>
            {
                var list = new List<T>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    TColumns ordinals = columns(reader);
                    while (reader.Read())
                    {
                        list.Add(read(reader, ordinals));
                    }
                }

                return list;
            });
        }

        /// <summary>
        /// The first row of the query as read by read, or null when there is none.
        /// </summary>
        public static T ReadFirst<T>(this BaseDBManager manager, string sql, Action<DbCommand> addParameters, Func<DbDataReader, T> read)
            where T : class
        {
            return manager.Run(sql, addParameters, command =>
            {
                using (DbDataReader reader = command.ExecuteReader())
                {
                    return reader.Read() ? read(reader) : null;
                }
            });
        }
    }
}

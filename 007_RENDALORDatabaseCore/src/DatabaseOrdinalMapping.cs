/*
 * Looks up, once per result set, the ordinal of each expected column in a data reader, so rows
 * can be read by column name without searching the reader for every value. With a prefix the
 * reader's column is the prefix followed by the name (the alias that a prefixed column select
 * list gives, e.g. "DT" and "Id" read "DTId"). Names match without regard to case, and a column
 * that the reader lacks maps to -1.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace RENDALOR.Database.Core
{
	public class DatabaseOrdinalMapping
	{
		private readonly Dictionary<string, int> m_ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		public DatabaseOrdinalMapping(DbDataReader reader, IEnumerable<string> columns)
			: this(reader, string.Empty, columns)
		{
		}

		public DatabaseOrdinalMapping(DbDataReader reader, string prefix, IEnumerable<string> columns)
		{
			var readerOrdinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				string name = reader.GetName(i);
				if (!readerOrdinals.ContainsKey(name))
				{
					readerOrdinals.Add(name, i);
				}
			}

			foreach (string column in columns)
			{
				int ordinal;
				m_ordinals[column] = readerOrdinals.TryGetValue(prefix + column, out ordinal) ? ordinal : -1;
			}
		}

		public int this[string columnName]
		{
			get { return GetColumnOrdinal(columnName); }
		}

		/// <summary>
		/// The reader's ordinal of the named column, or -1 when the reader does not have it.
		/// </summary>
		public int GetColumnOrdinal(string columnName)
		{
			int ordinal;
			return m_ordinals.TryGetValue(columnName, out ordinal) ? ordinal : -1;
		}
	}
}

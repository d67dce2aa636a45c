/*
 * Holds a schema's tables and collation, and returns those tables in dependency order so that a
 * table referenced by a foreign key comes before the tables that reference it. The ordered list
 * getter drives the recursive walk. Both share the field of tables already emitted, which the
 * getter resets on every read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Database.Comparator.Core
{
	public class Database
	{
		private Collection<DbTable> m_extractedTables;

		public Database()
		{
			Collation = String.Empty;
			Tables = new Collection<DbTable>();
			m_extractedTables = new Collection<DbTable>();
		}

		public Collection<DbTable> Tables { get; private set; }

		public string Collation { get; set; }

		public ReadOnlyCollection<DbTable> OrderedTableList
		{
			get
			{
				m_extractedTables.Clear();
				var retVal = new Collection<DbTable>();
				foreach(var table in Tables)
				{
					if (!m_extractedTables.Any(o => o.TableName.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase)))
					{
						var orderedTable = OrderedTable(table);
						retVal.Add(orderedTable);
						m_extractedTables.Add(orderedTable);
						// Each call returns a dependency not yet emitted, or the table itself once
						// none remain. For example, Orders referencing Customers yields Customers
						// first, then Orders on the next pass.
						while (orderedTable.TableName.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase) == false)
						{
							orderedTable = OrderedTable(table);
							retVal.Add(orderedTable);
							m_extractedTables.Add(orderedTable);
						}
					}
				}
				return new ReadOnlyCollection<DbTable>(retVal);
			}
		}

		private DbTable OrderedTable(DbTable table)
		{
			return OrderedTable(table, new Collection<DbTable>());
		}

		private DbTable OrderedTable(DbTable table, Collection<DbTable> path)
		{
			// The path stops a reference cycle such as A to B to A from recursing forever.
			path.Add(table);
			var retVal = table;
			for (int i = 0; i < table.ReferentialConstraints.Count; i++)
			{
				if (m_extractedTables.Any(o => o.TableName.Equals(table.ReferentialConstraints.ElementAt(i).PrimaryKeyTable, StringComparison.InvariantCultureIgnoreCase)) == false)
				{
					var newTable = Tables.FirstOrDefault(o => o.TableName.Equals(table.ReferentialConstraints.ElementAt(i).PrimaryKeyTable, StringComparison.InvariantCultureIgnoreCase));
					if (newTable != null && !newTable.TableName.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase) && !path.Contains(newTable))
					{
						return OrderedTable(newTable, path);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// These are virtual hooks with empty defaults: no action, version 0.0 and an empty GUID.
		/// </summary>
		public virtual void ExtractResources()
		{

		}
		
		public virtual Version SchemaVersion()
		{
			return new Version();
		}
		
		public virtual Guid SchemaGuid()
		{
			return Guid.Empty;
		}
	}
}

using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Database.Comparator.Core
{
	public class DbColumnList : Collection<DbColumn>
	{
		public DbColumn AddColumn()
		{
			var column = new DbColumn();
			Add(column);
			return column;
		}

		public DbColumn AddColumn(string columnName)
		{
			var column = AddColumn();
			column.ColumnName = columnName;
			return column;
		}

		public DbColumn Column(int index)
		{
			return Items[index];
		}

		/// <summary>
		/// Returns the column of that name (any case), or null.
		/// </summary>
		public DbColumn Extract(string columnName)
		{
			return this.FirstOrDefault(o => o.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}

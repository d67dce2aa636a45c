/*
 * Keeps an ordered list of column changes, each pairing a new column with its old version and a
 * modification kind, and counts the update entries not yet marked processed.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Database.Comparator.Core
{
	public class ColumnWorkList : Collection<ModifyColumn>
	{
		public ModifyColumn AddColumn(DbColumn column, DbColumn oldColumn, DbModification modification)
		{
			var modifyColumn = new ModifyColumn
			                   	{
			                   		Column = column,
			                   		OldColumn = oldColumn,
                                    ModificationType = modification
			                   	};

			Add(modifyColumn);
			return modifyColumn;
		}

		/// <summary>
		/// The index is zero-based, and an index out of range throws.
		/// </summary>
		public ModifyColumn Column(int index)
		{
			return Items[index];
		}

		public int UnprocessedAlterationCount()
		{
            return this.Count(o => o.ModificationType == DbModification.Update && !o.Processed);
		}
	}
}

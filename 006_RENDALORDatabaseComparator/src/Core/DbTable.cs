using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Database.Comparator.Core
{
	public class DbTable
	{
		public event TableChangeEvent OnBeforeTableAdd;
		public event TableChangeEvent OnAfterTableAdd;
		public event ColumnChangeEvent OnBeforeColumnRemove;
		public event ColumnChangeEvent OnAfterColumnRemove;

		public DbTable()
		{
			TableName = string.Empty;
			Collation = string.Empty;
			Columns = new DbColumnList();
			MarkedForDeath = new DbColumnList();
			PrimaryKey = new UniqueKeyConstraint();
			UniqueConstraints = new Collection<UniqueKeyConstraint>();
			Indexes = new Collection<DbIndex>();
			CheckConstraints = new Collection<DbCheckConstraint>();
			ReferentialConstraints = new Collection<ReferentialConstraint>();
		}

		public string TableName { get; set; }
		public string Collation { get; set; }
		public bool RequiresTriggerDisabling { get; set; }

		public DbColumnList Columns { get; private set; }

		/// <summary>
		/// Columns that are only dropped after every table is done and the finalisation plugins have run.
		/// </summary>
		public DbColumnList MarkedForDeath { get; private set; }

		public UniqueKeyConstraint PrimaryKey { get; private set; }
		public Collection<UniqueKeyConstraint> UniqueConstraints { get; private set; }
		public Collection<DbIndex> Indexes { get; private set; }
		public Collection<DbCheckConstraint> CheckConstraints { get; private set; }
		public Collection<ReferentialConstraint> ReferentialConstraints { get; private set; }

		// The Add... methods return the existing entry of that name, so a constraint read one row per
		// column is built up in one object.
		public UniqueKeyConstraint AddUniqueConstraint(string constraintName)
		{
			var constraint = UniqueConstraints.FirstOrDefault(o => o.ConstraintName.Equals(constraintName, StringComparison.InvariantCultureIgnoreCase));
			if (constraint == null)
			{
				constraint = new UniqueKeyConstraint { ConstraintName = constraintName };
				UniqueConstraints.Add(constraint);
			}
			return constraint;
		}

		public DbIndex AddIndex(string indexName)
		{
			var index = Indexes.FirstOrDefault(o => o.IndexName.Equals(indexName, StringComparison.InvariantCultureIgnoreCase));
			if (index == null)
			{
				index = new DbIndex { IndexName = indexName, TableName = TableName };
				Indexes.Add(index);
			}
			return index;
		}

		public DbCheckConstraint AddCheckConstraint(string constraintName)
		{
			var constraint = CheckConstraints.FirstOrDefault(o => o.ConstraintName.Equals(constraintName, StringComparison.InvariantCultureIgnoreCase));
			if (constraint == null)
			{
				constraint = new DbCheckConstraint { ConstraintName = constraintName };
				CheckConstraints.Add(constraint);
			}
			return constraint;
		}

		public ReferentialConstraint AddReferentialConstraint(string constraintName)
		{
			var constraint = ReferentialConstraints.FirstOrDefault(o => o.ConstraintName.Equals(constraintName, StringComparison.InvariantCultureIgnoreCase));
			if (constraint == null)
			{
				constraint = new ReferentialConstraint { ConstraintName = constraintName, ForeignKeyTable = TableName };
				ReferentialConstraints.Add(constraint);
			}
			return constraint;
		}

		public string FireBeforeTableAddEvent(object sender)
		{
			if (null != OnBeforeTableAdd)
			{
				return OnBeforeTableAdd(sender, this);
			}
			return null;
		}

		public string FireAfterTableAddEvent(object sender)
		{
			if (null != OnAfterTableAdd)
			{
				return OnAfterTableAdd(sender, this);
			}
			return null;
		}

		public string FireBeforeColumnRemoveEvent(object sender, DbColumn column)
		{
			if (null != OnBeforeColumnRemove)
			{
				return OnBeforeColumnRemove(sender, column);
			}
			return null;
		}

		public string FireAfterColumnRemoveEvent(object sender, DbColumn column)
		{
			if (null != OnAfterColumnRemove)
			{
				return OnAfterColumnRemove(sender, column);
			}
			return null;
		}
	}
}

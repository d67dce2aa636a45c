namespace RENDALOR.Database.Comparator.Core
{
	public class ReferentialConstraint : DbConstraint
	{
		public ReferentialConstraint()
		{
			PrimaryKeyTable = string.Empty;
			ForeignKeyTable = string.Empty;
			PrimaryColumns = new DbColumnList();
			ForeignColumns = new DbColumnList();
		}

		public string PrimaryKeyTable { get; set; }
		public string ForeignKeyTable { get; set; }
		public DbColumnList PrimaryColumns { get; private set; }
		public DbColumnList ForeignColumns { get; private set; }
		public DbConstraintRule UpdateRule { get; set; }
		public DbConstraintRule DeleteRule { get; set; }
	}
}

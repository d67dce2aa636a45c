namespace RENDALOR.Database.Comparator.Core
{
	public class UniqueKeyConstraint : DbConstraint
	{
		public UniqueKeyConstraint()
		{
			Columns = new DbColumnList();
		}

		public DbColumnList Columns { get; set; }
		public int FillFactor { get; set; }
		public bool IsClustered { get; set; }
	}
}

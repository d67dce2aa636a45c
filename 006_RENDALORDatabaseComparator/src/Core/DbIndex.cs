namespace RENDALOR.Database.Comparator.Core
{
	public class DbIndex
	{
		public event IndexChangeEvent OnBeforeAddIndex;
		public event IndexChangeEvent OnAfterAddIndex;

		public DbIndex()
		{
			IndexName = string.Empty;
			TableName = string.Empty;
			Filter = string.Empty;
			Columns = new DbColumnList();
		}

		public string IndexName { get; set; }
		public string TableName { get; set; }
		public DbColumnList Columns { get; set; }
		public int FillFactor { get; set; }
		public string Filter { get; set; }
		public bool IsUnique { get; set; }
		public bool IsClustered { get; set; }

		public string FireBeforeAddIndexEvent(object sender)
		{
			if (null != OnBeforeAddIndex)
			{
				return OnBeforeAddIndex(sender, this);
			}
			return null;
		}

		public string FireAfterAddIndexEvent(object sender)
		{
			if (null != OnAfterAddIndex)
			{
				return OnAfterAddIndex(sender, this);
			}
			return null;
		}
	}
}

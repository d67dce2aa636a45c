namespace RENDALOR.Database.Comparator.Core
{
	/// <summary>
	/// What a data dictionary knows about one data type.
	/// </summary>
	public class DbDictionaryEntry
	{
		public DbDictionaryEntry(string dataName, int xType, XTypeGroups xTypeGroup, string defaultValue)
		{
			DataName = dataName;
			XType = xType;
			XTypeGroup = xTypeGroup;
			DefaultValue = defaultValue;
			AllowsDefault = true;
		}

		public string DataName { get; private set; }
		public int XType { get; private set; }
		public XTypeGroups XTypeGroup { get; private set; }
		public string DefaultValue { get; private set; }

		public bool RequiresLength { get; set; }
		public bool RequiresPrecision { get; set; }
		public bool RequiresCollation { get; set; }
		public bool RequiresQuotes { get; set; }
		public bool IsUnicode { get; set; }
		public bool AllowsDefault { get; set; }
		public int DefaultLength { get; set; }
		public int DefaultPrecision { get; set; }
		public int DefaultScale { get; set; }
		public int MaximumPrecision { get; set; }
		public int MaximumScale { get; set; }
	}
}

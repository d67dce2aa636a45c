namespace RENDALOR.Database.Comparator.Core
{
	public class ExtendedProperty
	{
		public ExtendedProperty()
		{
			Name = string.Empty;
			Value = string.Empty;
		}

		public string Name { get; set; }
		public string Value { get; set; }
	}
}

namespace RENDALOR.Database.Comparator.Core
{
	public class InstallProperty
	{
		public InstallProperty()
		{
			Value = string.Empty;
		}

		public InstallProperty(string value)
		{
			Value = value;
		}

		public string Value { get; set; }
	}
}

namespace RENDALOR.Database.Comparator.Core
{
	/// <summary>
	/// How a column's default text is written.
	/// </summary>
	public enum DbColumnDefaultSettings
	{
		/// <summary>
		/// A value: written quoted where the data type needs it.
		/// </summary>
		byValue,
		/// <summary>
		/// A database function: written as given.
		/// </summary>
		byFunction
	}
}

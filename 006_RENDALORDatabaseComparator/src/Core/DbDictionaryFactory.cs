using RENDALOR.Database.Comparator.Engines.MSSQL;
using RENDALOR.Database.Comparator.Interfaces;

namespace RENDALOR.Database.Comparator.Core
{
	public static class DbDictionaryFactory
	{
		/// <summary>
		/// The data dictionary of the target engine (SQL Server).
		/// </summary>
		public static IDbDictionary Dictionary()
		{
			return MSSQLDictionary.Instance();
		}
	}
}

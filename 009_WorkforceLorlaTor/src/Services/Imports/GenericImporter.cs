/*
 * Holds the import type shared by every importer and offers lenient string parsers that return a
 * supplied default instead of throwing. Subclasses pass the type through the constructor and
 * implement Import().
 */
using System;
using System.Globalization;

namespace Workforce.LorlaTor.Services.Imports
{
	public abstract class GenericImporter<T>
	{
		GenericImportType mImportType;

		public GenericImporter(GenericImportType importType)
		{
			// A null import type is rejected, so ImportType is never null afterwards.
			if (importType == null)
				throw new ArgumentNullException("importType");

			this.mImportType = importType;
		}

		/// <summary>
		/// Perform an import
		/// </summary>
		/// <returns>Collection of records imported</returns>
		public abstract T Import();
		
		/// <summary>
		/// Import Type
		/// </summary>
		public GenericImportType ImportType
		{
			get { return this.mImportType; }
		}

		#region Parse String Helpers
		// date formats we know of
		static readonly string[] DateFormats = 
		{
			"dd/MM/yyyy",
			"d/MM/yyyy",
			"d/M/yyyy",
			"yyyy-MM-dd"
		};

		protected static string ParseString(string input)
		{
			// Null and empty input both come back as String.Empty, so callers never receive null.
			if (String.IsNullOrEmpty(input))
				return String.Empty;
			else
				return input;
		}
		
		protected static int ParseInt(string input, int defaultValue)
		{
			int i;
			if (Int32.TryParse(input, out i)
		       ) {
				return i;
			}
			else
				return defaultValue;
		}
		
		protected static decimal ParseDecimal(string input, decimal defaultValue)
		{
			decimal i;
			if (Decimal.TryParse(input, out i)) {
				return i;
			}
			else
				return defaultValue;
		}

		/// <summary>
		/// Tries each pattern in DateFormats with the invariant culture and treats the result as
		/// local time; any other layout, such as a two-digit year, returns defaultValue.
		/// </summary>
		protected static DateTime ParseDateTime(string input, DateTime defaultValue)
		{
			DateTime dt;
			if (DateTime.TryParseExact(input, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt)) {
				return dt;
			}
			else
				return defaultValue;
		}
		
		protected static bool ParseBool(string input, bool defaultValue)
		{
			bool b;
			if (Boolean.TryParse(input, out b))
				return b;
			else
				return defaultValue;
		}
		#endregion Parse Helpers
	}
}

using System;

namespace RENDALOR.Database.Comparator.Core
{
	public class PrimaryKeyConversionException : Exception
	{
		public PrimaryKeyConversionException(string message)
			: base(message)
		{
		}
	}
}

/*
 * Converts PublicDayType values to display text. None becomes an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
	public class PublicDayTypeStringConverter : TypeConverter
	{
		#region TypeConverter overrides

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(String))
			{
				// The unboxing cast throws if value is not a boxed PublicDayType.
				switch((PublicDayType)value)
				{
					case PublicDayType.None:
						return string.Empty;

					case PublicDayType.NormalDay:
						return "Normal Day";

					case PublicDayType.GeneralPublicHoliday:
						return "General Public Holiday";

					case PublicDayType.LimitedPublicHoliday:
						return "Limited Public Holiday";
				}
			}

			// Other destination types, and enum values not matched above, go to the base
			// TypeConverter.
			return base.ConvertTo (context, culture, value, destinationType);
		}

		#endregion
	}
}

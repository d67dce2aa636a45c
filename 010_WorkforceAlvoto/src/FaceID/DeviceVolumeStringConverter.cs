/*
 * Converts DeviceVolume to and from the short lowercase words the device uses, with None as the
 * empty string.
 */
using System;
using System.ComponentModel;

namespace Workforce.Alvoto.FaceID
{
	public class DeviceVolumeStringConverter : TypeConverter 
	{
        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
		{
            if (destinationType == typeof(String))
			{
				// The cast comes before the switch, so value must be a DeviceVolume. Values
				// outside the four cases fall through to the base converter.
				DeviceVolume volume = (DeviceVolume) value;
				switch (volume)
				{
					case DeviceVolume.None:
						return String.Empty;
						
					case DeviceVolume.High:
						return "high";
						
					case DeviceVolume.Middle:
						return "mid";
						
					case DeviceVolume.Low:
						return "low";
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
		{
			if (value.GetType() == typeof(String))
			{
				// Matching is exact and case-sensitive. "middle", empty or any other text gives
				// None, which also keeps the round trip for None through the empty string.
				if (value.Equals("high"))
					return DeviceVolume.High;
				else if (value.Equals("mid"))
					return DeviceVolume.Middle;
				else if (value.Equals("low"))
					return DeviceVolume.Low;
				else
					return DeviceVolume.None;
			}
			return base.ConvertFrom (context, culture, value);
		}
	}
}

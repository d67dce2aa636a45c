using System;
using System.ComponentModel;

namespace Workforce.Alvoto.FaceID
{
	public class AccessControllerTypeStringConverter : TypeConverter 
	{
        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
		{
            if (destinationType == typeof(String))
			{
				AccessControllerType door = (AccessControllerType) value;
				switch (door)
				{
					case AccessControllerType.None:
						return String.Empty;

					case AccessControllerType.Wiegand26:
						return "Wiegand26";

					case AccessControllerType.Wiegand34:
						return "Wiegand34";

					case AccessControllerType.WiegandW27:
						return "WiegandW27";

					case AccessControllerType.Op:
						return "Op";
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
		{
			if (value.GetType() == typeof(String))
			{
				if (value.Equals("Wiegand26"))
					return AccessControllerType.Wiegand26;
				else if (value.Equals("Wiegand34"))
					return AccessControllerType.Wiegand34;
				else if (value.Equals("WiegandW27"))
					return AccessControllerType.WiegandW27;
				else if (value.Equals("Op"))
					return AccessControllerType.Op;
				else
					return AccessControllerType.None;
			}
			return base.ConvertFrom (context, culture, value);
		}
	}
}

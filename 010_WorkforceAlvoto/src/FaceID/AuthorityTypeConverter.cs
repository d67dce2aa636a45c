using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// The device writes the authority as its number (CommandBuilder sends (int)Authority)
    /// </summary>
    public class AuthorityTypeConverter : TypeConverter
    {
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(String))
                return ((int)(Authority)value).ToString();

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value.GetType() == typeof(String))
            {
                if (value.Equals("85"))
                    return Authority.TimeAttendanceOnly;
                else if (value.Equals("170"))
                    return Authority.AccessControlOnly;
                else if (value.Equals("255"))
                    return Authority.FullAccess;
                else
                    return Authority.TimeAttendanceAndAccessControl;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Services.Imports
{
    /// <summary>
    /// Display text of a GenericImportRecordType; None has no text, so lists leave it out.
    /// </summary>
    public class GenericImportRecordTypeStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((GenericImportRecordType)value)
                {
                    case GenericImportRecordType.None:
                        return string.Empty;

                    case GenericImportRecordType.Employee:
                        return "Employee";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

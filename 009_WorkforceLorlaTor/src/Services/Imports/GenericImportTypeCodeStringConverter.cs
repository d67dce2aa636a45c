using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Services.Imports
{
    /// <summary>
    /// Display text of a GenericImportTypeCode; None has no text, so lists leave it out.
    /// </summary>
    public class GenericImportTypeCodeStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((GenericImportTypeCode)value)
                {
                    case GenericImportTypeCode.None:
                        return string.Empty;

                    case GenericImportTypeCode.CSV:
                        return "CSV (comma delimited)";

                    case GenericImportTypeCode.TabDelimited:
                        return "Tab delimited";

                    case GenericImportTypeCode.PipeDelimited:
                        return "Pipe delimited";

                    case GenericImportTypeCode.XML:
                        return "XML";

                    case GenericImportTypeCode.JSON:
                        return "JSON";

                    case GenericImportTypeCode.DirectDatabase:
                        return "Direct database";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace RENDALOR.Database.Comparator.Plugins
{
    /// <summary>
    /// Defines a string converter for a comparison string.
    /// </summary>
    public class ComparisonTypeStringConverter : EnumConverter
    {
        private static string[] ComparisonData =
        {
            "<=",
            "<",
            "=",
            "<>",
            ">",
            ">="
        };

        /// <summary>
        /// Creates a converter for the comparison type enumeration.
        /// </summary>
        public ComparisonTypeStringConverter()
            : base(typeof(ComparisonType))
        {
        }

        /// <summary>
        /// Converts a comparison type to a string.
        /// </summary>
        /// <param name="compareType">the comparison type to convert.</param>
        /// <returns>the comparison type as string.</returns>
        public static string ConvertToString(ComparisonType compareType)
        {
            return ComparisonData[(int)compareType];
        }

        /// <summary>
        /// Converts a comparison type string to a comparison type.
        /// </summary>
        /// <param name="comparerType">comparison type as string</param>
        /// <returns>A comparison type that is actually handled.</returns>
        public static ComparisonType ConvertFromString(string comparerType)
        {
            if (comparerType.Equals("<="))
            {
                return ComparisonType.LessEqual;
            }
            if (comparerType.Equals("<"))
            {
                return ComparisonType.Less;
            }
            if (comparerType.Equals("=") || comparerType.Equals("=="))
            {
                return ComparisonType.Equal;
            }
            if (comparerType.Equals("<>") || comparerType.Equals("!="))
            {
                return ComparisonType.NotEqual;
            }
            if (comparerType.Equals(">"))
            {
                return ComparisonType.Greater;
            }
            if (comparerType.Equals(">="))
            {
                return ComparisonType.GreaterEqual;
            }

            throw new InvalidCastException("cannot find comparison type for: " + comparerType);
        }

        /// <summary>
        /// Determines if default values are supported for conversions.
        /// </summary>
        /// <param name="context">the type descriptor context.</param>
        /// <returns>always true.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Converts an object to a string based on the comparison types.
        /// </summary>
        /// <param name="context">the type descriptor context.</param>
        /// <param name="culture">the culture to use.</param>
        /// <param name="value">the comparison type to convert.</param>
        /// <param name="destinationType">the type to convert to.</param>
        /// <returns>the comparison type as string.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ConvertToString((ComparisonType)value);
        }

        /// <summary>
        /// Converts an object to a ComparisonType based on a string.
        /// </summary>
        /// <param name="context">the type descriptor context.</param>
        /// <param name="culture">the culture to use.</param>
        /// <param name="value">the value to convert.</param>
        /// <returns>the matching comparison type.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return ConvertFromString((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}

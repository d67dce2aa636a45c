/*
 * Converts a DateTime to a string for AutoMapper: a null source gives null, a non-DateTime or
 * DateTime.MinValue gives an empty string, and any other value is formatted as yyyy-MM-dd
 * HH:mm:ss.
 */
using System;
using AutoMapper;

namespace Workforce.REST
{
    public class DateTimeCustomConverter : ITypeConverter<DateTime, string>
    {
        public string Convert(ResolutionContext context)
        {
            if (context.SourceValue == null) return null;

            if (!(context.SourceValue is DateTime)) return String.Empty;

            return ((DateTime)context.SourceValue) == DateTime.MinValue
                ? string.Empty
                : ((DateTime)context.SourceValue).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}

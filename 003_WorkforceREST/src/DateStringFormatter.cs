using System;
using AutoMapper;

namespace Workforce.REST
{
    /// <summary>
    /// This is the formatter for the date type.
    /// </summary>
    public class DateStringFormatter : BaseFormatter<DateTime>
    {
        /// <summary>
        /// Override in descendents to convert value to a string.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <returns></returns>
        protected override string FormatValueCore(DateTime value)
        {
            // DateTime.MinValue stands for no date and formats as an empty string; other values
            // use 24-hour yyyy-MM-dd HH:mm:ss.
            return (value == DateTime.MinValue) 
                ? string.Empty 
                : value.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace RENDALOR.Configuration
{
    public static class PropertyConvertor
    {
        /// <summary>
        /// Iterates over the single values of a property value: a string is split on the delimiter
        /// (unless the delimiter is the null character), a collection yields its items, and any
        /// other value is returned alone.
        /// </summary>
        public static IEnumerator ToIterator(object value, char delimiter)
        {
            var values = new List<object>();

            if (value is string)
            {
                var text = (string)value;
                if (delimiter == (char)0 || text.IndexOf(delimiter) < 0)
                {
                    values.Add(text);
                }
                else
                {
                    foreach (var part in text.Split(delimiter))
                    {
                        values.Add(part.Trim());
                    }
                }
            }
            else if (value is IEnumerable)
            {
                foreach (var item in (IEnumerable)value)
                {
                    var inner = ToIterator(item, delimiter);
                    while (inner.MoveNext())
                    {
                        values.Add(inner.Current);
                    }
                }
            }
            else if (value != null)
            {
                values.Add(value);
            }

            return values.GetEnumerator();
        }
    }
}

/*
 * Offers LINQ-style sequence helpers: dropping items whose key has already appeared, joining
 * projected strings with an optional separator, and listing every subset of a list.
 * ToConcatenatedString is what the UriBuilder query methods use to join key=value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENDALOR.Common.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Lazy: elements are read and keyed only as the result is enumerated. The first element
        /// with each key is kept and later ones are skipped. Keys are compared with the default
        /// equality comparer.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static string ToConcatenatedString<T>(this IEnumerable<T> source, Func<T, string> stringSelector)
        {
            return ToConcatenatedString(source, stringSelector, string.Empty);
        }

        public static string ToConcatenatedString<T>(this IEnumerable<T> source, Func<T, string> stringSelector, string separator)
        {
            StringBuilder sb = new StringBuilder();
            // This flag becomes true after the first item, so the separator goes
            // between items and never before the first. An empty source gives an empty string.
            bool appendSeparator = false;

            foreach (T item in source)
            {
                if(appendSeparator)
                {
                    sb.Append(separator);
                }

                sb.Append(stringSelector(item));
                appendSeparator = true;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns a powerset from a List of objects.
        /// </summary>
        /// <typeparam name="T">Strongly typed list.</typeparam>
        /// <param name="list">List of objects.</param>
        /// <returns>Powerset of list.</returns>
        public static IEnumerable<IEnumerable<T>> GetPowerSet<T>(this List<T> list)
        {
            // Each number m from 0 to 2^Count - 1 is a bit mask, and bit i picks list[i]. For [a,
            // b], masks 0 to 3 give {}, {a}, {b} and {a, b}. Because 1 << Count is an int, lists
            // are limited to 30 items. Results are lazy and read the list when enumerated.
            return from m in (Enumerable.Range(0, 1 << (list.Count)))
                   select
                       from i in Enumerable.Range(0, list.Count)
                       where (m & (1 << i)) != 0
                       select list[i];
        }
    }
}

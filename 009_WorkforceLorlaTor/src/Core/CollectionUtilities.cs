/*
 * Adds List-style helpers to Collection<T> as extension methods. Each helper is a plain foreach
 * over the items in enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core
{
    public static class CollectionUtilities
    {
        /// <summary>
        /// Items are added one at a time in the order given, and duplicates are kept.
        /// </summary>
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> values)
        {
            foreach (T value in values)
            {
                collection.Add(value);
            }
        }

        public static T Find<T>(this Collection<T> collection, Predicate<T> match)
        {
            foreach (T cur in collection)
            {
                if (match(cur))
                    return cur;
            }
            // When nothing matches, the result is default(T), which cannot be told apart from a
            // matching element that equals default(T).
            return default(T);
        }

        public static Collection<T> FindAll<T>(this Collection<T> collection, Predicate<T> match)
        {
            // Matches go into a new collection, which is empty when nothing matches, and the
            // source is left unchanged.
            Collection<T> result = new Collection<T>();
            foreach (T cur in collection)
            {
                if (match(cur))
                {
                    result.Add(cur);
                }
            }
            return result;
        }

        public static void ForEach<T>(this Collection<T> collection, Action<T> action)
        {
            foreach (T cur in collection)
            {
                action(cur);
            }
        }
    }
}

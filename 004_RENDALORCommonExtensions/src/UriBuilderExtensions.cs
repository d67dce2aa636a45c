/*
 * Edits the query string of a UriBuilder in place and returns the same builder so calls can be
 * chained. Each method parses the current Query with HttpUtility.ParseQueryString into a
 * NameValueCollection, changes it, and rebuilds the text through the private AsEncodedKeyValuePairs
 * iterator and ListExtensions.ToConcatenatedString, joining key=value pairs with '&'. Entries
 * parsed without a key are written back as their bare value.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Web;
using System;

namespace RENDALOR.Common.Extensions
{
    public static class UriBuilderExtensions
    {
        /// <summary>
        /// Sets a value parameter to the query string.
        /// </summary>
        /// <remarks>
        /// If the parameter already exists, it will get overridden.
        /// If fragment exists, appends it to the end.
        /// </remarks>
        /// <example>
        /// foo.example?key=value
        /// foo.example?key=value#baz
        /// </example>
        /// <param name="uri"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static UriBuilder SetQueryParam(this UriBuilder uri, string key, string value)
        {
            NameValueCollection parsedParams = uri.ParseQuery();

            // Set replaces every existing value for the key, or adds the key at the end if it is
            // not there.
            parsedParams.Set(key, value);

            // Keys and values are written back URL-encoded, with one pair for each value of a
            // key that appeared several times.
            string joinedParams = parsedParams
                .AsEncodedKeyValuePairs()
                .ToConcatenatedString(pair => pair.Key == null ? pair.Value : pair.Key + "=" + pair.Value, "&");

            uri.Query = joinedParams;

            return uri;
        }

        /// <summary>
        /// The query is replaced entirely by the given collection. Whatever query the builder held
        /// before is discarded.
        /// </summary>
        public static UriBuilder SetQueryParam(this UriBuilder uri, NameValueCollection collection)
        {
            string joinedParams = collection
                .AsEncodedKeyValuePairs()
                .ToConcatenatedString(pair => pair.Key == null ? pair.Value : pair.Key + "=" + pair.Value, "&");

            uri.Query = joinedParams;

            return uri;
        }

        public static UriBuilder RemoveQueryParam(this UriBuilder uri, string key)
        {
            NameValueCollection parsedParams = uri.ParseQuery();

            // Removes all values for the key. A missing key leaves the query as it was, apart from
            // being rebuilt.
            parsedParams.Remove(key);

            string joinedParams = parsedParams
                .AsEncodedKeyValuePairs()
                .ToConcatenatedString(pair => pair.Key == null ? pair.Value : pair.Key + "=" + pair.Value, "&");

            uri.Query = joinedParams;

            return uri;
        }

        public static string GetQueryParam(this UriBuilder uri, string key)
        {
            // Returns null when the key is absent. For a repeated key it returns the values joined
            // by commas.
            return uri.ParseQuery().Get(key);
        }

        public static IEnumerable<KeyValuePair<string, string>> GetQueryParams(this UriBuilder uri)
        {
            return uri.ParseQuery().AsKeyValuePairs();
        }

        /// <summary>
        /// A lazy iterator: it yields one pair per key, in AllKeys order, only when the result is
        /// enumerated.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> AsKeyValuePairs(this NameValueCollection collection)
        {
            foreach (string key in collection.AllKeys)
            {
                yield return new KeyValuePair<string, string>(key, collection.Get(key));
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> AsEncodedKeyValuePairs(this NameValueCollection collection)
        {
            foreach (string key in collection.AllKeys)
            {
                foreach (string value in collection.GetValues(key) ?? new string[] { null })
                {
                    yield return new KeyValuePair<string, string>(HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(value));
                }
            }
        }

        private static NameValueCollection ParseQuery(this UriBuilder uri)
        {
            return HttpUtility.ParseQueryString(uri.Query);
        }
    }
}

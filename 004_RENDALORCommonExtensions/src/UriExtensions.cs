/*
 * Appends path segments to an absolute URI, leaving exactly one slash at each join.
 */
using System.Linq;
using System;

namespace RENDALOR.Common.Extensions
{
    public static class UriExtensions
    {
        public static Uri Append(this Uri uri, params string[] paths)
        {
            // Each step trims slashes at the end of the text so far and at the start of the next
            // segment. A base ending "api/" with segments "/v1" and "items" gives
            // ".../api/v1/items".
            return new Uri(paths.Aggregate(uri.AbsoluteUri, (current, path) => 
                string.Format("{0}/{1}", current.TrimEnd(new char[]{'/'}), path.TrimStart(new char[]{'/'}))));
        }
    }
}

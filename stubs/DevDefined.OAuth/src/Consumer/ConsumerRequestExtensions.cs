/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): adds form parameters to a request's context.
 */
using System.Collections.Generic;

namespace DevDefined.OAuth.Consumer
{
    public static class ConsumerRequestExtensions
    {
        public static IConsumerRequest WithFormParameters(this IConsumerRequest request, IDictionary<string, string> parameters)
        {
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                request.Context.FormEncodedParameters[parameter.Key] = parameter.Value;
            }

            return request;
        }
    }
}

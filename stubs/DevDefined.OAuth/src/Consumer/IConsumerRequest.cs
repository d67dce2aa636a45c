/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): a request signed for a consumer. As in the
 * library, ToString() sends the request and returns the response body; an HTTP error status
 * surfaces as a WebException carrying the response.
 */
using DevDefined.OAuth.Framework;

namespace DevDefined.OAuth.Consumer
{
    public interface IConsumerRequest
    {
        IOAuthContext Context { get; }

        IConsumerRequest SignWithToken(IToken token, bool checkForExistingSignature);
    }
}

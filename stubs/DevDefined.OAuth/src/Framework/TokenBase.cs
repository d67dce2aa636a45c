/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): the library's plain token, the concrete
 * IToken that an authorisation hands back (an access token and its secret) and a request is
 * signed with.
 */
namespace DevDefined.OAuth.Framework
{
    public class TokenBase : IToken
    {
        public string Token { get; set; }

        public string TokenSecret { get; set; }
    }
}

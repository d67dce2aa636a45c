/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): an OAuth 2 token as
 * IXeroTokenClient returns it. Nothing in the program reads a member of it yet.
 */
namespace Xero.NetStandard.OAuth2.Token
{
    public interface IXeroToken
    {
    }
}

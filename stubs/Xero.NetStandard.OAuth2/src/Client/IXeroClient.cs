/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): the OAuth 2 client that
 * IXeroTokenClient hands out. Nothing in the program calls a member of it yet.
 */
namespace Xero.NetStandard.OAuth2.Client
{
    public interface IXeroClient
    {
    }
}

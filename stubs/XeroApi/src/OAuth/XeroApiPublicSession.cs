/*
 * Stand-in for the XeroApi library (not served by NuGet): the OAuth 1.0 session of a Xero public
 * application. Request() gives a consumer request signed with the application's key. The requests
 * go to the Xero API stand-in whose address is in the environment variable XERO_API_URL (or the
 * appSettings key XeroApiUrl); with neither set they go to the address the caller gives.
 * The user's authorisation, as the library does it: a request token, the address where the user
 * allows the application and is shown a verification code, and the access token that the code is
 * exchanged for (each through the stand-in's /oauth/ addresses).
 */
using System;
using System.Configuration;
using System.Web;
using DevDefined.OAuth.Consumer;
using DevDefined.OAuth.Framework;
using DevDefined.OAuth.Storage.Basic;

namespace XeroApi.OAuth
{
    public class XeroApiPublicSession
    {
        public const string ServiceAddressVariable = "XERO_API_URL";

        private const string OAuthAddress = "https://api.xero.com/oauth/";

        private readonly string m_userAgent;
        private readonly string m_consumerKey;
        private readonly string m_consumerSecret;
        private IToken m_requestToken;

        public XeroApiPublicSession(string userAgent, string consumerKey, string consumerSecret, InMemoryTokenRepository tokenRepository)
        {
            m_userAgent = userAgent;
            m_consumerKey = consumerKey;
            m_consumerSecret = consumerSecret;
        }

        public IConsumerRequest Request()
        {
            return new ConsumerRequest(new OAuthContext(), m_consumerKey, m_consumerSecret, m_userAgent, ServiceAddress());
        }

        /// <summary>
        /// A new request token; the verification code comes back to the callback address, or is
        /// shown to the user when there is none (out of band).
        /// </summary>
        public IToken GetRequestToken(Uri callbackUri)
        {
            string callback = callbackUri == null ? "oob" : callbackUri.AbsoluteUri;
            m_requestToken = ReadToken(Send(OAuthAddress + "RequestToken?oauth_callback=" + Uri.EscapeDataString(callback), null));
            return m_requestToken;
        }

        /// <summary>
        /// The address where the user allows the application the request token's access.
        /// </summary>
        public string GetUserAuthorizationUrl()
        {
            Uri address = new Uri(OAuthAddress + "Authorize?oauth_token=" + Uri.EscapeDataString(m_requestToken.Token));
            Uri service = ServiceAddress();
            return (service == null ? address : new Uri(service, address.PathAndQuery)).AbsoluteUri;
        }

        public IToken ExchangeRequestTokenForAccessToken(string verificationCode)
        {
            return ReadToken(Send(OAuthAddress + "AccessToken?oauth_verifier=" + Uri.EscapeDataString(verificationCode), m_requestToken));
        }

        private string Send(string address, IToken token)
        {
            IConsumerRequest request = Request();
            request.Context.RawUri = new Uri(address);
            request.SignWithToken(token, true);
            return request.ToString();
        }

        private static IToken ReadToken(string response)
        {
            var values = HttpUtility.ParseQueryString(response);
            return new TokenBase { Token = values["oauth_token"], TokenSecret = values["oauth_token_secret"] };
        }

        private static Uri ServiceAddress()
        {
            string address = Environment.GetEnvironmentVariable(ServiceAddressVariable);
            if (string.IsNullOrEmpty(address))
                address = ConfigurationManager.AppSettings["XeroApiUrl"];

            return string.IsNullOrEmpty(address) ? null : new Uri(address);
        }
    }
}

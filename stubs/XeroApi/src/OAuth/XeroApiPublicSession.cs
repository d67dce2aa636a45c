/*
 * Stand-in for the XeroApi library (not served by NuGet): the OAuth 1.0 session of a Xero public
 * application. Request() gives a consumer request signed with the application's key. The requests
 * go to the Xero API stand-in whose address is in the environment variable XERO_API_URL (or the
 * appSettings key XeroApiUrl); with neither set they go to the address the caller gives.
 */
using System;
using System.Configuration;
using DevDefined.OAuth.Consumer;
using DevDefined.OAuth.Framework;
using DevDefined.OAuth.Storage.Basic;

namespace XeroApi.OAuth
{
    public class XeroApiPublicSession
    {
        public const string ServiceAddressVariable = "XERO_API_URL";

        private readonly string m_userAgent;
        private readonly string m_consumerKey;
        private readonly string m_consumerSecret;

        public XeroApiPublicSession(string userAgent, string consumerKey, string consumerSecret, InMemoryTokenRepository tokenRepository)
        {
            m_userAgent = userAgent;
            m_consumerKey = consumerKey;
            m_consumerSecret = consumerSecret;
        }

        public IConsumerRequest Request()
        {
            string address = Environment.GetEnvironmentVariable(ServiceAddressVariable);
            if (string.IsNullOrEmpty(address))
                address = ConfigurationManager.AppSettings["XeroApiUrl"];

            Uri serviceAddress = string.IsNullOrEmpty(address) ? null : new Uri(address);
            return new ConsumerRequest(new OAuthContext(), m_consumerKey, m_consumerSecret, m_userAgent, serviceAddress);
        }
    }
}

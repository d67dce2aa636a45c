/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): a request signed with the consumer's key and
 * the access token (OAuth 1.0, PLAINTEXT signature in the Authorization header). ToString() sends
 * it over HTTP and returns the response body. When the session gives a service address, the
 * request goes there instead of the host in its own address (path and query kept), so a local
 * stand-in of the remote API can answer it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using DevDefined.OAuth.Framework;

namespace DevDefined.OAuth.Consumer
{
    public class ConsumerRequest : IConsumerRequest
    {
        private readonly string m_consumerKey;
        private readonly string m_consumerSecret;
        private readonly string m_userAgent;
        private readonly Uri m_serviceAddress;
        private IToken m_token;

        public ConsumerRequest(IOAuthContext context, string consumerKey, string consumerSecret, string userAgent, Uri serviceAddress)
        {
            Context = context;
            m_consumerKey = consumerKey;
            m_consumerSecret = consumerSecret;
            m_userAgent = userAgent;
            m_serviceAddress = serviceAddress;
        }

        public IOAuthContext Context { get; private set; }

        public IConsumerRequest SignWithToken(IToken token, bool checkForExistingSignature)
        {
            m_token = token;
            return this;
        }

        public override string ToString()
        {
            Uri address = Context.RawUri;
            if (m_serviceAddress != null)
                address = new Uri(m_serviceAddress, address.PathAndQuery);

            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = Context.RequestMethod;
            request.UserAgent = m_userAgent;
            request.Headers[HttpRequestHeader.Authorization] = AuthorizationHeader();

            if (Context.FormEncodedParameters.Count > 0)
            {
                var body = new StringBuilder();
                foreach (string key in Context.FormEncodedParameters.AllKeys)
                {
                    if (body.Length > 0) body.Append('&');
                    body.Append(HttpUtility.UrlEncode(key)).Append('=').Append(HttpUtility.UrlEncode(Context.FormEncodedParameters[key]));
                }

                byte[] content = Encoding.UTF8.GetBytes(body.ToString());
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = content.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(content, 0, content.Length);
                }
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private string AuthorizationHeader()
        {
            string token = m_token == null ? string.Empty : m_token.Token;
            string tokenSecret = m_token == null ? string.Empty : m_token.TokenSecret;

            return string.Format(CultureInfo.InvariantCulture,
                "OAuth oauth_consumer_key=\"{0}\", oauth_token=\"{1}\", oauth_signature_method=\"PLAINTEXT\", oauth_signature=\"{2}\", oauth_timestamp=\"{3}\", oauth_nonce=\"{4}\", oauth_version=\"1.0\"",
                Uri.EscapeDataString(m_consumerKey),
                Uri.EscapeDataString(token),
                Uri.EscapeDataString(Uri.EscapeDataString(m_consumerSecret) + "&" + Uri.EscapeDataString(tokenSecret)),
                (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds,
                Guid.NewGuid().ToString("N"));
        }
    }
}

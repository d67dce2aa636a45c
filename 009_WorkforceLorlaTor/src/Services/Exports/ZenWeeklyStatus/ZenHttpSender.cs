/*
 * Posts one export file as URL-encoded form fields to a configured upload address. The constructor
 * reads the URL and two passwords once; Send builds the fields from the identifier and data,
 * attaches credentials, posts, and logs the response text without inspecting it.
 */
using System;
using System.Collections.Specialized;
using Workforce.LorlaTor.Core;
using log4net;
using RENDALOR.Configuration;
using System.Net;
using System.Text;
using System.Globalization;

namespace Workforce.LorlaTor.Services.Exports.ZenWeeklyStatus
{
    public class ZenHttpSender
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ZenHttpSender));
        private Uri m_uploadUri;
        private string m_password;
        private string m_readPassword;

        public ZenHttpSender(IConfiguration config)
        {
            var builder = new UriBuilder(config.GetString(SiteSettingConfigSwitches.ZenUploadUrl));
            m_uploadUri = builder.Uri;
            m_password = config.GetStringSecure(SiteSettingConfigSwitches.ZenUploadPassword, String.Empty);
            m_readPassword = config.GetStringSecure(SiteSettingConfigSwitches.ZenUploadReadPassword, String.Empty);
        }

        public void Send(String filename, ZenGlobalIdentifier identifier, byte[] data)
        {
            // This is a process-wide ServicePointManager setting, so it also affects every other
            // HTTP request made later in the process.
            ServicePointManager.Expect100Continue = false;
            // dataLength counts bytes, while Data carries the bytes decoded as UTF-8 text: for a
            // file holding only "é", dataLength is 2 but Data is one character.
            var nvc = new NameValueCollection
                          {
                              {"site", identifier.GlobalSiteId.ToString(CultureInfo.InvariantCulture)},
                              {"location", "1"},
                              {"terminal", "1"},
                              {"SerialNumber", identifier.GlobalSerialNumber},
                              {"Command", "CommitFileAndProcess"},
                              {"request", string.Empty},
                              {"user", "HL"},
                              {"fileTransfer", "Yes"},
                              {"file", filename},
                              {"dataLength", data.Length.ToString()},
                              {"systemId", "TRS" },
                              {"Data", Encoding.UTF8.GetString(data) }
                          };

            using (var client = new WebClient())
            {
                client.Encoding = Encoding.ASCII;

                // The explicit Basic header carries m_password, while the Credentials property
                // carries m_readPassword; the header is sent on the first request without waiting
                // for a challenge.
                string username = "RemoteSystemAccess:" + m_password;
                client.Credentials = new NetworkCredential("RemoteSystemAccess", m_readPassword);
                client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(new ASCIIEncoding().GetBytes(username)));

                log.DebugFormat("SENDING: {0}", Encoding.ASCII.GetString(data));

                // An error status from the server surfaces as a WebException thrown here, not as a
                // response value.
                byte[] responseArray = client.UploadValues(m_uploadUri, "POST", nvc);

                var response = Encoding.ASCII.GetString(responseArray);
                log.DebugFormat("Got response: {0}", response);
            }
        }
    }
}

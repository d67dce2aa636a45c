/*
 * Sends a roster SMS by posting a pipe-delimited record as form values to a configured HTTP
 * endpoint. The constructor reads the endpoint, a serial number and a site number. It parses the
 * endpoint into a Uri straight away, so a malformed value fails at construction. Send succeeds
 * only when the response begins with "0". Any other response, and any exception during the upload,
 * surfaces as TransportException. The bulk overload throws NotSupportedException.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using RENDALOR.Configuration;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport
{
    public class SmsZenGlobalTransport : ITransport
    {
        private const string SystemName = "Workforce";
        private const string SystemId = "7.0.0";
        private const string Username = "System";

        private Uri m_uploadUri;
        private string m_serialNumber = String.Empty;
        private string m_globalSite = string.Empty;

        public SmsZenGlobalTransport(IConfiguration config)
        {
            m_uploadUri = new Uri(config.GetString(SiteSettingConfigSwitches.ZenSmsUrl));
            m_serialNumber = config.GetString(SiteSettingConfigSwitches.ZenGlobalSerialNumber);
            m_globalSite = config.GetString(SiteSettingConfigSwitches.ZenGlobalSiteNumber);
        }

        /// <summary>
        /// Both the CanReceiveSms flag and a non-empty mobile number are required.
        /// </summary>
        public bool CanSend(Employee employee)
        {
            if (employee.CanReceiveSms)
            {
                if (!String.IsNullOrEmpty(employee.MobilePhone)) return true;
            }
            return false;
        }

        public void Send(DateTime weekending, RosterCycle cycle, Employee employee, RosterExportData data)
        {
            // This is a process-wide ServicePointManager setting. It turns off the 100-continue
            // handshake for every later HTTP request in the process, not only this one.
            ServicePointManager.Expect100Continue = false;
            var builder = new StringBuilder();
            // The record's fields, in order: the local send time, the mobile number with spaces
            // removed, the plain-text roster, first name, last name, then fixed values and the
            // system constants.
            builder.AppendFormat("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now).Append("|");
            builder.Append(employee.MobilePhone.StripChars(' ')).Append("|");
            builder.Append(data.RetrieveFormattedText("text/plain").Text).Append("|");
            builder.Append(employee.FirstName).Append("|");
            builder.Append(employee.LastName).Append("|");
            builder.Append("-110").Append("|");
            builder.Append(SystemName).Append("|");
            builder.Append(SystemId).Append("|");
            builder.Append(Username);

            // Trim applies to the whole record, so only whitespace at the very start or end is
            // removed.
            string batchData = builder.ToString().Trim();

            // The record travels in the dataUnit field. The other fields are fixed values plus the
            // configured serial number and site.
            var nameedValueCollection = new NameValueCollection
                                {
                                    {"Command", "RequestData"},
                                    {"dataType", "SENDSMS"},
                                    {"dataUnit", batchData },
                                    {"fileTransfer", "No"},
                                    {"SerialNumber",  m_serialNumber },
                                    {"datalength", "0"},
                                    {"site", m_globalSite},
                                    {"location", "1"},
                                    {"terminal", "1"},
                                    {"systemId", "TRS"},
                                    {"user", "HL"}
                                };

            using (var webclient = new WebClient()) {
                    webclient.Encoding = Encoding.ASCII;

                string line = "REMOTE_USER:REMOTE_PASSWORD";

                // The credentials are not Unicode.
                webclient.Credentials = new NetworkCredential("REMOTE_USER", "REMOTE_PASSWORD");

                // The Basic Authorization header is built by hand from the user:password string,
                // so credentials go out on the first request instead of waiting for a challenge.
                webclient.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(new ASCIIEncoding().GetBytes(line)));
                try
                {
                    byte[] responseBytes = webclient.UploadValues(m_uploadUri, "POST", nameedValueCollection);
                    string response = Encoding.ASCII.GetString(responseBytes);
                    // A response such as "0 ..." counts as success. Any other first character,
                    // including an empty response, raises the failure.
                    if (!response.Left(1).Equals("0", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new TransportException("Zen Global SMS Failed");
                    }
                }
                catch (Exception exp)
                {
                    // This also catches the TransportException thrown just above and wraps it, so
                    // callers always get TransportException with the real cause as its inner
                    // exception.
                    throw new TransportException(exp.Message, exp);
                }
            }
        }

        public void Send(DateTime weekending, RosterCycle cycle, RosterExportData data)
        {
            throw new NotSupportedException();
        }
    }
}

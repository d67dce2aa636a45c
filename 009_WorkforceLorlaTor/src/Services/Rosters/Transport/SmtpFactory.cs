using System;
using System.Net;
using System.Net.Mail;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport
{
    /// <summary>
    /// Creates the SMTP client for outgoing mail from the site settings: the SMTP server and port
    /// (25 when not set), the user name and password (credentials only when a user name is set)
    /// and whether SSL is used.
    /// </summary>
    public static class SmtpFactory
    {
        public static SmtpClient Create(IConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            string server = configuration.GetString(SiteSettingConfigSwitches.SmtpServer, String.Empty);
            if (String.IsNullOrEmpty(server)) throw new InvalidOperationException("SMTP server must be configured");

            var client = new SmtpClient(server, configuration.GetInt(SiteSettingConfigSwitches.SmtpPort, 25));
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.EnableSsl = configuration.GetBoolean(SiteSettingConfigSwitches.EmailUseSSL, false);

            string userName = configuration.GetString(SiteSettingConfigSwitches.SmtpUserName, String.Empty);
            if (!String.IsNullOrEmpty(userName))
            {
                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(userName,
                    configuration.GetStringSecure(SiteSettingConfigSwitches.SmtpPassword, String.Empty));
            }

            return client;
        }
    }
}

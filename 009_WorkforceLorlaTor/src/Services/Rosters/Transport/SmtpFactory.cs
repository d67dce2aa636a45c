using System;
using System.Net.Mail;
using RENDALOR.Common.Messaging.Transport;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport
{
    /// <summary>
    /// Creates the SMTP client for outgoing mail from the site settings: the SMTP server and port
    /// (25 when not set), the user name and password and whether SSL is used.
    /// </summary>
    public static class SmtpFactory
    {
        public static SmtpClient Create(IConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            string server = configuration.GetString(SiteSettingConfigSwitches.SmtpServer, String.Empty);
            if (String.IsNullOrEmpty(server)) throw new InvalidOperationException("SMTP server must be configured");

            return RENDALOR.Common.Messaging.Transport.SmtpFactory.Create(new SmtpConfiguration
            {
                Hostname = server,
                Port = configuration.GetInt(SiteSettingConfigSwitches.SmtpPort, 25),
                IsSSLEnabled = configuration.GetBoolean(SiteSettingConfigSwitches.EmailUseSSL, false),
                Username = configuration.GetString(SiteSettingConfigSwitches.SmtpUserName, String.Empty),
                Password = configuration.GetStringSecure(SiteSettingConfigSwitches.SmtpPassword, String.Empty)
            });
        }
    }
}

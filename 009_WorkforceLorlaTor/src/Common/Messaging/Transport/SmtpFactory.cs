using System;
using System.Net;
using System.Net.Mail;

namespace RENDALOR.Common.Messaging.Transport
{
    /// <summary>
    /// Creates the SMTP client for an SmtpConfiguration: its host and port, SSL when enabled, and
    /// credentials only when a user name is given.
    /// </summary>
    public static class SmtpFactory
    {
        public static SmtpClient Create(SmtpConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            var client = new SmtpClient(configuration.Hostname, configuration.Port);
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.EnableSsl = configuration.IsSSLEnabled;

            if (!String.IsNullOrEmpty(configuration.Username))
            {
                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(configuration.Username, configuration.Password);
            }

            return client;
        }
    }
}

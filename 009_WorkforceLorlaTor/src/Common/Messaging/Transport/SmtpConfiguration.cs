namespace RENDALOR.Common.Messaging.Transport
{
    /// <summary>
    /// The SMTP server that mail is sent through and the account used on it.
    /// </summary>
    public class SmtpConfiguration
    {
        public string Hostname { get; set; }

        public int Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool IsSSLEnabled { get; set; }
    }
}

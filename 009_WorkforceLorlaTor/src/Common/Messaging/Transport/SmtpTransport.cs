using System;
using System.Net.Mail;
using System.Text;
using Workforce.LorlaTor.Services.Rosters;

namespace RENDALOR.Common.Messaging.Transport
{
    /// <summary>
    /// Sends TransportDocuments as mail through the SMTP server of an SmtpConfiguration: from the
    /// given address under the sender's name, with replies going to the reply-to address (the from
    /// address when none is given). Each text of the document becomes one body of its mime type.
    /// </summary>
    public class SmtpTransport
    {
        private SmtpConfiguration m_configuration;
        private string m_fromAddress;
        private string m_replyToAddress;
        private string m_displayName;

        public SmtpTransport(string fromAddress, string replyToAddress, string displayName, SmtpConfiguration configuration)
        {
            if (String.IsNullOrEmpty(fromAddress)) throw new ArgumentNullException("fromAddress");
            if (configuration == null) throw new ArgumentNullException("configuration");

            m_fromAddress = fromAddress;
            m_replyToAddress = String.IsNullOrEmpty(replyToAddress) ? fromAddress : replyToAddress;
            m_displayName = displayName;
            m_configuration = configuration;
        }

        public void Send(SmtpTransportArgument argument, TransportDocument document)
        {
            if (argument == null) throw new ArgumentNullException("argument");
            if (document == null) throw new ArgumentNullException("document");

            using (var mail = new MailMessage(new MailAddress(m_fromAddress, m_displayName ?? String.Empty), new MailAddress(argument.ToAddress)))
            {
                mail.Subject = argument.Subject;
                mail.SubjectEncoding = Encoding.UTF8;
                mail.ReplyToList.Add(new MailAddress(m_replyToAddress));

                foreach (FormattedText text in document.FormattedText)
                {
                    mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(text.Text, Encoding.UTF8, text.MimeType));
                }

                using (SmtpClient client = SmtpFactory.Create(m_configuration))
                {
                    client.Send(mail);
                }
            }
        }
    }
}

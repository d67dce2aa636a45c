/*
 * Emails rosters to employees over SMTP from a configured from address, with a reply-to that falls
 * back to the from address. The constructor requires a configuration and a non-empty from address,
 * then builds the SMTP client. The per-employee Send takes the text/plain and text/html parts of
 * the export and passes them to the private SendEmail. That method builds the subject from the
 * cycle and week ending. The public SendEmail lets callers supply their own subject and leaves out
 * the HTML part when it is empty. Both send paths log a failure and rethrow it.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Text;
using RENDALOR.Common.Extensions;
using RENDALOR.Configuration;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Services.Rosters.Transport {
    public class SmtpTransport : ITransport {
        private static readonly ILog log = LogManager.GetLogger(typeof(SmtpTransport));
        private SmtpClient m_smtp;
        private String m_fromAddress;
        private String m_replyTo;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmtpTransport"/> class.
        /// </summary>
        public SmtpTransport(IConfiguration configuration) {
            if (configuration == null) throw new ArgumentNullException("configuration");

            m_fromAddress = configuration.GetString(SiteSettingConfigSwitches.EmailFromAddress, String.Empty);
            // The reply-to setting defaults to the from address when it is not configured.
            m_replyTo = configuration.GetString(SiteSettingConfigSwitches.EmailReplyToAddress, m_fromAddress);

            if (String.IsNullOrEmpty(m_fromAddress)) throw new InvalidOperationException("Email from address must be configured");

            m_smtp = SmtpFactory.Create(configuration);
        }

        /// <summary>
        /// Both parts are always added, even when empty. The subject uses the cycle's string value
        /// and the week ending's short date in the current culture.
        /// </summary>
        private void SendEmail(String plaintText, string htmlEmail, string emailAddress, DateTime weekEnding, RosterCycle cycle) {
            log.DebugFormat("Send email to {0}", emailAddress);

            using (var mail = new MailMessage(m_fromAddress, emailAddress)) {
                var encoding = new System.Text.UTF8Encoding();

                mail.AddPlaintextBody(plaintText, encoding);
                mail.AddHtmlBody(htmlEmail, encoding);

                // An empty configured reply-to still falls back to the from address here.
                mail.ReplyToList.Add(new MailAddress(String.IsNullOrEmpty(m_replyTo) ? m_fromAddress : m_replyTo));
                mail.Subject = String.Format(CultureInfo.InvariantCulture, "Roster for {0} Ending {1}", cycle.GetStringValue(), weekEnding.ToShortDateString());
                mail.SubjectEncoding = encoding;

                try {
                    m_smtp.Send(mail);
                    log.DebugFormat("Email sent to {0} successfully", emailAddress);
                } catch (Exception ex) {
                    log.Error(String.Format(CultureInfo.InvariantCulture, "Error during email send: {0}", ex.Message), ex);
                    log.DebugFormat("Failed to send email to {0}", emailAddress);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike the private overload, the subject is taken as given and the HTML part is added
        /// only when it is non-empty.
        /// </summary>
        public void SendEmail(string plaintText, string htmlEmail, string subject, string emailAddress) {
            log.DebugFormat("Send email to {0}", emailAddress);

            using (var mail = new MailMessage(m_fromAddress, emailAddress)) {
                var encoding = new System.Text.UTF8Encoding();

                mail.AddPlaintextBody(plaintText, encoding);

                if (!String.IsNullOrEmpty(htmlEmail)) {
                    mail.AddHtmlBody(htmlEmail, encoding);
                }

                mail.ReplyToList.Add(new MailAddress(String.IsNullOrEmpty(m_replyTo) ? m_fromAddress : m_replyTo));
                mail.Subject = subject;
                mail.SubjectEncoding = encoding;

                try {
                    m_smtp.Send(mail);
                    log.DebugFormat("Email sent to {0} successfully", emailAddress);
                } catch (Exception ex) {
                    log.Error(String.Format(CultureInfo.InvariantCulture, "Error during email send: {0}", ex.Message), ex);
                    log.DebugFormat("Failed to send email to {0}", emailAddress);
                    throw;
                }
            }
        }

        #region ITransport Members
        public bool CanSend(Employee employee) {
            // Requires a non-null employee, the CanReceiveEmail flag and a non-empty address that
            // also parses and passes IsValidEmailAddress.
            if (employee != null && employee.CanReceiveEmail && !String.IsNullOrEmpty(employee.Email)) {
                try {
                    var addr = new MailAddress(employee.Email);
                    if (addr.IsValidEmailAddress()) return true;
                } catch (FormatException formatExc) {
                    log.Warn(string.Format(CultureInfo.InvariantCulture, "Invalid email address format: {0}", formatExc.Message), formatExc);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the specified employee.
        /// </summary>
        /// <param name="weekending">The weekending.</param>
        /// <param name="cycle">The cycle.</param>
        /// <param name="employee">The employee.</param>
        /// <param name="data">The data.</param>
        public void Send(DateTime weekending, RosterCycle cycle, Employee employee, RosterExportData data) {
            String plaintextEmail = String.Empty;
            String htmlEmail = String.Empty;
            // A missing part becomes an empty string. An export with only HTML sends an empty
            // plain-text part alongside the HTML.
            FormattedText text = data.RetrieveFormattedText("text/plain");
            if (text != null) {
                plaintextEmail = text.Text;
            }
            text = data.RetrieveFormattedText("text/html");
            if (text != null) {
                htmlEmail = text.Text;
            }
            SendEmail(plaintextEmail, htmlEmail, employee.Email, weekending, cycle);
        }

        public void Send(DateTime weekending, RosterCycle cycle, RosterExportData data) {
        }
        #endregion
    }
}

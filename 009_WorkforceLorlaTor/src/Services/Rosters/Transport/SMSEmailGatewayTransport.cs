/*
 * Sends an employee's plain-text roster as an email to an SMS gateway, addressed to the employee's
 * mobile number at the configured domain. The constructor reads the from address, the domain and
 * an optional password, then builds the SMTP client. It throws if the from address or the domain
 * is empty. Only the per-employee Send is supported; the bulk overload throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Text;
using RENDALOR.Configuration;
using log4net;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport
{
    public class SMSEmailGatewayTransport : ITransport
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SMSEmailGatewayTransport));
        private string m_password = String.Empty;
        private string m_fromAddress = String.Empty;
        private string m_domain = String.Empty;
        private SmtpClient m_smtp = null;

        public SMSEmailGatewayTransport(IConfiguration configuration) {
            m_fromAddress = configuration.GetString(SiteSettingConfigSwitches.SmsEmailAddress, String.Empty);
            m_domain = configuration.GetString(SiteSettingConfigSwitches.SmsDomain, String.Empty);
            // The password may be empty. It only decides whether Send sets a subject.
            m_password = configuration.GetString(SiteSettingConfigSwitches.SmsPassword, String.Empty);

            if (String.IsNullOrEmpty(m_fromAddress)) throw new InvalidOperationException("SMS Email Address must be configured");
            if (String.IsNullOrEmpty(m_domain)) throw new InvalidOperationException("SMS Domain must be configured");

            m_smtp = SmtpFactory.Create(configuration);
        }

        /// <summary>
        /// Both the CanReceiveSms flag and a non-empty mobile number are required.
        /// </summary>
        public bool CanSend(Employee employee) {
            if (employee.CanReceiveSms) {
                if (!String.IsNullOrEmpty(employee.MobilePhone)) return true;
            }
            return false;
        }

        public void Send(DateTime weekending, RosterCycle cycle, Employee employee, RosterExportData data) {
            try {
                // Spaces are removed from the mobile number, so a number entered in groups becomes
                // one unbroken run of digits before the @ and the domain.
                string toAddress = employee.MobilePhone.StripChars(' ') + '@' + m_domain;
                using (var message = new MailMessage(m_fromAddress, toAddress)) {
                    var encoding = new ASCIIEncoding();
                    message.Body = data.RetrieveFormattedText("text/plain").Text;
                    message.IsBodyHtml = false;
                    // The body is encoded as ASCII, not UTF-8.
                    message.BodyEncoding = encoding;

                    // When a password is configured it is sent as the subject, wrapped in square
                    // brackets. With no password the subject is left unset.
                    if (!String.IsNullOrEmpty(m_password)) {
                        message.Subject = String.Format(CultureInfo.InvariantCulture, "[{0}]", m_password);
                    }
                    m_smtp.Send(message);
                }
            } catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw;
            }
        }


        public void Send(DateTime weekending, RosterCycle cycle, RosterExportData data) {
            throw new NotSupportedException();
        }
    }
}

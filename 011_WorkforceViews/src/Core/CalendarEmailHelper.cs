/*
 * Builds plain-text leave notification emails from employee leave audit entries and sends them
 * over SMTP when the site setting for leave emails is on. GenerateEmail turns one calendar change
 * into audit entries and tags each as recorded or removed. It then has GenerateLeaveEmail build
 * the documents and passes them to SendEmail. GenerateEmails builds approval or cancellation
 * messages in the same way but returns them to the caller unsent. Every document is addressed to
 * the employee, and none are built when the employee cannot receive email or has no address.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Workforce.LorlaTor.Core;
using log4net;
using Workforce.LorlaTor.Services;
using System.Data;
using System.Windows.Forms;
using System.IO;
using RENDALOR.Common.Messaging;
using RENDALOR.Common.Messaging.Transport;
using System.Net.Mail;
using RENDALOR.Configuration;

namespace Workforce.Views.Core
{
    public static class CalendarEmailHelper
    {
        /// <summary>
        /// Nothing is sent unless leave emails are enabled and an SMTP host is configured, but a
        /// missing from address throws before the host is checked. The one subject is used for
        /// every document in the list.
        /// </summary>
        public static void SendEmail(string subject, List<EmailDocument> emails)
        {
            IConfiguration configuration = IoC.Resolve<IConfiguration>();
            if (configuration.GetBoolean(SiteSettingConfigSwitches.LeaveEmailsEnabled))
            {
                SecurityUser currentUser = IoC.Resolve<SecurityUser>();
                string fromAddress = configuration.GetString(SiteSettingConfigSwitches.EmailFromAddress, "");

                if (String.IsNullOrEmpty(fromAddress)) throw new InvalidOperationException("Email from address must be configured");

                string replyToAddress = currentUser.Email;
                // Replies go to the current user when they have an address, otherwise to the
                // configured reply-to address, which may itself be empty.
                if (String.IsNullOrEmpty(replyToAddress)) replyToAddress = configuration.GetString(SiteSettingConfigSwitches.EmailReplyToAddress, "");

                SmtpConfiguration smtpConfiguration = new SmtpConfiguration();
                smtpConfiguration.Hostname = configuration.GetString(SiteSettingConfigSwitches.SmtpServer, string.Empty);
                if (!string.IsNullOrEmpty(smtpConfiguration.Hostname))
                {
                    // Port, credentials and SSL are read only once a host is known, with the port
                    // defaulting to 25 when unset.
                    smtpConfiguration.Port = configuration.GetInt(SiteSettingConfigSwitches.SmtpPort, 25);
                    smtpConfiguration.Username = configuration.GetString(SiteSettingConfigSwitches.SmtpUserName, string.Empty);
                    smtpConfiguration.Password = configuration.GetStringSecure(SiteSettingConfigSwitches.SmtpPassword, string.Empty);
                    smtpConfiguration.IsSSLEnabled = configuration.GetBoolean(SiteSettingConfigSwitches.EmailUseSSL, false);

                    SmtpClient s = SmtpFactory.Create(smtpConfiguration);
                    s.Dispose();

                    SmtpTransport sender = new SmtpTransport(fromAddress, replyToAddress, currentUser.UserName, smtpConfiguration);

                    // Each document goes out as its own send, addressed to its own recipient. With
                    // no catch here, an exception from one send stops the rest of the list.
                    foreach (EmailDocument document in emails)
                    {
                        SmtpTransportArgument arg = new SmtpTransportArgument();
                        arg.Subject = subject;
                        arg.ToAddress = document.Email;
                        sender.Send(arg, document.Document);
                    }
                }
            }
        }

        public static void GenerateEmail(Employee employee, CalendarEmployee calendarEmployee)
        {
            List<CalendarEmployee> list = new List<CalendarEmployee>();
            // The address check comes before the audit conversion, so an unreachable employee
            // costs no work. GenerateLeaveEmail repeats the same check.
            if (employee.CanReceiveEmail && !String.IsNullOrEmpty(employee.Email))
            {
                list.Add(calendarEmployee);
                IEnumerable<EmployeeLeaveAuditLog> logs = CalendarEmployee.ToAuditLog(list);

                foreach(EmployeeLeaveAuditLog log in logs)
                { 
                    // Each entry's audit type is overwritten from the calendar entry's day type. A
                    // leave day type yields the recorded wording and anything else the removed
                    // wording.
                    log.AuditRequestType = (calendarEmployee.NotAvailable.DayType.IsLeave ? LeaveRequestAuditType.LeaveChangeRecorded : LeaveRequestAuditType.LeaveChangeRemoved);
                }
                CalendarEmailHelper.SendEmail("Leave Changes", CalendarEmailHelper.GenerateLeaveEmail(employee, logs));
            }
        }

        public static List<EmailDocument> GenerateLeaveEmail(Employee employee, IEnumerable<EmployeeLeaveAuditLog> auditLog)
        {
            List<EmailDocument> documents = new List<EmailDocument>();
            if (employee.CanReceiveEmail && !String.IsNullOrEmpty(employee.Email))
            { 
                foreach (EmployeeLeaveAuditLog log in auditLog)
                {
                    TransportDocument document = new TransportDocument();
                    string reason = string.Empty;

                    // Types other than recorded or removed leave the reason empty, so the sentence
                    // ends with "has been ." and nothing before the full stop.
                    if (log.AuditRequestType == LeaveRequestAuditType.LeaveChangeRecorded)
                    {
                        reason = "recorded";
                    }
                    else if (log.AuditRequestType == LeaveRequestAuditType.LeaveChangeRemoved)
                    {
                        reason = "removed";
                    }

                    string emailBody = string.Empty;

                    // Both ends at hour zero are treated as whole days and shown as short dates
                    // without times. For example, a start and end both at midnight on the same day
                    // produce the single-date sentence.
                    if (log.FromDateTime.Hour == 0 && log.ToDateTime.Hour == 0)
                    {
                        // Only the day of year is compared here, so whole-day ranges that share it
                        // give the one-date wording.
                        if (log.FromDateTime.DayOfYear == log.ToDateTime.DayOfYear)
                        {
                            emailBody = string.Format("Your {0} for {1} has been {2}.", log.DayType, log.FromDateTime.ToShortDateString(), reason);
                        }
                        else
                        {
                            emailBody = string.Format("Your {0} for {1} to {2} has been {3}.", log.DayType, log.FromDateTime.ToShortDateString(), log.ToDateTime.ToShortDateString(), reason);
                        }
                    }
                    else
                    {
                        // When either end has a nonzero hour, the full date-time values are
                        // formatted, so the times appear in the message.
                        emailBody = string.Format("Your {0} for {1} to {2} has been {3}.", log.DayType, log.FromDateTime, log.ToDateTime, reason);
                    }

                    if(log.IsCertificateRequired)
                    {
                        // The certificate notice goes on its own line after the main sentence.
                        emailBody += '\n' + "A certificate is required for this leave";
                    }
                    
                    document.AddFormattedText(emailBody, "text/plain");
                    documents.Add(new EmailDocument(employee.Email, document));
                }
            }
            return documents;
        }



        /// <summary>
        /// The type argument fills the word after "has been", and the entry's comment is appended
        /// after the sentence. The reason word comes from RequestType rather than the
        /// AuditRequestType used by GenerateLeaveEmail.
        /// </summary>
        public static List<EmailDocument> GenerateEmails(string type, Employee employee, IEnumerable<EmployeeLeaveAuditLog> auditLog)
        {
            List<EmailDocument> documents = new List<EmailDocument>();
            
                if (employee.CanReceiveEmail && !String.IsNullOrEmpty(employee.Email))
                {
                    foreach (EmployeeLeaveAuditLog log in auditLog)
                    {
                        TransportDocument document = new TransportDocument();
                        string reason = string.Empty;

                        if (log.RequestType == LeaveRequestAuditType.LeaveRequestApproved)
                        {
                            reason = "approval";
                        }
                        else if (log.RequestType == LeaveRequestAuditType.LeaveRequestCancelled)
                        {
                            reason = "cancellation";
                        }

                        string emailBody = string.Empty;

                        if (log.FromDateTime.Hour == 0 && log.ToDateTime.Hour == 0)
                        {
                            if (log.FromDateTime.DayOfYear == log.ToDateTime.DayOfYear)
                            {
                                emailBody = string.Format("Your request for {0} of {1} on {2} has been {3}. {4}", reason, log.DayType, log.FromDateTime.ToShortDateString(), type, log.Comment);
                            }
                            else
                            {
                                emailBody = string.Format("Your request for {0} of {1} for {2} to {3} has been {4}. {5}", reason, log.DayType, log.FromDateTime.ToShortDateString(), log.ToDateTime.ToShortDateString(), type, log.Comment);
                            }
                        }
                        else
                        {
                            emailBody = string.Format("Your request for {0} of {1} for {2} to {3} has been {4}. {5}", reason, log.DayType, log.FromDateTime, log.ToDateTime, type, log.Comment);
                        }

                        document.AddFormattedText(emailBody, "text/plain");
                        documents.Add(new EmailDocument(employee.Email, document));
                    }
                }
            
            // The list is empty when the employee cannot receive email or the audit sequence is
            // empty.
            return documents;
        }
    }
}

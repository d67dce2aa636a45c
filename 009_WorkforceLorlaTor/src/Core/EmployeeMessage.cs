/*
 * A message sent from a user to employees (shown to them at the kiosks and point of sale). It is
 * saved as a draft, sent, and may later be retracted; a message with no expiry has
 * DateTime.MinValue as MessageExpiry.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeMessage
    {
        private List<EmployeeMessageRecipient> m_recipients = new List<EmployeeMessageRecipient>();

        public EmployeeMessage()
        {
            Subject = string.Empty;
            Body = string.Empty;
            Sender = new SecurityUser();
            Retractor = new SecurityUser();
        }

        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public EmployeeMessageType MessageType { get; set; }
        public EmployeeMessageImportance Importance { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime MessageDate { get; set; }
        public DateTime MessageExpiry { get; set; }
        public EmployeeMessageSentStatus SentStatus { get; set; }
        public SecurityUser Sender { get; set; }
        public SecurityUser Retractor { get; set; }
        public DateTime RetractedDate { get; set; }

        public IEnumerable<EmployeeMessageRecipient> Recipients
        {
            get { return m_recipients; }
            set { m_recipients = value == null ? new List<EmployeeMessageRecipient>() : new List<EmployeeMessageRecipient>(value); }
        }

        /// <summary>
        /// Adds a recipient; the readers pass null for a recipient they could not match to an
        /// employee, and that is left out.
        /// </summary>
        public void AddRecipient(EmployeeMessageRecipient recipient)
        {
            if (recipient != null)
                m_recipients.Add(recipient);
        }

        public void ClearRecipients()
        {
            m_recipients.Clear();
        }

        /// <summary>
        /// Keeps the message unsent, from the given user.
        /// </summary>
        public void Draft(SecurityUser user)
        {
            Sender = user;
            SentStatus = EmployeeMessageSentStatus.NotSent;
        }

        public void Send(SecurityUser user)
        {
            Sender = user;
            SentStatus = EmployeeMessageSentStatus.Sent;
        }

        public void Retract(SecurityUser user)
        {
            Retractor = user;
            RetractedDate = DateTime.Now;
            SentStatus = EmployeeMessageSentStatus.Retracted;
        }

        /// <summary>
        /// A new unsent message from the given user with this message's kind, importance, subject
        /// (marked "FW:") and text, and no recipients yet.
        /// </summary>
        public EmployeeMessage Forward(SecurityUser user)
        {
            EmployeeMessage result = new EmployeeMessage();
            result.GroupId = GroupId;
            result.MessageType = MessageType;
            result.Importance = Importance;
            result.Subject = "FW: " + Subject;
            result.Body = Body;
            result.MessageDate = DateTime.Now;
            result.Sender = user;
            result.SentStatus = EmployeeMessageSentStatus.NotSent;
            return result;
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}

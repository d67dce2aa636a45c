/*
 * Message sent to employees, with its per-recipient read state. It uses core enums for message
 * type, importance, sent status and read status.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.REST.DTO
{
    public class EmployeeMessageDTO
    {
        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public string MessageDate { get; set; }
        public EmployeeMessageType MessageType { get; set; }
        public EmployeeMessageImportance Importance { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public SecurityUserDTO Sender { get; set; }
        public string MessageExpiry { get; set; }
        public EmployeeMessageSentStatus SentStatus { get; set; }
        /// <summary>
        /// RetractedDate is a non-nullable DateTime while MessageDate and MessageExpiry are
        /// strings, so it can never be null; left unset, it holds default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime RetractedDate { get; set; }
        public SecurityUserDTO Retractor { get; set; }
        public List<EmployeeMessageRecipientDTO> Recipients { get; set; }
    }

    public class EmployeeMessageRecipientDTO
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public EmployeeMessageReadStatus Status { get; set; }
        public DateTime LastActionDate { get; set; }
        public int IgnoredCount { get; set; }
    }
}

/*
 * Declares saving, reading, retracting and deleting employee messages and their per-employee
 * recipient records. Message lists are scoped by group and optionally by employee.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeMessageManager
    {
        /// <summary>
        /// A recipient record is keyed by the pair of message id and employee id.
        /// </summary>
        EmployeeMessageRecipient RetrieveRecipientRecord(Guid messageId, Guid employeeId);
        IEnumerable<EmployeeMessageRecipient> RetrieveRecipients(Guid messageId);
        void DeleteMessage(EmployeeMessage message);
        bool EmployeeHasUnreadMessages(Guid employeeId, Guid groupId);
        EmployeeMessage RetrieveMessage(Guid messageId);
        Collection<EmployeeMessage> RetrieveMessageList(Guid groupId);
        Collection<EmployeeMessage> RetrieveMessageList(Guid employeeId, Guid groupId);
        /// <summary>
        /// Besides the full list for an employee, there are variants that exclude ignored messages
        /// or hold only unread ones. EmployeeHasUnreadMessages answers the unread question as a
        /// bool.
        /// </summary>
        Collection<EmployeeMessage> RetrieveMessageListWithoutIgnored(Guid employeeId, Guid groupId);
        Collection<EmployeeMessage> RetrieveUnreadMessageList(Guid employeeId, Guid groupId);
        void SaveMessage(EmployeeMessage message);
        void SaveRecipient(EmployeeMessage message, EmployeeMessageRecipient recipient);
        /// <summary>
        /// RetractMessage takes the acting SecurityUser with the message, while DeleteMessage takes
        /// only the message.
        /// </summary>
        void RetractMessage(SecurityUser user, EmployeeMessage message);
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the view required to create employee messages
    /// </summary>
    public interface IEmployeeMessageView : IDisposable
    {
        void AddRecipient(EmployeeMessageRecipient recipient);
        void AttachPresenter(EmployeeMessagePresenter presenter);
        void Clear();
        /// <summary>
        /// Detach the presenter
        /// </summary>
        void DetachPresenter();
        /// <summary>
        /// Displays an error message
        /// </summary>
        /// <param name="message">message</param>
        void DisplayError(string message);
        /// <summary>
        /// Gets/Sets the employee message importance
        /// </summary>
        EmployeeMessageImportance Importance
        {
            get;
            set;
        }
        /// <summary>
        /// Initialises the recipients from the supplied collection
        /// </summary>
        void InitialiseRecipientList(IEnumerable<EmployeeMessageRecipient> recipients);
        /// <summary>
        /// Gets/Sets the message to be sent
        /// </summary>
        string Message
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the date to send the message
        /// </summary>
        DateTime MessageDate
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the message expiry
        /// </summary>
        DateTime MessageExpiry
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the message type
        /// </summary>
        EmployeeMessageType MessageType
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the employee message recipients
        /// </summary>
        ReadOnlyCollection<EmployeeMessageRecipient> Recipients
        {
            get;
        }
        /// <summary>
        /// Gets/Sets the message subject
        /// </summary>
        string Subject
        {
            get;
            set;
        }
        /// <summary>
        /// Display the view
        /// </summary>
        /// <returns>OK CLICKED</returns>
        bool Display();
    }
}

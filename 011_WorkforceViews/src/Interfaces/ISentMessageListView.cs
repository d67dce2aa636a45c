/*
 * Declares the view contract for listing employee messages. A SentMessageListPresenter attaches
 * itself, adds messages and security users, sets the current user and administrator flag, and
 * turns edit, add and retract on or off. DetachPresenter is the release call paired with
 * AttachPresenter.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;



namespace Workforce.Views.Interfaces
{
    public interface ISentMessageListView : IDisposable
    {
        /// <summary>
        /// Takes the whole recipient sequence in one call, unlike messages and users, which are
        /// added one at a time.
        /// </summary>
        void SetRecipientList(IEnumerable<EmployeeMessageRecipient> recipients);
        void DisplayWarning(string text, string caption);
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool IsRetractEnabled { get; set; }
        void AddMessage(EmployeeMessage message);
        void AddSecurityUser(SecurityUser user);
        bool Administrator { get; set; }
        void AttachPresenter(SentMessageListPresenter presenter);
        void BeginUpdate();
        void ClearMessageList();
        SecurityUser CurrentUser { get; set; }
        void DetachPresenter();
        void EndUpdate();
        void Filter();
        /// <summary>
        /// A settable flag, so one view can be switched between sent and other messages without a
        /// second contract.
        /// </summary>
        bool IsDisplayingSentMessages { get; set; }
        bool IsUserSelectionVisible { get; set; }

        bool Display();
    }
}

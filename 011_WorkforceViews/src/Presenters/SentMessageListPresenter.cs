/*
 * Drives a list of employee messages for the logged-in security user. Display sets the permission
 * flags, loads the users and the group's messages, shows the view, and detaches in a finally
 * block. New, edit and forward each open a resolved EmployeeMessagePresenter and reload the list
 * only when it returns true. Delete and retract go straight to the message manager and reload
 * afterwards. Each of these actions is wrapped in BeginUpdate and EndUpdate. IsVisible decides
 * whether a message shows, based on its sent status, the administrator flag and the user selected
 * in the view.
 */
using System;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class SentMessageListPresenter : IDisposable
    {
        private IEmployeeMessageManager m_manager;
        private ISecurityUserManager m_userSecurityManager;
        private ISentMessageListView m_view;
        /// <summary>
        /// The logged-in user, resolved from the container. It is used as the sender, as the
        /// default selected user and when retracting.
        /// </summary>
        private SecurityUser m_user;
        private Guid m_groupId;
        /// <summary>
        /// False only when the GarlaZaMessageIntegration setting is on and no point-of-sale user
        /// was found. In that case NewMessage shows a warning instead of opening an editor.
        /// </summary>
        private bool mIsSuccessfullyIntegrated;
        private SecurityManager m_securityManager;

        public SentMessageListPresenter(ISentMessageListView view, IEmployeeMessageManager manager, ISecurityUserManager secManager, SecurityManager securityManager,
            IEmployeeManager employeeManager, IPointOfSaleUserManager pointOfSaleUserManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (manager == null) throw new ArgumentNullException("manager");
            if (secManager == null) throw new ArgumentNullException("secManager");

            m_view = view;
            m_manager = manager;
            m_userSecurityManager = secManager;
            m_securityManager = securityManager;
            m_user = IoC.Resolve<SecurityUser>();

            var config = IoC.Resolve<IConfiguration>();
            m_groupId = config.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            // Starts as true, so no point-of-sale link is needed when the integration setting is
            // off or missing, since it defaults to false.
            mIsSuccessfullyIntegrated = true;

            if (config.GetValue<bool>(SiteSettingConfigSwitches.GarlaZaMessageIntegration, false))
            {
                mIsSuccessfullyIntegrated = false;
                var pointOfSaleUser = pointOfSaleUserManager.Retrieve(m_user.PointOfSaleUser.Id );
                // A null result from Retrieve leaves the flag false for the lifetime of this
                // presenter.
                mIsSuccessfullyIntegrated = pointOfSaleUser != null;
            }
        }

        public void NewMessage()
        {
            // Only new messages are blocked here. Edit, forward, delete and retract do not check
            // the link.
            if (mIsSuccessfullyIntegrated == false)
            {
                m_view.DisplayWarning("User is required to be linked to a point of sale account", "No Point of Sale Account");
                return;
            }

            m_view.BeginUpdate();
            try
            {
                using (var pres = IoC.Resolve<EmployeeMessagePresenter>())
                {
                    // The sender is a clone of the current user, not m_user itself. The list is
                    // reloaded only when the message presenter returns true.
                    if(pres.Display(new EmployeeMessage { Sender = (SecurityUser)m_user.Clone()}))
                    {
                        InitialiseMessageList(true);
                    }
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void EditMessage(EmployeeMessage message)
        {
            m_view.BeginUpdate();
            try
            {
                using (var pres = IoC.Resolve<EmployeeMessagePresenter>())
                {
                    if (pres.Display(message))
                    {
                        InitialiseMessageList(true);
                    }
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void ForwardMessage(EmployeeMessage message)
        {
            m_view.BeginUpdate();
            try
            {
                // The forwarded message is built from the original for the current user, and
                // nothing is reloaded unless the message presenter returns true.
                EmployeeMessage forward = message.Forward(m_user);                

                using (var pres = IoC.Resolve<EmployeeMessagePresenter>())
                {
                    if (pres.Display(forward))
                        InitialiseMessageList(true);
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void DeleteMessage(EmployeeMessage message)
        {
            m_view.BeginUpdate();
            try
            {
                // If the manager throws, EndUpdate still runs but the list is not reloaded.
                m_manager.DeleteMessage(message);
                InitialiseMessageList(true);
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void RetractMessage(EmployeeMessage message)
        {
            m_view.BeginUpdate();
            try
            {
                m_manager.RetractMessage(m_user, message);                
                InitialiseMessageList(true);
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_view.BeginUpdate();
                try
                {
                    m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeMessagesAdd);
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeMessagesEdit);
                    // Retracting is allowed by the delete permission flag.
                    m_view.IsRetractEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeMessagesDelete);
                    
                    InitialiseUsers();
                    // false skips ClearMessageList on this first load. Later reloads pass true so
                    // existing rows are cleared before messages are added again.
                    InitialiseMessageList(false);
                }
                finally
                {
                    m_view.EndUpdate();
                }

                m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }

        public bool IsVisible(EmployeeMessage message)
        {
            bool isVisible;

            // The sent view shows Sent and Retracted messages, and the other view shows only
            // NotSent ones.
            if (m_view.IsDisplayingSentMessages)
                isVisible = message.SentStatus == EmployeeMessageSentStatus.Sent || message.SentStatus == EmployeeMessageSentStatus.Retracted;
            else
                isVisible = message.SentStatus == EmployeeMessageSentStatus.NotSent;

            if (isVisible)
            {
                // This parses as (NotSent || !Administrator) ? ... : .... Unsent messages, and
                // every message for a non-administrator, must come from the logged-in user. An
                // administrator viewing sent messages sees those of the user selected in the view.
                // For example, an administrator who selects user B sees B's sent messages but only
                // their own drafts.
                isVisible = message.SentStatus == EmployeeMessageSentStatus.NotSent || m_view.Administrator == false ? message.Sender.Id == m_user.Id : message.Sender.Id == m_view.CurrentUser.Id;
            }

            if (isVisible && message.SentStatus == EmployeeMessageSentStatus.Retracted)
            {
                // Retracted messages stay visible only to administrators.
                isVisible = m_view.Administrator;
            }

            return isVisible;
        }

        private void InitialiseUsers()
        {
            // A user is an administrator when their group is the admin group. This also decides
            // whether the user selector is shown.
            m_view.Administrator = m_user.Group.Id == SecurityGroup.AdminGroup.Id;
            var users = m_userSecurityManager.RetrieveList();
            foreach (var user in users)
            {
                m_view.AddSecurityUser(user);
            }

            m_view.CurrentUser = m_user;

            // If the view reports no current user after the assignment, a clone of the user is
            // added to its list and the assignment is repeated.
            if (m_view.CurrentUser == null)
            {
                m_view.AddSecurityUser((SecurityUser)m_user.Clone());
                m_view.CurrentUser = m_user;
            }

            m_view.IsDisplayingSentMessages = true;
            m_view.IsUserSelectionVisible = m_view.Administrator;
        }

        private void InitialiseMessageList(bool clearFirst)
        {
            if (clearFirst)
            {
                m_view.ClearMessageList();                
            }

            // Loads every message for the configured group. Filtering is then applied by the
            // view's Filter call.
            var messages = m_manager.RetrieveMessageList(m_groupId);
            foreach (var msg in messages)
            {
                m_view.AddMessage(msg);
            }

            m_view.Filter();
        }

        public void SelectMessage(EmployeeMessage message)
        {
            // A null selection leaves the recipient list as it was.
            if (message != null)
            {
                var recipients = m_manager.RetrieveRecipients(message.Id);
                m_view.SetRecipientList(recipients);
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

/*
 * Drives the security administration screen. Display attaches the presenter to the view, sets the
 * add, edit and delete buttons from the current user's SecurityFlag permissions, loads the group
 * list with row 0 selected, then shows the view and detaches again in a finally block. The public
 * DisplayUsers, ToggleDisplayAll and UpdateStatus methods reload one group's users sorted by name
 * and refresh a users-and-groups count line. m_group and m_users hold the last lists handed to the
 * view, and mDisplayAll is passed into every user query. IsLocked reports which group and which
 * user are treated as protected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class SystemSecurityPresenter : IDisposable
    {
        /// <summary>
        /// Passed as the second argument of RetrieveInGroup; starts false and only ToggleDisplayAll
        /// flips it.
        /// </summary>
        bool mDisplayAll;
        private ISystemSecurityView m_view;
        private ISecurityUserManager m_userMgr;
        private List<SecurityUser> m_users;
        private Collection<SecurityGroup> m_group;
        private ISecurityGroupManager m_grpMgr;
        private SecurityManager m_securityManager;

        public SystemSecurityPresenter(ISystemSecurityView view, ISecurityUserManager secUsrMgr, ISecurityGroupManager secGrpMgr, SecurityManager securityManager)
        {
            m_view = view;
            m_userMgr = secUsrMgr;
            m_grpMgr = secGrpMgr;
            m_securityManager = securityManager;
        }

        public void Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.SecurityAdd);
                m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.SecurityEdit);
                m_view.IsDeleteEnabled = m_securityManager.HasAccessTo(SecurityFlag.SecurityDelete);

                DisplayUserGroup(0);
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }            
        }

        public void ToggleDisplayAll()
        {
            mDisplayAll = !mDisplayAll;
            // Only the selected group's users are reloaded, with row 0 selected; with no group
            // selected, the new flag takes effect on the next DisplayUsers call.
            SecurityGroup g = m_view.SelectedGroup();
            if (g != null)
            {
                DisplayUsers(g, 0);
            }
        }

        public void UpdateStatus()
        {
            int groupCount = m_grpMgr.CountNumberOfGroups();
            int userCount = m_grpMgr.CountNumberOfUsers();

            // For 12 users in 3 groups the status reads "12 users in 3 groups".
            m_view.Status = string.Format("{0} users in {1} groups", userCount, groupCount);
        }

        public void DisplayUserGroup(int index)
        {
            UpdateStatus();
            m_group = m_grpMgr.RetrieveList();
            m_view.LoadUserGroup(m_group, index);
        }

        public void DisplayUsers(SecurityGroup g, int index)
        {
            if (g != null)
            {
                UpdateStatus();
                // Users are copied into a new list sorted by UserName before reaching the view, so
                // the index passed to LoadUser refers to that order.
                m_users = new List<SecurityUser>(m_userMgr.RetrieveInGroup(g.Id, mDisplayAll).OrderBy(o => o.UserName));
                m_view.LoadUser(m_users, index);
            }
        }

        public bool IsLocked(SecurityGroup group)
        {
            // A null group counts as locked; otherwise only the admin group is locked.
            if(group != null )
                return group.Id == SecurityGroup.AdminGroup.Id;
            return true;
        }

        public bool IsLocked(SecurityUser user)
        {
            // Names are compared case-insensitively, so any casing of the support user's name
            // counts as locked; a null user also counts as locked.
            if(user != null )
                return user.UserName.ToLowerInvariant() == SecurityUser.SupportUser.UserName.ToLowerInvariant();
            return true;
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

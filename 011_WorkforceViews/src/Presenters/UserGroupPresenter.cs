/*
 * Adds, edits and deletes security groups, each made of a description and an access key byte array
 * read from and written to the view. Add and Edit attach the presenter, show the view in a loop
 * that repeats while a duplicate description is entered, and detach in a finally block. After the
 * group that the logged-in user belongs to is edited, Edit rebuilds the SecurityManager user token
 * from the view's new key, user Id and user name.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class UserGroupPresenter : IDisposable
    {
        private ISecurityGroupManager m_mgr;
        private IUserGroupView m_view;
        private SecurityUser m_user;
        private SecurityManager m_securityManager;

        public UserGroupPresenter(IUserGroupView view, ISecurityGroupManager grpMgr, SecurityUser user, SecurityManager securityManager)
        {
            // Each of the four arguments is required.
            AssertNull(view, "view");
            m_view = view;

            AssertNull(grpMgr, "grpMgr");
            m_mgr = grpMgr;

            AssertNull(user, "user");
            m_user = user;

            AssertNull(securityManager, "securityManager");
            m_securityManager = securityManager;
        }

        /// <summary>
        /// Throws ArgumentNullException with the given name when checkValue is null.
        /// </summary>
        private void AssertNull(object checkValue, string name)
        {
            if(checkValue == null)
                throw new ArgumentNullException(name);
        }

        public bool HasChildren(Guid groupId)
        {
            // True when the group has at least one user.
            return m_mgr.CountNumberOfUsers(groupId) != 0;
        }

        public bool Add()
        {
            var add = false;
            m_view.AttachPresenter(this);

            try
            {
                m_view.Description = string.Empty;
                // A new group starts with an empty description and a new 128-byte key array.
                m_view.SetAccessKey(new byte[128]);

                // Repeats until a group is created or Display returns false; a duplicate
                // description shows a warning and the form again. The method returns whether a
                // group was created.
                while (!add && m_view.Display())
                {
                    SecurityGroup grp = GetValues();

                    if (!m_mgr.Exists(grp.Description))
                    {
                        m_mgr.Create(grp);
                        add = true;
                    }
                    else
                    {
                        ShowGroupExistsError(grp.Description);
                    }
                }
            }
            finally
            {
                m_view.RemovePresenter();
            }

            return add;
        }

        public void Edit(SecurityGroup grp)
        {
            if (grp != null)
            {
                m_view.AttachPresenter(this);
                try
                {
                    m_view.SetAccessKey(grp.AccessKey);
                    m_view.Description = grp.Description;
                    // Either flag enables editing. Without one, the loop below exits after the
                    // first Display and saves nothing.
                    var isAdminAccess = m_securityManager.HasAccessToAny(new []{SecurityFlag.SecurityEdit, SecurityFlag.SecurityAdd});
                    m_view.IsEditEnabled = isAdminAccess;

                    while (m_view.Display())
                    {
                        if(isAdminAccess) 
                        {
                            SecurityGroup newGroup = GetValues();

                            // Saving is allowed when the description is unchanged or the new one
                            // is not taken. Renaming to another group's name shows the warning,
                            // and the continue shows the form again.
                            if (grp.Description == m_view.Description || !m_mgr.Exists(newGroup.Description))
                            {
                                m_mgr.Update(grp.Id, newGroup);
                                // The token is rebuilt only when this presenter's user is the
                                // logged-in user, is not the support user, and belongs to the
                                // edited group.
                                if (m_user.Id != SecurityUser.SupportUser.Id && m_user.Id == m_securityManager.UserToken.Id && grp.Id == m_user.Group.Id)
                                {
                                    m_securityManager.SetUserToken(new UserToken(m_view.GetAccessKey(), m_user.Id, m_user.UserName));
                                }
                            }
                            else
                            {
                                ShowGroupExistsError(newGroup.Description);
                                continue;
                            }
                        }
                        break;
                    }
                }
                finally
                {
                    m_view.RemovePresenter();
                }
            }
        }

        private void ShowGroupExistsError(string groupName)
        {
            System.Windows.Forms.MessageBox.Show(string.Format("Group with name {0} already exists", groupName), "Already exists", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        public void Delete(SecurityGroup g)
        {
            if (g != null)
            {
                m_mgr.Delete(g.Id);
            }
        }

        public SecurityGroup GetValues()
        {
            return new SecurityGroup { Description = m_view.Description, AccessKey = m_view.GetAccessKey() };
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

/*
 * Runs the add, edit and delete flow for one security user. Add and Edit attach the presenter to
 * the view, fill it between BeginUpdate and EndUpdate with the point-of-sale user list, the group
 * combo, flags, e-mail and area lists, show it, call Save when Display returns true, and detach in
 * a finally block. The department and notification lists live in m_currentSelection and
 * m_currentNotificationAreas. Edit fills these lists, and SelectAreas and SelectNotificationAreas
 * replace them. Save writes them back inside one transaction scope after creating or updating the
 * user from GetValues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using RENDALOR.Security;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using System.Windows.Forms;

namespace Workforce.Views.Presenters
{
    public class UserDetailsPresenter : IDisposable
    {
        private SecurityUser m_user;
        private IUserDetailView m_view;
        private ISecurityUserManager m_mgr;
        private IAreaManager a_mgr;
        private ISecurityGroupManager g_mgr;
        private IEmployeeManager e_mngr;
        private SecurityManager m_securityManager;
        private IPointOfSaleUserManager mPointOfSaleUserManager;
        private IConfiguration m_configuration;
        /// <summary>
        /// Set by BeginUpdate and cleared by EndUpdate; Save does nothing while it is true.
        /// </summary>
        private bool m_updating;
        /// <summary>
        /// Takes the SiteId of the first site PopulateSiteFilter finds and keeps it once it is set.
        /// </summary>
        private Guid m_siteId = Guid.Empty;
        /// <summary>
        /// Holds area Ids, not Area objects. RetrieveAreas hands out this same list, so callers see
        /// any later changes to it.
        /// </summary>
        private List<Guid> m_currentSelection = new List<Guid>();
        /// <summary>
        /// Holds whole Area objects, which Save passes to SetUserNotificationAreas as they are.
        /// </summary>
        private List<Area> m_currentNotificationAreas = new List<Area>();

        public UserDetailsPresenter(IUserDetailView view, IConfiguration configuration, ISecurityUserManager userManager, IAreaManager areaManager,
            ISecurityGroupManager securityGroupManager, IEmployeeManager employeeManager, SecurityManager securityManager, IPointOfSaleUserManager pointOfSaleUserManager)
        {
            // Every dependency is required, and each null argument throws ArgumentNullException
            // with that argument's name.
            if (view == null)
                throw new ArgumentNullException("view");
            m_view = view;

            if (userManager == null)
                throw new ArgumentNullException("userManager");
            m_mgr = userManager;

            if (areaManager == null)
                throw new ArgumentNullException("areaManager");
            a_mgr = areaManager;

            if (securityGroupManager == null)
                throw new ArgumentNullException("securityGroupManager");
            g_mgr = securityGroupManager;

            if (configuration == null)
                throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");
            e_mngr = employeeManager;

            if (securityManager == null)
                throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;

            if (pointOfSaleUserManager == null)
                throw new ArgumentNullException("pointOfSaleUserManager");
            mPointOfSaleUserManager = pointOfSaleUserManager;
        }

        public void BeginUpdate()
        {
            m_updating = true;
        }

        public void EndUpdate()
        {
            m_updating = false;
        }

        public bool IsNewUser
        {
            // Depends on m_user, which only Add or Edit sets; a user built by Add has an empty Id.
            get { return m_user.Id == Guid.Empty;}
        }

        public SecurityUser GetValues()
        {
            SecurityUser u = new SecurityUser();
            u.UserName = m_view.UserName;
            // A blank password field keeps m_user's stored value. Otherwise the typed text is
            // passed with SecurityUser.PasswordSalt through StringUtilities.MD5.
            if (!string.IsNullOrEmpty(m_view.Password))
                u.Password = StringUtilities.MD5(m_view.Password, SecurityUser.PasswordSalt);
            else
                u.Password = m_user.Password;
            // Only the selected group's Id is copied onto the new user's Group.
            u.Group.Id = m_view.Group.Id;
            u.AreaSecurity = m_view.AreaSecurity;
            u.PointOfSaleUser = (PointOfSaleUser)m_view.PointOfSaleUser.Clone();
            u.IsActive = m_view.IsActive;
            u.Email = m_view.Email;
            return u;
        }

        public void Add(SecurityGroup forGroup)
        {
            m_view.AttachPresenter(this);
            try
            {
                // A null group does nothing beyond attaching and detaching the presenter.
                if (forGroup != null)
                {
                    BeginUpdate();

                    // Starts from a fresh active user and empties both area lists, so nothing
                    // carries over from an earlier Add or Edit.
                    m_user = new SecurityUser();
                    m_user.IsActive = true;
                    m_currentSelection.Clear();
                    m_currentNotificationAreas.Clear();

                    PopulateUsers();
                    PopulateSiteFilter(Guid.Empty);
                    SetupViewComboBoxes();
                    m_view.SelectGroup(forGroup.Id);
                    m_view.IsActive = m_user.IsActive;
                    m_view.AreaNotification = false;
                    m_view.AreaSecurity = false;
                    m_view.Caption = "Add User";

                    EndUpdate();

                    // Save runs only when Display returns true; any other result discards the
                    // entries.
                    if (m_view.Display())
                    {
                        Save();
                    }
                }
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public IEnumerable<Guid> RetrieveAreas()
        {
            return m_currentSelection;
        }

        public IEnumerable<Area> RetrieveNotificationAreas()
        {
            return m_currentNotificationAreas;
        }

        private void ShowUserNameExistsError(string userName)
        {
            MessageBox.Show(string.Format("A user with the name {0} already exists.", userName), "Already exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Edit(SecurityUser user)
        {
            m_view.AttachPresenter(this);
            try
            {
                if (user != null)
                {
                    BeginUpdate();
                    m_user = user;
                    m_view.Caption = "Edit User";
                    // Either the SecurityAdd or the SecurityEdit flag enables editing.
                    m_view.IsEditEnabled = m_securityManager.HasAccessToAny(new int[] { SecurityFlag.SecurityAdd, SecurityFlag.SecurityEdit});

                    // The support user is refused with a warning before anything is loaded, and
                    // the form is not shown.
                    if (user.UserName == SecurityUser.SupportUser.UserName)
                    {
                        MessageBox.Show("Unable to edit the details for the support user", "Cannot modify user", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    PopulateSiteFilter(Guid.Empty);
                    // Passing the linked point-of-sale user keeps that user in the list and
                    // selected.
                    PopulateUsers(user.PointOfSaleUser);
                    m_view.SetEditDisplay();
                    SetupViewComboBoxes();

                    m_view.Group = user.Group;
                    m_view.AreaSecurity = user.AreaSecurity;
                    m_view.UserName = user.UserName;
                    m_view.IsActive = user.IsActive;
                    m_view.Email = user.Email;

                    // Cleared first and set true further down only if the user has at least one
                    // notification area.
                    m_view.AreaNotification = false;

                    // Retrieve currently allocated departments
                    m_currentSelection.Clear();
                    // Department Ids are loaded only when area security is on. Otherwise the list
                    // stays empty, and a later Save removes every department link unless
                    // SelectAreas fills the list.
                    if (user.AreaSecurity)
                    {
                        m_currentSelection.AddRange(m_mgr.RetrieveUserDepartments(m_user.Id));
                    }

                    m_currentNotificationAreas.Clear();
                    m_currentNotificationAreas.AddRange(m_mgr.RetrieveUserNotificationAreas(m_user.Id));
                    m_view.AreaNotification = m_currentNotificationAreas.Any();

                    EndUpdate();

                    if (m_view.Display())
                    {
                        Save();
                    }
                }
            }
            finally
            {
                m_view.RemovePresenter();
            }            
        }

        /// <summary>
        /// Add available Groups to the group combo box on the view
        /// </summary>
        private void SetupViewComboBoxes()
        {
            Collection<SecurityGroup> grps = g_mgr.RetrieveList();
            // Add groups
            m_view.FillGroupCombo(grps);
        }

        private void PopulateUsers(PointOfSaleUser selected)
        {
            // Index 0 is always a "None" entry with an empty Id, and SetUserList selects it when
            // selectedId stays empty.
            List<PointOfSaleUser> users = mPointOfSaleUserManager.RetrieveUnlinkedToSecurityUserList().ToList();
            users.Insert(0, new PointOfSaleUser { Id = Guid.Empty, ShortName = "None" });            
            Guid selectedId = Guid.Empty;
            PointOfSaleUser posUser;
            if (selected != null)
            {
                // A linked user is fetched by Id, inserted at index 1 right after None, and
                // selected. For example, editing a user linked to point-of-sale user X gives None,
                // X, then the unlinked users, with X selected.
                if (selected.Id != Guid.Empty)
                {
                    posUser = mPointOfSaleUserManager.Retrieve(selected.Id);
                    users.Insert(1, posUser);
                    selectedId = selected.Id;
                }
            }

            m_view.SetUserList(users, selectedId);
        }

        private void PopulateUsers()
        {
            PopulateUsers(null);
        }

        public void SelectAreas(IEnumerable<Area> newSelection)
        {
            // Replaces the whole selection and keeps only each area's Id.
            m_currentSelection.Clear();

            foreach (Area a in newSelection)
            {
                m_currentSelection.Add(a.Id);
            }
        }

        public void SelectNotificationAreas(IEnumerable<Area> newSelection)
        {
            // Replaces the whole list and keeps the Area objects themselves.
            m_currentNotificationAreas.Clear();

            foreach (Area a in newSelection)
            {
                m_currentNotificationAreas.Add(a);
            }
        }

        /// <summary>
        /// Save the current changes to the database
        /// </summary>
        private void Save()
        {
            // Nothing is written while an update cycle is open.
            if (!m_updating)
            {
                bool exists = false;
                using (var mgr = TransactionScopeBuilder.CreateDefault())
                {
                    SecurityUser user = GetValues();

                    // The name is checked for a clash only when it differs from the name m_user
                    // already holds, so keeping the same name on edit never triggers the check.
                    if (user.UserName != m_user.UserName)
                    {
                        exists = m_mgr.Exists(user.UserName);    
                    }

                    if (exists)
                    {
                        ShowUserNameExistsError(user.UserName);
                    }
                    else
                    {
                        // An empty Id means the user came from Add. m_user is replaced by the new
                        // values before Create, so the department and notification steps below use
                        // that object's Id.
                        if (m_user.Id == Guid.Empty)
                        {
                            m_user = user;
                            m_mgr.Create(m_user);
                        }
                        else
                        {
                            m_mgr.Update(m_user.Id, user);
                        }

                        // Department links are rewritten in full: all are removed, then one
                        // AddUserDepartment call is made for each Id in m_currentSelection.
                        m_mgr.RemoveUserDepartments(m_user.Id);

                        foreach (var areaId in m_currentSelection)
                        {
                            m_mgr.AddUserDepartment(m_user.Id, areaId);
                        }

                        m_mgr.SetUserNotificationAreas(m_user.Id, m_currentNotificationAreas);
                    }

                    // Complete is also reached on the clash path, where nothing was written.
                    mgr.Complete();
                }                
                // On a name clash the form is shown again, and Save is retried each time the user
                // confirms. This repeats until a free name is given or Display returns false.
                if (exists && m_view.Display())
                {
                    Save();
                }
            }
        }

        public void Delete(SecurityUser user)
        {
            if (user != null)
            {
                // The support user and users with approved leave requests are refused with a
                // warning. Any other user is deleted directly, with no transaction scope opened
                // here.
                if(user.UserName == SecurityUser.SupportUser.UserName)
                {
                    MessageBox.Show("Unable to delete the support user", "Cannot delete user", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (m_mgr.HasApprovedLeaveRequests(user.Id))
                {
                    MessageBox.Show("User has approved employee leave requests and cannot be deleted.", "Cannot delete user", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                m_mgr.Delete(user.Id);
            }
        }

        private void PopulateSiteFilter(Guid siteId)
        {
            // Reads the sites of the configured group; the loop keeps the first site's SiteId and
            // leaves m_siteId unchanged once it is set.
            var sites = a_mgr.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));

            foreach (Area a in sites)
            {
                if (m_siteId == Guid.Empty)
                    m_siteId = a.SiteId;
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

/*
 * Runs the login dialog. Login restores the last username from a per-user registry key, fills the
 * group list with the last used group preselected, and shows the view, which calls AttemptLogin,
 * ChangeGroup and Reload while it is open. ChangeGroup reads the chosen group's security setting.
 * When security is off, AttemptLogin ignores the entered credentials and loads the support user.
 * After the dialog closes, a successful login saves the username and group to the registry and
 * returns the group id; a failed one returns Guid.Empty.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Microsoft.Win32;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;

namespace Workforce.Views.Presenters
{
	/// <summary>
	/// The Login Presenter manages the management of the single user login view.
	/// </summary>
	public class LoginPresenter : IDisposable
  {
    private IAreaManager m_areaManager;
    private ISecurityUserManager m_securityManager;   // Security User Manager to service the presenter
    private ILoginView m_view;              // View to manage
    /// <summary>
    /// Only ever set to true, by a successful AttemptLogin. Login reads it after the dialog closes.
    /// </summary>
    private bool m_success;
    /// <summary>
    /// Reset to 0 at the start of each Login and incremented by every AttemptLogin, whether it
    /// succeeds or not.
    /// </summary>
    private int m_loginCount;
    private Area m_group;
    private SecurityUser m_loggedUser;
    /// <summary>
    /// False until ChangeGroup runs. ChangeGroup turns it on when no group or an empty group id is
    /// given.
    /// </summary>
    private bool m_securityEnabled;

		/// <summary>
		/// Initializes a new instance of the LoginPresenter class.
		/// </summary>
    /// <param name="view">The view the presenter is to manage.</param>
		/// <param name="securityManager">The security manager to service it.</param>
    /// <param name="areaManager">The area manager to service it.</param>
    public LoginPresenter(ILoginView view, ISecurityUserManager securityManager, IAreaManager areaManager)
		{
      if (view == null) throw new ArgumentNullException("view");
      m_view = view;
      if (securityManager == null) throw new ArgumentNullException("securityManager");
      m_securityManager = securityManager;
      if (areaManager == null) throw new ArgumentNullException("areaManager");
      m_areaManager = areaManager;
    }

    /// <summary>
    /// Retrieve the number of times login has been attempted.
    /// </summary>
    public int LoginCount
    {
      get
      {
        return m_loginCount;
      }
    }

    /// <summary>
    /// Access the Support Login switch
    /// </summary>
    public bool IsSupportLoginEnabled
    {
      get
      {
        return m_securityManager.IsSupportLoginEnabled;
      }
      set
      {
        m_securityManager.IsSupportLoginEnabled = value;
      }
    }

    /// <summary>
    /// Access the Connected User to view connection properties.
    /// </summary>
    public SecurityUser ConnectedUser
    {
      get
      {
        // Returns a clone, so callers cannot change the user held here. It is null when no user
        // has been retrieved.
        if (m_loggedUser == null)
          return null;
        else
          return (SecurityUser)m_loggedUser.Clone();
      }
    }

    private void SaveLastUserName(string lastUsername)
    {
      string regKey = "Software\\LorlaTor\\KioskMgr";
      // The key is opened for writing and created when absent, so the first save also works when
      // no settings are stored.
      RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey, true);
      if (rk == null)
      {
        rk = Registry.CurrentUser.CreateSubKey(regKey);
      }

      rk.SetValue("LastUsername", lastUsername);
      rk.Close();
    }

    private string ReadLastUsername()
    {
      string regKey = "Software\\LorlaTor\\KioskMgr";
      using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey, false))
      if (rk == null)
      {
        // A missing key or value yields an empty string, which leaves the username blank in the
        // view.
        return string.Empty;
      }
      else
      {
        return (rk.GetValue("LastUsername", string.Empty)).ToString();
      }
    }

    private void SetLastGroup(Guid groupId)
    {
      string regKey = "Software\\LorlaTor\\KioskMgr";
      RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey, true);
      if (rk == null)
      {
        rk = Registry.CurrentUser.CreateSubKey(regKey);
      }
      // The group id is stored in its 16-byte binary form, and ReadLastGroup rebuilds the Guid
      // from those bytes.
      rk.SetValue("LastGroup", groupId.ToByteArray(), RegistryValueKind.Binary);
      rk.Close();
    }

    private Guid ReadLastGroup()
    {
      string regKey = "Software\\LorlaTor\\KioskMgr";
      using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey, false))
      if (rk == null)
      {
        return Guid.Empty;
      }
      else
      {
        // A missing value gives Guid.Empty, which AddGroups treats as having no stored group.
        Byte[] data = (Byte[])rk.GetValue("LastGroup");
        if (data != null)
          return new Guid(data);
        else
          return Guid.Empty;
      }
    }

    /// <summary>
    /// Attempt to log the given Username and Password.
    /// </summary>
    public bool AttemptLogin(string username, string password)
    {
      m_loginCount++;

      if (m_securityEnabled)
        m_loggedUser = m_securityManager.Retrieve(username, password);
      else
        m_loggedUser = m_securityManager.Retrieve(SecurityUser.SupportUser.Id);

      // A user that is found but inactive counts as a failed login.
      if (m_loggedUser!=null && m_loggedUser.IsActive)
      {
        m_success = true;
        return true;
      }
      else
        return false;
    }

    private void AddGroups()
    {
      Guid lastGroup = ReadLastGroup();
      Collection<Area> groups = m_areaManager.RetrieveGroupList();
      foreach (Area area in groups)
      {
        // With no stored group, the first group returned is marked selected. Otherwise only the
        // group matching the stored id is marked, and none is marked if that id is not in the
        // list.
        if (lastGroup == Guid.Empty)
          lastGroup = area.Id;

        m_view.AddGroup(area, area.Id == lastGroup);
      }      
    }


    public void ChangeGroup(Area group)
    {
      m_group = group;
      if (m_group != null && m_group.Id != Guid.Empty)
      {
        // Security is read from the chosen group's own configuration and defaults to enabled when
        // the setting is absent.
        WorkforceDatabaseConfiguration config = new WorkforceDatabaseConfiguration(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString, m_group.Id);
        m_securityEnabled = config.GetBoolean(SiteSettingConfigSwitches.IsSecurityEnabled, true);
      }
      else
      {
        m_securityEnabled = true;
      }
      m_view.IsSecurityEnabled = m_securityEnabled;
    }

    public void Reload()
    {
      (m_areaManager as BaseDBManager).ConnectionString = RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString;
      (m_securityManager as BaseDBManager).ConnectionString = RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString;

      m_view.ClearGroups();
      AddGroups();
    }


    /// <summary>
    /// Perform the login.
    /// </summary>
    public Guid Login()
    {
      // Clears the attempt count, so LoginCount reflects only this dialog session.
      m_loginCount = 0;
      m_view.Username = ReadLastUsername();
      m_view.AttachPresenter(this);
      try
      {
        AddGroups();
        m_view.Display();
      }
      finally
      {
        m_view.RemovePresenter();
      }
      if (m_success)
      {
        SaveLastUserName(m_view.Username);
        // With no group chosen, an empty id is stored and returned.
        Guid groupId = m_group != null ? m_group.Id : Guid.Empty;
        SetLastGroup(groupId);
 
        return groupId;
      }
      else
        return Guid.Empty;
    }       


    /// <summary>
    /// Perform cleanup.
    /// </summary>
    public void Dispose()
    {
      m_view.Dispose();
    }
	}
}

/*
 * Lets a user's password be reset through a view. Edit shows the username and an empty password
 * field while the view is attached to this presenter. Save passes the user's Id and an MD5 hash of
 * the new password, salted with SecurityUser.PasswordSalt, to the user manager's Update.
 */
using System;

namespace Workforce.Views.Presenters
{
	public class UserPasswordEditorPresenter : IDisposable
	{
		Workforce.LorlaTor.Services.Interfaces.ISecurityUserManager m_userManager;
		Workforce.Views.Interfaces.IUserPasswordEditorView m_view;
		Workforce.LorlaTor.Core.SecurityUser m_user;

		public UserPasswordEditorPresenter(Workforce.Views.Interfaces.IUserPasswordEditorView view, Workforce.LorlaTor.Core.SecurityUser user, Workforce.LorlaTor.Services.Interfaces.ISecurityUserManager userManager)
		{
			if (view == null) throw new ArgumentNullException("view");
			m_view = view;
			if (user == null) throw new ArgumentNullException("user");
			m_user = user;
			if (userManager == null) throw new ArgumentNullException("userManager");
			m_userManager = userManager;
		}

		public void Edit()
		{
			// The presenter is attached only while Display runs, and the finally block detaches it
			// even when Display throws.
			m_view.AttachPresenter(this);
			try
			{
				m_view.Username = m_user.UserName;
				// The password field always starts empty and never shows any stored value.
				m_view.Password = string.Empty;
				m_view.Display();
			}
			finally
			{
				m_view.RemovePresenter();
			}
		}

		public void Save(string password)
		{
			// Only the salted hash goes to Update; this method never hands the plain password to
			// the manager.
			m_userManager.Update(m_user.Id, Workforce.LorlaTor.Core.StringUtilities.MD5(password, Workforce.LorlaTor.Core.SecurityUser.PasswordSalt));
		}

		#region IDisposable Members

		public void Dispose()
		{

			m_view.Dispose();
		}

		#endregion
	}
}

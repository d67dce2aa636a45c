/*
 * Lists the employee visas for one group, read from configuration, and saves edited visas back to
 * that group. Display sets the add, delete and edit switches from the current user's security
 * flags, fills the list, then shows the view while it is attached to this presenter. Save stamps
 * the visa with the configured group Id before persisting it, then reloads the list so the change
 * appears.
 */
using System;

using RENDALOR.Configuration;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class VisaEditorPresenter : IDisposable
	{
		private IVisaEditorListView mView = null;

		private IEmployeeVisaManager mVisaManager = null;
		private IConfiguration mConfiguration = null;
		private SecurityManager mSecurityManager = null;

		public VisaEditorPresenter(IVisaEditorListView view, IConfiguration configuration, IEmployeeVisaManager visaManager, SecurityManager securityManager)
		{
			mView = view;
			mVisaManager = visaManager;
			mConfiguration = configuration;
			mSecurityManager = securityManager;
		}

		/// <summary>
		/// Read from configuration on every use rather than cached, so the fetch and Save use
		/// whatever value is current.
		/// </summary>
		private Guid GroupId
		{
			get { return mConfiguration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId); }
		}

		private void DisplayItems()
		{
			System.Collections.Generic.IEnumerable<EmployeeVisa> visaList = mVisaManager.RetrieveList(GroupId);

			// The finally block still calls EndUpdate when clearing or adding a visa throws.
			mView.BeginUpdate();
			try
			{
				mView.ClearView();
				foreach( var visa in visaList)
				{
					mView.AddVisa(visa);
				}
			}
			finally
			{
				mView.EndUpdate();
			}
		}

		public void Display()
		{
			mView.AttachPresenter(this);
			try
			{
				mView.IsAddEnabled = mSecurityManager.HasAccessTo(SecurityFlag.VisaEditorAdd);
				mView.IsDeleteEnabled = mSecurityManager.HasAccessTo(SecurityFlag.VisaEditorDelete);
				mView.IsEditEnabled = mSecurityManager.HasAccessTo(SecurityFlag.VisaEditorEdit);
				DisplayItems();
				mView.Display();
			}
			finally
			{
				mView.RemovePresenter();
			}
		}

		public void Save(EmployeeVisa visa)
		{
			visa.GroupId = GroupId;
			mVisaManager.Persist(visa);
			DisplayItems();
		}

		#region IDisposable Members

		public void Dispose()
		{
			mView.Dispose();
		}

		#endregion
	}
}

/*
 * Manages the list of wage awards. Display loads every award into the view, enables add, delete
 * and edit from the user's security flags, and shows the view while attached. Adding and editing
 * open a detail view resolved from the IoC container, and only save when that view's Display
 * returns true. Delete removes the award by Id and reloads the whole list. CanDeleteWageAward lets
 * the caller refuse to delete an award that wage rates still link to.
 */
using System;

using RENDALOR.Security;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class WageAwardEditorPresenter : IDisposable
	{
		private IWageAwardEditorView m_view = null;
		private IWageAwardManager m_manager = null;
		private SecurityManager m_securityManager = null;

		public WageAwardEditorPresenter(IWageAwardEditorView view, IWageAwardManager manager, SecurityManager securityManager)
		{
			if (view == null) throw new ArgumentNullException("view");
			if (manager == null) throw new ArgumentNullException("manager");
			if (securityManager == null) throw new ArgumentNullException("securityManager");

			m_view = view;
			m_manager = manager;
			m_securityManager = securityManager;
		}

		public void Display()
		{
			m_view.AttachPresenter(this);
			try
			{
				RefreshView();
				m_view.IsAddEnabled = m_securityManager.HasAccessTo(Workforce.LorlaTor.Core.SecurityFlag.WageAwardAdd);
				m_view.IsDeleteEnabled = m_securityManager.HasAccessTo(Workforce.LorlaTor.Core.SecurityFlag.WageAwardDelete);
				m_view.IsEditEnabled = m_securityManager.HasAccessTo(Workforce.LorlaTor.Core.SecurityFlag.WageAwardEdit);

				m_view.Display();
			}
			finally
			{
				m_view.DetachPresenter();
			}
		}

		public void DeleteWageAward(Workforce.LorlaTor.Core.WageAward award)
		{
			m_manager.Delete(award.Id);
			RefreshView();
		}

		public void AddWageAward()
		{
			// The using block disposes the detail view whether or not the user confirms.
			using(IWageAwardDetailView view = IoC.Resolve<IWageAwardDetailView>())
			{
				if (view.Display())
				{
					Workforce.LorlaTor.Core.WageAward award = new Workforce.LorlaTor.Core.WageAward();
					award.Description = view.Description;
					m_manager.Save(award);
					// The saved award is appended to the view directly instead of reloading the
					// whole list.
					m_view.AddWageAward(award);
				}
			}
		}

		public void EditWageAward(Workforce.LorlaTor.Core.WageAward award)
		{
			using (IWageAwardDetailView view = IoC.Resolve<IWageAwardDetailView>())
			{
				view.Id = award.Id;
				view.Description = award.Description;
				if (view.Display())
				{
					// When the confirmed description equals the old one, nothing is saved and the
					// list is not refreshed.
					if (award.Description != view.Description)
					{
						award.Description = view.Description;
						m_manager.Save(award);
						RefreshView();
					}
				}
			}
		}

		public bool CanDeleteWageAward(Guid wageAwardId)
		{
			// An award can be deleted only when no wage rates link to it. A linked count of 2
			// returns false.
			return m_manager.LinkedWageRateCount(wageAwardId) == 0;
		}

		#region IDisposable Members

		public void Dispose()
		{
			m_view.Dispose();
		}

		#endregion

		private void RefreshView()
		{
			m_view.BeginUpdate();
			try
			{
				m_view.ClearView();
				System.Collections.ObjectModel.Collection<Workforce.LorlaTor.Core.WageAward> awards = m_manager.RetrieveList();
				foreach (var item in awards) m_view.AddWageAward(item);
			}
			finally
			{
				m_view.EndUpdate();
			}
		}
	}
}

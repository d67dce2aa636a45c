/*
 * Lists every wage category (WageRate) with a derivation method label and an employee count, and
 * gates add, edit and remove on the wage category security flags. DisplayList loads the rates
 * sorted by description, together with a map of employee counts keyed by rate Id. GetCount,
 * IsVisible and Remove then read that map. The view filters its rows through IsVisible, which
 * hides inactive rates and, unless DisplayAll is set, rates that have no employees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class WageCategoryEditorListPresenter : IDisposable
	{
		SecurityManager m_securityManager;

		IWageRateManager m_wageRateManager;

		IWageCategoryEditorListView m_view;
		/// <summary>
		/// Replaced on each DisplayList. Any Id missing from the map counts as zero.
		/// </summary>
		Dictionary<Guid, int> m_wageCategoryCounts = new Dictionary<Guid,int>();

		bool m_displayAll;

		public WageCategoryEditorListPresenter(
			IWageCategoryEditorListView view, 
			IWageRateManager wageRateManager,
			SecurityManager securityManager)
		{
			if (view == null) throw new ArgumentNullException("view");
			m_view = view;
			if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
			m_wageRateManager = wageRateManager;
			if (securityManager == null) throw new ArgumentNullException("securityManager");
			m_securityManager = securityManager;
		}

		public bool IsVisible(WageRate wageRate)
		{
			// An active rate with a count of 0 is visible only while DisplayAll is true. An
			// inactive or null rate is never visible.
			return wageRate != null && 
				wageRate.IsActive &&
				(m_displayAll || GetCount(wageRate.Id) != 0);
		}

		public bool DisplayAll
		{
			get { return m_displayAll; }
			set
			{
				// The view is re-filtered only when the value actually changes.
				if (m_displayAll != value)
				{
					m_displayAll = value;
					m_view.BeginUpdate();
					try
					{
						m_view.Filter();
					}
					finally
					{
						m_view.EndUpdate();
					}
				}
			}
		}

		private int GetCount(Guid wageRateId)
		{
			if (m_wageCategoryCounts.ContainsKey(wageRateId))
			{
				return m_wageCategoryCounts[wageRateId];
			}
			return 0;
		}

		public int GetWageCategoryCount(WageRate wageRate)
		{
			if (wageRate != null) return GetCount(wageRate.Id);
			return 0;
		}

		/// <summary>
		/// Specialist rates are labelled "Junior Rates" when they have a junior classification and
		/// "Derived Rates" otherwise. Any other code gives an empty label.
		/// </summary>
		private static string GetDerivationMethod(WageRate wageRate)
		{
			switch (wageRate.DerivationMethodCode)
			{
				case WageRateDerivationMethod.Age: return "Age";
				case WageRateDerivationMethod.Classification: return "Classification";
				case WageRateDerivationMethod.Specialist:
					if (wageRate.JuniorWageClassification != null)
					{
						return "Junior Rates";
					}
					return "Derived Rates";

				default:
					return string.Empty;
			}
		}

		public void AddWageCategory(WageRate wageRate)
		{
			// The permission check runs before the null check, so a denied user gets
			// AccessDeniedException even when the argument is null.
			if (!m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesAdd)) throw new AccessDeniedException("User does not have priviliges to add wage categories");
			if (wageRate != null)
			{
				// A newly added category is shown with a count of 0, without a lookup in the
				// counts map.
				m_view.AddWageCategory(wageRate, GetDerivationMethod(wageRate), 0);
			}
		}

		public void UpdateWageRate(WageRate wageRate)
		{
			if (!m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesEdit)) throw new AccessDeniedException("User does not have priviliges to update wage categories");
			if (wageRate != null)
			{
				m_view.UpdateWageCategory(wageRate);
			}
		}

		public void DisplayList()
		{
			m_view.AttachPresenter(this);
			try
			{
				m_view.BeginUpdate();
				try
				{
					m_view.Clear();
					m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesEdit);
					m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesAdd);
					m_view.IsRemoveEnabled = m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesDelete);

					var wageRates = m_wageRateManager.RetrieveList().OrderBy(o => o.Description);
					// Counts are loaded before the rows are added, so every row shows a count from
					// this fetch.
					m_wageCategoryCounts = m_wageRateManager.RetrieveEmployeeCounts();
					foreach (var wageRate in wageRates)
					{
						m_view.AddWageCategory(
							wageRate,
							GetDerivationMethod(wageRate),
							GetCount(wageRate.Id)
							);
					}
				}
				finally
				{
					m_view.EndUpdate();
				}
				m_view.Display();
			}
			finally
			{
				m_view.RemovePresenter();
			}
		}

		public void Remove(WageRate wageRate)
		{
			if (!m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesDelete)) throw new AccessDeniedException("User does not have priviliges to remove wage categories");
			if (wageRate != null)
			{
				// Deletion is refused with a warning when the counts map shows employees for the
				// category, or when the manager reports it as a base wage rate. Only otherwise is
				// it removed by Id.
				if (GetWageCategoryCount(wageRate) != 0)
				{
					MessageBox.Show("Wage Category is assigned to an Employee Type and therefore cannot be deleted", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (m_wageRateManager.IsBaseWageRate(wageRate))
				{
					MessageBox.Show("You cannot delete this wage category as it is used as a base wage rate", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				m_wageRateManager.Remove(wageRate.Id);
			}
		}
	
		#region IDisposable Members

		public void Dispose()
		{
			m_view.Dispose();
		}

		#endregion
	}
}

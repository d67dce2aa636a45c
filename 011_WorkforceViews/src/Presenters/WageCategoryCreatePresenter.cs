/*
 * Drives the dialog that creates a new wage category, stored as a WageRate. Display fills the work
 * type list and disables the category and classification lists. When the view's Display returns
 * true, Save builds a WageRate from the view's values and creates it. While the dialog is open,
 * the view calls SetWorkType, SetDerivationMethod and SetWageCategory, which narrow the choices
 * step by step. The work type decides which full-time wage rates are offered, the derivation
 * method decides whether a category can be picked, and the picked category supplies its
 * classifications.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class WageCategoryCreatePresenter : IDisposable
	{
		private IWageCategoryCreateView m_view;
		private IWageRateManager m_wageRateManager;
		private IWorkTypeManager m_workTypeManager;

		public WageCategoryCreatePresenter(IWageCategoryCreateView view, 
			IWageRateManager wageRateManager, 
			IWorkTypeManager workTypeManager)
		{
			if (view == null) throw new ArgumentNullException("view");
			m_view = view;
			m_view.AttachPresenter(this);
			if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
			m_wageRateManager = wageRateManager;
			if (workTypeManager == null) throw new ArgumentNullException("workTypeManager");
			m_workTypeManager = workTypeManager;
		}

		public void SetDescription(string description)
		{
			m_view.Description = StringUtilities.Capitalise(description);
		}

		public void SetWorkType(WorkType newWorktType)
		{
			if (newWorktType != null)
			{
				m_view.SetWorkType(newWorktType);
				// Full offers only full-time rates that have neither a base rate nor a junior
				// classification. Salary offers no categories. Any other work type offers every
				// full-time rate. Both lists are sorted by description.
				switch (newWorktType.Id)
				{
					case (int)LorlaTor.Core.WorkTypeCode.Full:
						AddFullTimeBaseWageCategories();
						break;
					case (int)LorlaTor.Core.WorkTypeCode.Salary:
						m_view.ClearWageCategory();
						break;
					default:
						AddFullTimeWageCategories();
						break;
				}

				
			}
		}

		public void SetDerivationMethod(WageRateDerivationMethod method)
		{
			switch (method)
			{
				// Classification and Age disable both lists. Specialist enables only the category
				// list, and classifications stay disabled until SetWageCategory loads some. Any
				// other method changes nothing.
				case WageRateDerivationMethod.Classification:
				case WageRateDerivationMethod.Age:
					m_view.EnableWageCategory = false;
					m_view.EnableWageClassification = false;
					break;
				case WageRateDerivationMethod.Specialist:
					m_view.EnableWageCategory = true;
					break;
			}
		}

		public void SetWageCategory(WageRate wageRate)
		{
			// Classifications are cleared even when wageRate is null, so deselecting a category
			// leaves the list empty and its enabled state unchanged.
			m_view.ClearClassifications();
			if (wageRate != null)
			{
				Collection<WageClassification> wageClassificationsForWageRate = m_wageRateManager.RetrieveWageClassificationList(wageRate.Id);
				foreach (var wageClassification in wageClassificationsForWageRate)
				{
					m_view.AddWageClassification(wageClassification);
				}
				m_view.EnableWageClassification = true;
			}
		}

		private void AddFullTimeWageCategories()
		{
			m_view.ClearWageCategory();
			var wageRates = m_wageRateManager.RetrieveList(new WorkType(WorkTypeCode.Full)).OrderBy(o => o.Description);
			foreach (var wageRate in wageRates)
			{
				m_view.AddWageCategory(wageRate);
			}
		}

		private void AddFullTimeBaseWageCategories()
		{
			m_view.ClearWageCategory();
			var wageRates = m_wageRateManager.RetrieveList(new WorkType(WorkTypeCode.Full)).
				Where(o=> o.BaseWageRate == null && o.JuniorWageClassification == null).
				OrderBy(o => o.Description);
			foreach (var wageRate in wageRates)
			{
				m_view.AddWageCategory(wageRate);
			}
		}

		public string ValidateDescription(string description)
		{
			// The description is trimmed first, so surrounding spaces do not count toward the 1 to
			// 50 character check. An empty return string means the description is valid.
			string value = StringUtilities.Capitalise(description.Trim());
			if (!StringUtilities.IsWithinLength(value, 1, 50))
			{
				return string.Format("Description is a required field.\nPlease provide some text, no longer than {0} characters.", WageRate.MaximumDescriptionLength);
			}

			if (m_wageRateManager.IsDescriptionUsed(value))
			{
				return "Description is already used";
			}
			return string.Empty;
		}

		public WageRate Display()
		{
			var workTypes = m_workTypeManager.RetrieveList();
			m_view.ClearWorkType();
			m_view.EnableWageClassification = false;
			m_view.EnableWageCategory = false;
			foreach (var workType in workTypes)
			{
				// The second argument is true only for the work type whose Id is 3.
				m_view.AddWorkType(workType, workType.Id == 3);
			}

			if (m_view.Display())
			{
				return Save();
			}
			else
			{
				return null;
			}
		}

		public WageRate Save()
		{
			WageRate wageRate = new WageRate();
			wageRate.Description = StringUtilities.Capitalise(m_view.Description.Trim());
			wageRate.DerivationMethodCode = m_view.DerivationMethod;
			wageRate.WorkType = m_view.WorkType;
			wageRate.IsActive = true;

			// Only specialist rates copy the base rate, the junior classification and the base
			// rate's award. This branch requires the view to have a BaseWageRate selected, because
			// its WageAward is read directly.
			if (wageRate.DerivationMethodCode == LorlaTor.Core.WageRateDerivationMethod.Specialist)
			{
				wageRate.BaseWageRate = m_view.BaseWageRate;
				wageRate.JuniorWageClassification = m_view.JuniorWageClassification;
				// Stores the result of Clone instead of the base rate's own WageAward reference.
				wageRate.WageAward = (LorlaTor.Core.WageAward)m_view.BaseWageRate.WageAward.Clone();
			}

			m_wageRateManager.Create(wageRate);
			return wageRate;
		}

		#region IDisposable Members

		public void Dispose()
		{

			m_view.Dispose();
		}

		#endregion
	}
}

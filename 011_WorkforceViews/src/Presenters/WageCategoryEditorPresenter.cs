/*
 * Edits an existing wage category (WageRate) and its wage classifications in a dialog. Edit
 * reloads the rate by Id, fills the view, and decides which parts are editable from the derivation
 * method and work type, then shows the view. Changes made through the view stay in memory:
 * classifications to create or update go in one list, classifications to remove go in another, and
 * each change sets RequiresSave. Save writes the rate and then both lists inside one transaction
 * scope, then resets everything through Cancel. Cancel on its own discards the pending lists and
 * does not touch the stored rate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class WageCategoryEditorPresenter : IDisposable
	{
		bool m_requiresSave = false;
		bool m_ratePercentBased;
		WageClassification m_salaryWageClassification;
		IConfiguration m_configuration;

		IWageCategoryEditorView m_view;
		WageRate m_wageRate;
		IWageRateManager m_wageRateManager;
		IWageAwardManager m_wageAwardManager;
		IPayrollInterface m_payrollInterface;
		SecurityManager m_securityManager;

		/// <summary>
		/// Loaded in Edit and keyed by classification Id. A classification missing from the map
		/// counts as zero, which allows it to be removed.
		/// </summary>
		Dictionary<Guid, int> m_classificationEmployeeCounts = new Dictionary<Guid, int>();
		/// <summary>
		/// Pending removals, applied in Save before the creations and updates.
		/// </summary>
		Collection<WageClassification> m_removedWageClassifications = new Collection<WageClassification>();
		/// <summary>
		/// Pending writes. In Save, items with an empty Id are created and the rest are updated.
		/// </summary>
		Collection<WageClassification> m_addedWageClassifications = new Collection<WageClassification>();

		public WageCategoryEditorPresenter(IWageCategoryEditorView view, 
			IWageRateManager wageRateManager, 
			IWageAwardManager wageAwardManager,
			IPayrollInterface payrollInterface,
			RENDALOR.Configuration.IConfiguration siteConfiguration,
			RENDALOR.Security.SecurityManager securityManager)
		{
			if (view == null) throw new ArgumentNullException("view");
			m_view = view;
			m_view.AttachPresenter(this);
			if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
			m_wageRateManager = wageRateManager;
			if (wageAwardManager == null) throw new ArgumentNullException("wageAwardManager");
			m_wageAwardManager = wageAwardManager;
			if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
			m_payrollInterface = payrollInterface;
			if (siteConfiguration == null) throw new ArgumentNullException("siteConfiguration");
			m_configuration = siteConfiguration;
			if (securityManager == null) throw new ArgumentNullException("securityManager");
			m_securityManager = securityManager;
		}

		public void Cancel()
		{
			m_removedWageClassifications.Clear();
			m_addedWageClassifications.Clear();
			m_salaryWageClassification = null;
			RequiresSave = false;
		}

		/// <summary>
		/// Every assignment is copied to the view as well, so the view always matches the
		/// presenter's flag.
		/// </summary>
		public bool RequiresSave
		{
			get { return m_requiresSave; }
			set 
			{
				m_requiresSave = value; 
				m_view.RequiresSave = value;
			}
		}

		/// <summary>
		/// When true, classification rows show each classification's own Rate instead of the rate
		/// that the WageRate computes; GetAppliedRate reads this flag.
		/// </summary>
		public bool IsRatePercentageBased
		{
			get { return m_ratePercentBased; }
			set 
			{ 
				m_ratePercentBased = value;
				m_view.IsRatePercentageBased = value;
			}
		}

		public int GetClassificationEmployeeCount(WageClassification classification)
		{
			if (classification != null)
			{
				if (m_classificationEmployeeCounts.ContainsKey(classification.Id))
				{
					return m_classificationEmployeeCounts[classification.Id];
				}
			}
			return 0;
		}

		public string ValidatePayrollCode(string itemCode)
		{
			if (!m_payrollInterface.Validator.IsValidWageRate(itemCode))
			{
				return m_payrollInterface.Validator.LastError;
			}
			return string.Empty;
		}

		public string ValidateDescription(string description)
		{
			string value = StringUtilities.Capitalise(description.Trim());
			if (!StringUtilities.IsWithinLength(value, 1, WageRate.MaximumDescriptionLength))
			{
				return string.Format("Description is a required field.\nPlease provide some text, no longer than {0} characters.", WageRate.MaximumDescriptionLength);
			}

			// The uniqueness lookup is skipped when the new text differs from the current
			// description only in case, so renaming "Base rate" to "Base Rate" is accepted without
			// querying the manager.
			if (value.ToLowerInvariant() != m_wageRate.Description.ToLowerInvariant() && m_wageRateManager.IsDescriptionUsed(value))
			{
				return string.Format("Description is already in use.\nPlease make the description unique");
			}
			return string.Empty;
		}

		public string ValidateLoadingPercentage(string percentage)
		{
			decimal value = new decimal(0);
			// Accepts values from 0 to 999.99 inclusive. For example, "12.5" returns an empty
			// string, while "1000", "-1" and "abc" return the message.
			if (!decimal.TryParse(percentage, out value) || (value < 0 || value > 999.99M))
			{
				return "Base level loading is too long.\nPlease provide a percentage amount at least 0, at most 999.99";
			}
			return string.Empty;
		}

		public void SetRateLoadingPercentage(decimal percentage)
		{
			// The classification rows are rebuilt because their applied rates are recomputed from
			// the rate that now holds the new loading.
			m_wageRate.DerivedBaseLevelLoading = percentage;
			m_view.BeginUpdate();
			try
			{
				AddWageClassifications();
				RequiresSave = true;
			}
			finally
			{
				m_view.EndUpdate();
			}
		}

		public void SetOpenAge(int openAge)
		{
			m_view.OpenAge = openAge;
			RequiresSave = true;
		}

		/// <summary>
		/// Only flags the change; Save reads the chosen award from the view.
		/// </summary>
		public void SetWageAward(WageAward newWageAward)
		{
			if (newWageAward != null)
			{
				RequiresSave = true;
			}
		}

		public void SetDescription(string description)
		{
			if (description != null)
			{
				m_view.Description = StringUtilities.Capitalise(description);
				RequiresSave = true;
			}
		}

		public void RemoveWageClassification(WageClassification wageClassification)
		{
			// Classifications that still have employees are left in place without any message. A
			// classification added in this session is dropped from the pending writes and is still
			// queued for removal by its Id.
			if (GetClassificationEmployeeCount(wageClassification) == 0)
			{
				m_addedWageClassifications.Remove(wageClassification);
				m_removedWageClassifications.Add(wageClassification);
				m_view.RemoveClassification(wageClassification);
				RequiresSave = true;
			}
		}

		public void AddWageClassification(WageClassification wageClassification)
		{
			if (wageClassification != null)
			{
				// Links the classification to the rate being edited before queuing it. The new row
				// shows an employee count of 0.
				wageClassification.WageRate = m_wageRate;
				m_addedWageClassifications.Add(wageClassification);
				m_view.AddClassification(wageClassification, 0, GetAppliedRate(wageClassification));
				RequiresSave = true;
			}
		}

		private decimal GetAppliedRate(WageClassification classification)
		{
			if (IsRatePercentageBased)
			{
				return classification.Rate;
			}
			else
			{
				return m_wageRate.AppliedRate(classification);
			}
		}

		public void UpdateWageClassification(WageClassification wageClassification)
		{
			if (wageClassification != null)
			{
				// An item that is already pending is not queued twice, so RequiresSave is set only
				// the first time it is updated.
				if (!m_addedWageClassifications.Contains(wageClassification))
				{
					m_addedWageClassifications.Add(wageClassification);
					RequiresSave = true;
				}
				m_view.UpdateClassification(wageClassification, GetClassificationEmployeeCount(wageClassification), GetAppliedRate(wageClassification));
			}
		}

		private void AddWageAwards()
		{
			Collection<WageAward> wageAwards = m_wageAwardManager.RetrieveList();
			foreach (var wageAward in wageAwards)
			{
				// The second argument is true only for the award whose Id matches the rate's
				// current WageAward.
				m_view.AddWageAward(wageAward, wageAward.Id == m_wageRate.WageAward.Id);
			}
		}

		private void AddWageClassifications()
		{
			// Reset here, then set to the last classification listed when the work type is Salary,
			// so it stays null for every other work type.
			m_salaryWageClassification = null;
			m_view.ClearClassifications();
			// Classifications are loaded for ActualWageRate, not for m_wageRate's own Id, and are
			// ordered by Category.
			var wageClassificationsForWageRate = m_wageRateManager.RetrieveWageClassificationList(m_wageRate.ActualWageRate.Id).OrderBy(o => o.Category);
			foreach (var wageClassification in wageClassificationsForWageRate)
			{
				if (m_wageRate.WorkType.Id == (int)WorkTypeCode.Salary)
				{
					m_salaryWageClassification = wageClassification;
				}

				m_view.AddClassification(
					wageClassification,
					GetClassificationEmployeeCount(wageClassification),
					GetAppliedRate(wageClassification));
			}
		}

		private void SetupRateLoading()
		{
			// Specialist casual or part-time rates are edited only through the loading percentage,
			// so classification editing, award editing and employee counts are switched off. Every
			// other rate gets the reverse and a loading of 0 in the view, and Save copies that 0
			// back into DerivedBaseLevelLoading.
			if (m_wageRate.DerivationMethodCode == LorlaTor.Core.WageRateDerivationMethod.Specialist && 
				(m_wageRate.WorkType.Id == (int)WorkTypeCode.Casual || m_wageRate.WorkType.Id == (int)WorkTypeCode.PartTime))
			{
				m_view.IsRateLoadingPercentageVisible = true;
				m_view.RateLoadingPercentage = m_wageRate.DerivedBaseLevelLoading;
				m_view.IsClassificationEditingEnabled = false;
				m_view.IsEmployeeCountVisible = false;
				m_view.IsWageAwardEditingEnabled = false;
			}
			else
			{
				m_view.IsRateLoadingPercentageVisible = false;
				m_view.IsClassificationEditingEnabled = true;
				m_view.IsEmployeeCountVisible = true;
				m_view.IsWageAwardEditingEnabled = true;
				m_view.RateLoadingPercentage = 0;				
			}
		}

		public int MinimumAgeClassification()
		{
			return m_configuration.GetInt(SiteSettingConfigSwitches.WageClassificationMinimumAge,
				WageRate.DefaultMinimumWorkingAge);
		}

		private void SetupOpenAge()
		{
			if (m_wageRate.DerivationMethodCode == LorlaTor.Core.WageRateDerivationMethod.Age)
			{
				m_view.IsOpenAgeVisible = true;
				// The open age is copied to the view only when it exceeds the configured minimum.
				// With a minimum of 15, an open age of 15 is not copied but 21 is.
				if (m_wageRate.OpenAge > MinimumAgeClassification())
				{
					m_view.OpenAge = m_wageRate.OpenAge;
				}
			}
			else
			{
				m_view.IsOpenAgeVisible = false;
				m_view.OpenAge = 0;
			}
		}

		private void SetupForJuniorRates()
		{
			// Specialist rates with a junior classification show each classification's stored Rate
			// and lock award editing. Every other rate has the view's derivation method set to
			// None, replacing the value Edit assigned just before.
			if (m_wageRate.DerivationMethodCode == LorlaTor.Core.WageRateDerivationMethod.Specialist && 
				m_wageRate.JuniorWageClassification != null)
			{
				IsRatePercentageBased = true;
				m_view.IsWageAwardEditingEnabled = false;
			}
			else
			{
				IsRatePercentageBased = false;
				m_view.DerivationMethod = LorlaTor.Core.WageRateDerivationMethod.None;
			}
		}

		private void SetupForSalary()
		{
			if (m_wageRate.WorkType.Id == (int)WorkTypeCode.Salary)
			{
				m_view.HideClassifications();
			}
		}

		public void Save()
		{
			// Complete is reached only after every write and the reset succeed. An exception from
			// any call skips it.
			using(var scope = TransactionScopeBuilder.CreateDefault())
			{
				m_wageRate.DerivedBaseLevelLoading = m_view.RateLoadingPercentage;
				m_wageRate.Description = m_view.Description;
				// The award chosen in the view is stored as a clone.
				m_wageRate.WageAward = (LorlaTor.Core.WageAward)m_view.WageAward.Clone();
				
				m_wageRate.OpenAge = m_view.OpenAge;
				m_wageRateManager.Update(m_wageRate.Id, m_wageRate);

				foreach(var item in m_removedWageClassifications)
				{
					m_wageRateManager.RemoveWageClassification(item.Id);
				}

				foreach (var item in m_addedWageClassifications)
				{
					var addedItem = item;
					if (addedItem.Id != Guid.Empty)
					{
						m_wageRateManager.UpdateClassification(addedItem.Id, addedItem);
					}
					else
					{
						m_wageRateManager.CreateClassification(addedItem);
					}
				}

				RequiresSave = false;
				// Cancel clears both pending lists and the salary classification, so a second Save
				// only rewrites the rate itself.
				Cancel();

				scope.Complete();
			}
		}

		public WageRate Edit(WageRate wageRate)
		{
			// The view is cleared first, so a null or unknown rate returns null and leaves an
			// empty view.
			m_view.Clear();

			if (wageRate != null)
			{
				// Only the argument's Id is used. The rate is reloaded, and that reloaded instance
				// is what gets edited and returned.
				m_wageRate = m_wageRateManager.Retrieve(wageRate.Id);
				if (m_wageRate != null)
				{
					m_view.BeginUpdate();
					try
					{
						m_classificationEmployeeCounts = m_wageRateManager.RetrieveEmployeeCountsForWageClassification();

						m_view.DerivationMethod = m_wageRate.DerivationMethodCode;
						m_view.Description = m_wageRate.Description;
						m_view.LongDescription = m_wageRate.LongDescription;						
						// The order matters here. SetupForJuniorRates runs after SetupRateLoading
						// and can switch award editing off again. It must also set
						// IsRatePercentageBased before AddWageClassifications computes the applied
						// rates.
						SetupRateLoading();
						SetupOpenAge();						
						SetupForSalary();
						SetupForJuniorRates();

						AddWageAwards();
						AddWageClassifications();

						// Reset after loading, so the freshly filled dialog starts with no unsaved
						// changes.
						RequiresSave = false;
					}
					finally
					{
						m_view.EndUpdate();
					}

					m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesEdit);
					m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesAdd);
					m_view.IsRemoveEnabled = m_securityManager.HasAccessTo(SecurityFlag.WageCategoriesDelete);

					// Returns the reloaded rate only when the view's Display returns true;
					// otherwise the method falls through to null.
					if (m_view.Display())
					{
						return m_wageRate;
					}
				}
			}

			return null;
		}

		public void Dispose()
		{
			m_view.Dispose();
		}
	}
}

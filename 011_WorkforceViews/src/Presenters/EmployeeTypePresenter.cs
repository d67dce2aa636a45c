/*
 * Drives an employee-type edit dialog. Create or Edit loads a type, and DoDisplay fills the view
 * with work types, break setups, wage rates and penalty allowances, then shows it modally. While
 * the dialog is open, the change methods edit the held EmployeeType and set RequiresSave. Penalty
 * edits are kept in pending added and removed lists rather than written at once. Save writes the
 * type and those pending penalty changes in one transaction. The employee count passed to Edit
 * locks the work type and wage award once employees are assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Security;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class EmployeeTypePresenter : IDisposable
	{
		private IEmployeeTypeView m_view;
		private IEmployeeTypeManager m_empTypeManager;
		private IPenaltyManager m_penaltyManager;
		private IWageRateManager m_wageRateManager;
		private IWorkTypeManager m_workTypeManager;
		private IBreakTimeSetupManager m_breakTimeSetupManager;
		private EmployeeType m_employeeType;
		/// <summary>
		/// Number of employees using the type being edited, and zero for a new type; when it is
		/// non-zero, ChangeWageAward and ChangeWorkType throw and the view disables those fields.
		/// </summary>
		private int m_employeeTypeCount;
		private IConfiguration m_configuration;
		private SecurityManager m_securityManager;
		/// <summary>
		/// Penalties currently shown in the view; the two lists below hold only the net changes
		/// since the last load or save, which Save must persist.
		/// </summary>
		private List<Penalty> m_currentPenaltyList = new List<Penalty>();
        private List<Penalty> m_addedPenalties = new List<Penalty>();
		private List<Penalty> m_removedPenalties = new List<Penalty>();

		public EmployeeTypePresenter(
			IEmployeeTypeView view,
			IConfiguration configuration,
			IEmployeeTypeManager employeeTypeManager, 
			IPenaltyManager penaltyManager,
			IWageRateManager wageRateManager,
			IWorkTypeManager workTypeManager,
			SecurityManager securityManager,
			IBreakTimeSetupManager breakTimeSetupManager)
		{
			if( view == null ) throw new ArgumentNullException( "view" );
			m_view = view;
			m_view.AttachPresenter( this );

			m_configuration = configuration;

			if( employeeTypeManager == null ) { throw new ArgumentNullException( "employeeTypeManager" ); }
			m_empTypeManager = employeeTypeManager;

			if( penaltyManager == null ) { throw new ArgumentNullException( "penaltyManager" ); }
			m_penaltyManager = penaltyManager;

			if( wageRateManager == null ) { throw new ArgumentNullException( "wageRateManager" ); }
			m_wageRateManager = wageRateManager;

			if( workTypeManager == null ) { throw new ArgumentNullException( "workTypeManager" ); }
			m_workTypeManager = workTypeManager;

			if( securityManager == null ) { throw new ArgumentNullException( "securityManager" ); }
			m_securityManager = securityManager;

			if( breakTimeSetupManager == null ) { throw new ArgumentNullException( "breakTimeSetupManager" ); }
			m_breakTimeSetupManager = breakTimeSetupManager;
		}

		public Guid GroupId
		{
			get
			{
				// Read from site configuration on each access rather than cached.
				return m_configuration.GetValue<System.Guid>( SiteSettingConfigSwitches.GroupId );
			}
		}

		public string ValidateDescription( string description )
		{
			string capitalisedDescription = StringUtilities.Capitalise(description.Trim());
			// Returns an empty string when valid, otherwise the message to show; requires Create
			// or Edit to have loaded a type first.
			if( !StringUtilities.IsWithinLength( capitalisedDescription, 1, EmployeeType.MaximumDescriptionLength ) ) { return string.Format( "Description is a required field.\nPlease provide some text, no longer than {0} characters.", EmployeeType.MaximumDescriptionLength ); }
			// Uniqueness is checked only when the text differs, ignoring case, from the stored
			// description, so an unchanged name isn't rejected as its own duplicate.
			if( capitalisedDescription.ToLowerInvariant() != m_employeeType.Description.ToLowerInvariant() && m_empTypeManager.IsDescriptionUsed( capitalisedDescription ) ) { return string.Format( "Description is already in use.\nPlease make the description unique" ); }
			return string.Empty;
		}

		public EmployeeType EmployeeType
		{
			get { return m_employeeType; }
		}

		public void SetDescription( string description )
		{
			m_view.Description = StringUtilities.Capitalise( description );
			m_view.RequiresSave = true;
		}

		public void ChangeBreakTimeSetup( BreakTimeSetup newSetup )
		{
			// A null setup or no loaded type is ignored and leaves RequiresSave untouched.
			if( m_employeeType != null && newSetup != null )
			{
				m_employeeType.BreakTimeSetup = (BreakTimeSetup) newSetup.Clone();
				m_view.RequiresSave = true;
			}
		}

		public void ChangeWageAward( WageRate newWageAward )
		{
			if( m_employeeTypeCount != 0 ) throw new InvalidOperationException( "Cannot change wage award on an item that has employee records assigned" );
			if( m_employeeType != null && newWageAward != null )
			{
				m_employeeType.WageRate = (WageRate) newWageAward.Clone();
				m_view.RequiresSave = true;
			}
		}
		
		public void ChangeWorkType( WorkType newWorkType )
		{
			if( m_employeeTypeCount != 0 ) throw new InvalidOperationException( "Cannot change work type on an item that has employee records assigned" );
			if( newWorkType != null && m_employeeType != null )
			{
				Collection<WageRate> wageRates;
				// With a wage award already chosen, rates are limited to that award for the new
				// work type; otherwise every rate for the work type is listed.
				if( m_employeeType.WageRate.WageAward.Id != Guid.Empty )
				{
					wageRates = m_wageRateManager.RetrieveList( newWorkType, m_employeeType.WageRate.WageAward );
				}
				else
				{
					wageRates = m_wageRateManager.RetrieveList( newWorkType );
				}
				// The list is rebuilt sorted by description, keeping the current rate selected if
				// it is still offered.
				m_view.ClearWageRates();
				foreach( WageRate rate in wageRates.OrderBy( o => o.Description ) )
				{
					m_view.AddWageRate( rate, ( rate.Id == m_employeeType.WageRate.Id ) );
				}
				m_employeeType.WorkType = (WorkType) newWorkType.Clone();
				m_view.RequiresSave = true;
				
			}
		}
		/// <summary>
		/// Resets pending penalty edits, refills the view between BeginUpdate and EndUpdate, then
		/// shows it and returns the view's Display result, or false when no type is loaded.
		/// </summary>
		private bool DoDisplay()
		{
			if( m_employeeType != null )
			{
				m_view.BeginUpdate();
				try
				{
					Cancel();
					m_currentPenaltyList.Clear();

					m_view.Clear();
					m_view.Description = m_employeeType.Description;

					Collection<WorkType> workTypes = m_workTypeManager.RetrieveList();
					foreach( WorkType workType in workTypes )
					{
						// A new type has an empty Id, so no work type is preselected.
						m_view.AddWorkType( workType, ( workType.Id == m_employeeType.WorkType.Id && m_employeeType.Id != Guid.Empty ) );
					}

					var breakSetups = m_breakTimeSetupManager.RetrieveList();
					// A placeholder with an empty Id stands for no break setup and is selected
					// when the type has none.
					m_view.AddBreakSetup( new BreakTimeSetup { Description = "<None>" }, m_employeeType.BreakTimeSetup.Id == Guid.Empty );
					foreach( var setup in breakSetups )
					{
						m_view.AddBreakSetup( setup, ( m_employeeType.BreakTimeSetup.Id == setup.Id ) );
					}

					// New types need the add permission and existing ones the edit permission;
					// wage rates and penalties are loaded only for existing types.
					if( m_employeeType.Id == Guid.Empty )
					{
						m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeTypesAdd);
                    }
					else
					{
                        m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeTypesEdit);
                        var wageRates = m_wageRateManager.RetrieveList( m_employeeType.WorkType, m_employeeType.WageRate.WageAward );
						foreach( var wageRate in wageRates.OrderBy( o => o.Description ) )
						{
							m_view.AddWageRate( wageRate, ( wageRate.Id == m_employeeType.WageRate.Id ) );
						}

						var penalties = m_penaltyManager.RetrieveEmployeeTypeAllowances( m_employeeType.Id );
						foreach( var penalty in penalties.OrderBy( p => p.Description ) )
						{
							m_currentPenaltyList.Add( penalty );
							m_view.AddPenalty( penalty );
						}
					}
					m_view.IsWageRateAllowEditing = ( m_employeeTypeCount == 0 );
					m_view.IsWorkTypeAllowEditing = ( m_employeeTypeCount == 0 );
				}
				finally
				{
					m_view.EndUpdate();
				}
				// Cleared after filling the view so that loading isn't counted as an unsaved
				// change.
				m_view.RequiresSave = false;
				return m_view.Display();
			}
			return false;
		}

		public EmployeeType Create()
		{
			m_employeeType = new EmployeeType();
			// Zero keeps a new type's work type and wage award editable.
			m_employeeTypeCount = 0;
			if( DoDisplay() )
			{
				return m_employeeType;
			}
			return null;
		}

		public EmployeeType Edit( EmployeeType employeeType, int currentEmployeeCount )
		{
			if( employeeType != null )
			{
				m_employeeTypeCount = currentEmployeeCount;
				// Reloads the type by Id from the manager instead of using the passed instance.
				m_employeeType = m_empTypeManager.Retrieve( employeeType.Id );
				if( DoDisplay() )
				{
					return m_employeeType;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Drops pending penalty edits only; changes already applied to the held EmployeeType or to
		/// the current penalty list stay.
		/// </summary>
		public void Cancel()
		{
			m_removedPenalties.Clear();
			m_addedPenalties.Clear();
			m_view.RequiresSave = false;
		}

		public void Save()
		{
			// If any write throws, Complete is never reached, disposing the scope rolls the work
			// back, and the pending lists are kept.
			using( TransactionScope scope = TransactionScopeBuilder.CreateDefault() )
			{
				m_employeeType.IsActive = true;
				m_employeeType.Description = StringUtilities.Capitalise( m_view.Description.Trim() );
				if( m_employeeType.Id == Guid.Empty )
					m_empTypeManager.Create( m_employeeType );
				else
					m_empTypeManager.Update( m_employeeType.Id, m_employeeType );

                // Additions are written before removals.
                foreach (Penalty penalty in m_addedPenalties)
                {
                    m_empTypeManager.AddPenalty(m_employeeType, penalty);
                }

				foreach( Penalty penalty in m_removedPenalties )
				{
					m_empTypeManager.RemovePenalty( m_employeeType, penalty );
				}

				Cancel();
				scope.Complete();
			}
		}

		/// <summary>
		/// Re-adding a penalty that is pending removal, matched by Id, only cancels that removal,
		/// so nothing is written for it; otherwise the penalty is queued as an addition, and a
		/// penalty already queued as an addition is ignored.
		/// </summary>
		public void AddPenalty(Penalty penalty)
		{
			if (!m_addedPenalties.Contains(penalty))
			{
				m_currentPenaltyList.Add(penalty);
				if (m_removedPenalties.RemoveAll(o => o.Id == penalty.Id) == 0)
				{
					m_addedPenalties.Add(penalty);
				}
				m_view.AddPenalty(penalty);
				m_view.RequiresSave = true;
			}
		}

		/// <summary>
		/// A penalty that was only pending addition is just dropped from that queue, and one with
		/// an empty Id is never queued for removal. For example, adding and then removing the same
		/// penalty before saving leaves both lists empty.
		/// </summary>
		public void RemovePenalty(Penalty penalty)
		{
			if( !m_removedPenalties.Contains( penalty ) )
			{
				if( !m_addedPenalties.Remove( penalty ) && penalty.Id != Guid.Empty )
				{
					m_removedPenalties.Add( penalty );
				}
				m_currentPenaltyList.Remove( penalty );
		    	m_view.Remove( penalty );
				m_view.RequiresSave = true;
			}
		}

		public void AddPenalties( IEnumerable<Penalty> penalties )
		{
			foreach( Penalty p in penalties )
			{
				AddPenalty( p );
			}
		}

		public void RemovePenalties( IEnumerable<Penalty> penalties )
		{
			foreach( Penalty p in penalties )
			{
				RemovePenalty( p );
			}
		}

		public ReadOnlyCollection<Penalty> CurrentEmployeeTypePenalties
		{
			// Wraps the live list, so the returned collection reflects later adds and removes.
			get { return new ReadOnlyCollection<Penalty>( m_currentPenaltyList ); }
		}

		#region IDisposable Members

		/// <summary>
		/// Disposing the presenter also disposes its view.
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}

		#endregion
	}
}

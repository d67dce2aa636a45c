/*
 * Maps WageEasy awards to an employee type and working-hours pair through a view with three lists.
 * Display loads employee counts per type and per working hours, then ReloadData fills the award,
 * working-hours and employee-type lists. IsVisible uses the counts to hide entries no employee
 * uses, unless DisplayAll is set. The _updating counter is a reentrancy guard: while it is above
 * zero the Select methods ignore calls, so selections the presenter pushes into the view cause no
 * further selection work. Link saves a mapping, reloads and reselects the result.
 */
using log4net;
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class WageEasyAwardMappingPresenter : IDisposable
	{
		private static readonly ILog _log = LogManager.GetLogger( typeof(WageEasyAwardMappingPresenter) );

		/// <summary>
		/// A counter rather than a flag, so guarded blocks can nest, each incrementing and
		/// decrementing in try/finally.
		/// </summary>
		private int _updating = 0;
		private bool _displayAll = false;

		private IWageEasyAwardMappingView _view;
		private IEmployeeTypeManager _employeeTypeManager;
		private IWorkingHoursManager _workingHoursManager;
		private IWageEasyManager _wageEasyManager;
		private IWageEasyAwardManager _wageEasyAwardManager;

		private WageEasyAward _selectedWageEasyAward = null;
		/// <summary>
		/// Employee counts keyed by employee type id and by working hours id; both dictionaries are
		/// replaced on each Display.
		/// </summary>
		private System.Collections.Generic.Dictionary<Guid, int> _employeeTypeCounts = new System.Collections.Generic.Dictionary<Guid, int>();
		private System.Collections.Generic.Dictionary<Guid, int> _workingHoursCounts = new System.Collections.Generic.Dictionary<Guid, int>();

		public WageEasyAwardMappingPresenter(
				IWageEasyAwardMappingView view,
				IEmployeeTypeManager employeeTypeManager,
				IWorkingHoursManager workingHoursManager,
				IWageEasyManager wageEasyManager,
				IWageEasyAwardManager wageEasyAwardManager)
		{
			_view = view ?? throw new ArgumentNullException( "view" );
			_employeeTypeManager = employeeTypeManager ?? throw new ArgumentNullException( "employeeTypeManager" );
			_workingHoursManager = workingHoursManager ?? throw new ArgumentNullException( "workingHoursManager" );
			_wageEasyManager = wageEasyManager ?? throw new ArgumentNullException( "wageEasyManager" );
			_wageEasyAwardManager = wageEasyAwardManager ?? throw new ArgumentNullException( "wageEasyAwardManager" );
		}


		public void Display()
		{
			_view.AttachPresenter( this );
			try
			{
				// Held while the lists are loaded so that selection callbacks raised during
				// refilling are ignored. It drops back before the view is shown, so user
				// selections are handled.
				_updating++;
				try
				{
					_employeeTypeCounts = _employeeTypeManager.RetrieveEmployeeCounts();
					_workingHoursCounts = _workingHoursManager.RetrieveEmployeeCounts();

					ReloadData();
				}
				finally
				{
					_updating--;
				}
				_view.Display();
			}
			finally
			{
				_view.RemovePresenter();
			}
		}


		public bool DisplayAll
		{
			get { return _displayAll; }
			set { _displayAll = value; }
		}


		/// <summary>
		/// Ignores null and calls made during an update; otherwise it forwards the id to the view
		/// under the guard.
		/// </summary>
		public void SelectWorkingHours( WorkingHours hours )
		{
			if ( ( hours != null ) )
			{
				if ( _updating == 0 )
				{
					_updating++;
					try
					{
						_view.SelectWorkingHours( hours.Id );
					}
					finally
					{
						_updating--;
					}
				}
			}
		}


		public void SelectEmployeeType( EmployeeType employeeType )
		{
			if ( ( employeeType != null ) )
			{
				if ( _updating == 0 )
				{
					_updating++;
					try
					{
						_view.SelectEmployeeType( employeeType.Id );
					}
					finally
					{
						_updating--;
					}
				}
			}
		}


		/// <summary>
		/// Records the award and selects its key, working hours and employee type in the view. The
		/// guard stops the view's resulting selection events from re-entering these methods.
		/// </summary>
		public void SelectWageEasyAward( WageEasyAward wageEasyAward )
		{
			if ( ( wageEasyAward != null ) )
			{
				if ( _updating == 0 )
				{
					_updating++;
					try
					{
						_selectedWageEasyAward = wageEasyAward;

						_view.SelectWageEasyAward( wageEasyAward.WageEasyAwardKey );
						_view.SelectWorkingHours( wageEasyAward.WorkingHoursId );
						_view.SelectEmployeeType( wageEasyAward.EmployeeTypeId );
					}
					finally
					{
						_updating--;
					}
				}
			}
		}


		public void ReloadData()
		{
			ReloadEasyWageAwards();
			ReloadWorkingHours();
			ReloadEmployeeTypes();
		}


		private void ReloadEasyWageAwards()
		{
			_view.ClearWageEasyAwards();
			Collection<WageEasyAward> awards = _wageEasyManager.RetrieveAwardList();
			// Mapping details are loaded onto the retrieved awards before any of them is added to
			// the view.
			_wageEasyAwardManager.LoadMappingDetails( awards );
			foreach ( WageEasyAward award in awards )
			{
				_view.AddWageEasyAward( award );
			}
		}


		private void ReloadWorkingHours()
		{
			_view.ClearWorkingHours();
			Collection<WorkingHours> workingHours = _workingHoursManager.RetrieveList();
			foreach ( WorkingHours hours in workingHours )
			{
				_view.AddWorkingHours( hours );
			}
		}


		private void ReloadEmployeeTypes()
		{
			_view.ClearEmployeeTypes();
			Collection<EmployeeType> employeeTypes = _employeeTypeManager.RetrieveList();
			foreach ( EmployeeType employeeType in employeeTypes )
			{
				_view.AddEmployeeType( employeeType );
			}
		}


		/// <summary>
		/// All three arguments must be non-null, or nothing happens. After the mapping is saved,
		/// the lists reload and the returned award is selected; SelectWageEasyAward ignores a null
		/// result.
		/// </summary>
		public void Link( WageEasyAward wageEasyAward, EmployeeType employeeType, WorkingHours workingHours )
		{
			if ( (wageEasyAward != null ) && ( employeeType != null ) && ( workingHours != null ) )
			{
				WageEasyAward found = _wageEasyAwardManager.MapWageEasyAward( wageEasyAward.WageEasyAwardKey, employeeType.Id, workingHours.Id, wageEasyAward.Description );

				ReloadData();
				SelectWageEasyAward( found );
			}
		}


		public bool IsVisible( EmployeeType employeeType )
		{
			// An employee type shows only when it is active and either DisplayAll is on or its
			// count is non-zero. Working hours below have no active check.
			return ( employeeType != null ) && ( employeeType.IsActive ) &&  ( _displayAll || ( GetEmployeeTypeCount( employeeType.Id ) != 0 ) );
		}


		public bool IsVisible( WorkingHours workingHours )
		{
			return ( ( workingHours != null ) && ( _displayAll || ( GetWorkingHoursCount( workingHours.Id ) != 0 ) ) );
		}


		/// <summary>
		/// Guid.Empty counts as 1, so an entry with an empty id always passes; an id missing from
		/// the counts gives 0. Example: with counts {X: 4}, X gives 4, while Y gives 0 and is
		/// hidden unless DisplayAll is set.
		/// </summary>
		private int GetEmployeeTypeCount( Guid id )
		{
			if ( id == Guid.Empty )
			{
				return 1;
			}
			else
			{
				if ( _employeeTypeCounts.ContainsKey( id ) )
				{
					return _employeeTypeCounts[id];
				}
			}
			return 0;
		}


		private int GetWorkingHoursCount( Guid id )
		{
			if ( id == Guid.Empty )
			{
				return 1;
			}
			else
			{
				if ( _workingHoursCounts.ContainsKey( id ) )
				{
					return _workingHoursCounts[id];
				}
			}
			return 0;
		}


		public void Dispose()
		{
			_view.Dispose();
		}
	}
}

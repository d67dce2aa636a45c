/*
 * Drives a weekly roster editor grouped by employee. It loads a site's employees, areas,
 * departments and scheduled roster details into the view, then narrows them by optional employee,
 * area and department filters. Display, ChangeToWeekending and SetSelectedSite each refill
 * mEmployees and push lists to the view. Each then calls AddRosterDetail followed by Filter, which
 * asks the view to refilter and adds the details again. The navigation date is the shared cursor:
 * the Navigate methods snap it to a week end and pass it to ChangeToWeekending, and PeriodEnding
 * and Weekending are computed from it and site configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
	using Core = Workforce.LorlaTor.Core;
	public class RosterEditorEmployeePresenter : IDisposable
	{
		#region Fields
		/// <summary>
		/// Loaded employees keyed by Id. The dictionary is refilled with Add after Clear, so a
		/// duplicate Id within one retrieval throws ArgumentException.
		/// </summary>
		private Dictionary<Guid, Core.Employee> mEmployees = new Dictionary<Guid, Core.Employee>();
		private Collection<Core.Area> mAreas;
		private IRosterManager mRosterManager;
		private IRosterDetailManager mRosterDetailManager;
		private ITimeAttendanceRosterManager mTimeAttendanceDetailManager;
		private IEmployeeManager mEmployeeManager;
		private ISecurityUserManager mSecurityUserManager;
		private SecurityManager mSecurityManager;
		private IRosterEditorEmployeeView mView;
		/// <summary>
		/// mWeekending is the week currently loaded, while m_navigationDate is the cursor that
		/// navigation moves and that the Weekending and PeriodEnding properties read. Display sets
		/// both to the same value.
		/// </summary>
		private DateTime mWeekending;
		private DateTime mPeriodending;
		/// <summary>
		/// Guid.Empty in any of these three filter fields means that filter is off.
		/// </summary>
		private Guid mFilterByEmployeeId = Guid.Empty;
		private Guid mFilterByAreaId = Guid.Empty;
		private Guid mFilterByDepartmentCodeId = Guid.Empty;
		private Area mSite;
		private SecurityUser mCurrentUser;
		private IAreaManager mAreaManager;
		private DateTime m_navigationDate = DateTime.Today;
		PayrollPreprocesser mPayrollPreprocesser;
		private IConfiguration m_configuration;
		#endregion

		#region Constructor
		/// <summary>
		/// Most dependencies are null-checked. timeAttendanceDetailManager, securityUserManager and
		/// areaManager are stored as given, and areaManager is used later by Display and
		/// SetSelectedSite.
		/// </summary>
		public RosterEditorEmployeePresenter( IRosterEditorEmployeeView view, SecurityUser currentUser, IConfiguration configuration, IAreaManager areaManager, SecurityManager securityManager, ISecurityUserManager securityUserManager, IRosterManager rosterManager, ITimeAttendanceRosterManager timeAttendanceDetailManager,
											  IRosterDetailManager rosterDetailManager, IEmployeeManager employeeManager, PayrollPreprocesser preProcesser )
		{

			this.mTimeAttendanceDetailManager = timeAttendanceDetailManager;

			if ( rosterManager == null )
				throw new ArgumentNullException( "rosterManager" );
			this.mRosterManager = rosterManager;

			if ( currentUser == null )
				throw new ArgumentNullException( "currentUser" );
			this.mCurrentUser = currentUser;

			if ( rosterDetailManager == null )
				throw new ArgumentNullException( "rosterDetailManager" );
			this.mRosterDetailManager = rosterDetailManager;

			if ( employeeManager == null )
				throw new ArgumentNullException( "employeeManager" );
			this.mEmployeeManager = employeeManager;

			if ( securityManager == null )
				throw new ArgumentNullException( "securityManager" );
			this.mSecurityManager = securityManager;

			this.mSecurityUserManager = securityUserManager;

			if ( view == null )
				throw new ArgumentNullException( "view" );
			this.mView = view;

			if ( preProcesser == null )
				throw new ArgumentNullException( "preProcesser" );
			this.mPayrollPreprocesser = preProcesser;

			if ( configuration == null )
				throw new ArgumentNullException( "configuration" );
			m_configuration = configuration;

			mAreaManager = areaManager;

			this.WorkableAreas = new EmployeeAreaLookupDictionary();
			this.Weekendings = new List<DateTime>();
		}
		#endregion

		#region Properties
		public DateTime PeriodEnding
		{
			get
			{
				// Gives the end date of the roster cycle that holds the navigation date, using the
				// configured cycle start date and the configured cycle id cast to RosterCycle.
				return DateUtilities.RosterCycleEndDate(m_navigationDate, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), (RosterCycle)(m_configuration.GetInt( SiteSettingConfigSwitches.RosterCycleId)));
			}
		}

		public DayOfWeek StartDayOfWeek
		{
			get { return m_configuration.GetValue<DayOfWeek>( SiteSettingConfigSwitches.StartDayOfWeek ); }
		}

		public DateTime Weekending
		{
			get
			{
				// Can differ from mWeekending, because this value follows m_navigationDate and the
				// configured start day. ValidateRoster uses this value, not the field.
				return DateUtilities.Weekending( m_navigationDate, m_configuration.GetValue<DayOfWeek>( SiteSettingConfigSwitches.StartDayOfWeek ) );
			}
		}

		/// <summary>
		/// Display replaces this with the group's current employee-area lookup. The area, site and
		/// department visibility checks ask it whether an employee may work in an area.
		/// </summary>
		public EmployeeAreaLookupDictionary WorkableAreas { get; set; }
		/// <summary>
		/// Weeks queued for CalculateCosts, which recalculates them and then empties the list.
		/// </summary>
		public List<DateTime> Weekendings { get; set; }

		/// <summary>
		/// The current employees loaded into this presenter.
		/// </summary>
		public Dictionary<Guid, Core.Employee> Employees
		{
			get { return mEmployees; }
		}
		#endregion

		#region Methods
		private void AddRosterDetail()
		{
			Guid currentEmployeeId = Guid.Empty;
			// Fetches details for the loaded site, user and week, sorted by employee and then by
			// scheduled start, so each employee's rows arrive together.
			var rosterDetails = from o in mTimeAttendanceDetailManager.RetrieveList( mSite.Id, mCurrentUser.Id, mWeekending )
								orderby o.Employee.Id, o.Scheduled.Clock.Start
								select o;

			foreach ( RosterDetail rosterDetail in rosterDetails )
			{
				// Rows whose scheduled start is DateTime.MinValue are skipped entirely, including
				// the employee reset.
				if ( ( rosterDetail.Scheduled.Clock.Start != DateTime.MinValue ) )
				{
					// Reset the employee comment fields.
					if ( ( rosterDetail.Employee != null ) && ( rosterDetail.Employee.Id != currentEmployeeId ) )
					{
						// Because rows are grouped by employee, ResetEmployee fires once per
						// employee, on that employee's first kept row. currentEmployeeId starts
						// empty, so the first employee is reset too.
						mView.ResetEmployee( rosterDetail.Employee );
					}

					// The area filter wins over the department filter. Example: with area A and
					// department D both set, a row in area A whose parent is department E is still
					// added.
					if ( mFilterByAreaId != Guid.Empty )
					{
						if ( rosterDetail.Area.Id == mFilterByAreaId )
						{
							mView.AddDetail( rosterDetail );
						}
					}
					else if ( mFilterByDepartmentCodeId != Guid.Empty )
					{
						// Department matching goes through the detail area's parent: a row is kept
						// when its area's SuperAreaId is the chosen department.
						if ( rosterDetail.Area.SuperAreaId == mFilterByDepartmentCodeId )
						{
							mView.AddDetail( rosterDetail );
						}
					}
					else
					{
						mView.AddDetail( rosterDetail );
					}
					// Updated for every scheduled row, even ones a filter rejected, so filtered
					// rows still move the reset grouping on.
					currentEmployeeId = rosterDetail.Employee.Id;
				}
			}
		}


		/// <summary>
		/// Re-reads and re-adds details without reloading employees or lists. Filter calls this
		/// after the view refilters.
		/// </summary>
		public void RefreshRosterDetail()
		{
			AddRosterDetail();
		}

		private Guid GroupId { get { return mSite.GroupId; } }

		/// <summary>
		/// Runs the shift payroll engine for one employee with actual costs, in the site's group.
		/// The week used is the one holding the navigation date.
		/// </summary>
		public void ValidateRoster( Core.Employee employee )
		{
			// Preprocess the shifts
			PayrollContainer container = this.mPayrollPreprocesser.Preprocess( employee.Id, Weekending, GroupId, Guid.Empty, CostType.Actual, false );

			ShiftPayrollEngine engine = new ShiftPayrollEngine();
			IEnumerable<PayrollActivity> result = engine.Calculate( container );
		}


		/// <summary>
		/// The view holds the presenter only while this call runs; RemovePresenter is in finally,
		/// so it runs even if loading throws.
		/// </summary>
		public void Display( Core.Area site, DateTime weekending )
		{
			mSite = site;
			mWeekending = weekending;
			m_navigationDate = weekending;

			mView.AttachPresenter( this );
			try
			{
				mEmployees.Clear();
				IEnumerable<Core.Employee> members = mEmployeeManager.RetrieveListBySiteId( mSite.Id, mSite.GroupId, mCurrentUser.Id, mWeekending );
				foreach ( Core.Employee m in members )
				{
					mEmployees.Add( m.Id, m );
				}
				WorkableAreas = mEmployeeManager.RetrieveCurrentEmployeesAreaLookup( site.GroupId );
				Collection<Area> sites = mAreaManager.RetrieveSiteList( site.GroupId );
				mView.SetSites( sites, this.mSite );

				// Retrieve all areas belonging to this site (excluding the site itself)
				this.mAreas = this.mAreaManager.RetrieveFilteredAreaList( site.Id, o => o.IsActive && o.SuperAreaId != Guid.Empty && o.SuperAreaId != site.Id );

				// Retrieve all child department codes
				Collection<Area> departmentCodes = mAreaManager.RetrieveDepartments( site.Id );

				// Lists go to the view only after InitView for the week. mAreas here holds active
				// areas that have a parent other than the site itself.
				mView.InitView( mWeekending );
				mView.SetEmployees( mEmployees.Values );
				mView.SetAreas( this.mAreas );
				mView.SetDepartments( departmentCodes );
				mView.SetNavigationDate( weekending );
				// Details are added once here and again by Filter through RefreshRosterDetail,
				// after the view has applied its own filter.
				AddRosterDetail();
				Filter();
				mView.Display();

			}
			finally
			{
				mView.RemovePresenter();
			}
		}


		/// <summary>
		/// Does nothing when the week is already loaded. Otherwise only employees and details are
		/// refreshed; the site, filters and area lists stay as they were.
		/// </summary>
		public void ChangeToWeekending( DateTime weekending )
		{
			if ( this.mWeekending != weekending )
			{
				mWeekending = weekending;
				// EndUpdate sits in finally, so the view leaves update mode even when retrieval
				// throws.
				this.mView.BeginUpdate();
				try
				{
					// Unlike Display, the new list is requested before mEmployees is cleared. A
					// retrieval call that throws therefore leaves the old employees in place.
					IEnumerable<Core.Employee> members = mEmployeeManager.RetrieveListBySiteId( mSite.Id, mSite.GroupId, mCurrentUser.Id, mWeekending );
					mEmployees.Clear();
					foreach ( Core.Employee m in members )
					{
						mEmployees.Add( m.Id, m );
					}
					IEnumerable<Core.Employee> terminatedEmployees = members.Where( o => o.ExpiryDate <= mWeekending );
					mView.InitView( mWeekending );
					mView.SetEmployees( mEmployees.Values );
					// Sends m_navigationDate rather than the weekending argument; when called
					// through SetDate the two are equal.
					mView.SetNavigationDate( m_navigationDate );
					AddRosterDetail();
					Filter();
				}
				finally
				{
					this.mView.EndUpdate();
				}
			}
		}


		/// <summary>
		/// Employees not in mEmployees are treated as visible. A loaded employee must pass the
		/// area, site, employee and department checks, and each check passes when its filter is
		/// empty.
		/// </summary>
		public bool IsVisible( Core.Employee employee )
		{
			if ( mEmployees.ContainsKey( employee.Id ) )
			{
				Core.Employee selectedEmployee = mEmployees[employee.Id];

				return ( IsAreaVisible( selectedEmployee ) && IsSiteVisible( selectedEmployee ) && IsEmployeeVisible( selectedEmployee ) && IsDepartmentVisible( selectedEmployee ) );
			}
			return true;
		}


		/// <summary>
		/// Same as IsVisible but ignores the employee filter, so other employees stay selectable
		/// while one is chosen.
		/// </summary>
		public bool IsEmployeeSelectable( Core.Employee employee )
		{
			if ( mEmployees.ContainsKey( employee.Id ) )
			{
				Core.Employee selectedEmployee = mEmployees[employee.Id];

				return ( IsAreaVisible( selectedEmployee ) && IsSiteVisible( selectedEmployee ) && IsDepartmentVisible( selectedEmployee ) );
			}
			return true;
		}


		private bool IsDepartmentVisible( Core.Employee employee )
		{
			if ( mFilterByDepartmentCodeId != Guid.Empty )
			{
				// Employees are checked through the workable-area lookup using the department id,
				// whereas roster details match on their area's SuperAreaId.
				return this.WorkableAreas.IsAvailableInArea( employee.Id, mFilterByDepartmentCodeId );
			}

			return true;
		}


		private bool IsAreaVisible( Core.Employee employee )
		{
			if ( mFilterByAreaId != Guid.Empty )
				return this.WorkableAreas.IsAvailableInArea( employee.Id, this.mFilterByAreaId );
			return true;
		}


		private bool IsSiteVisible( Core.Employee employee )
		{
			// A site with an empty Id places no site restriction on employees.
			if ( mSite.Id != Guid.Empty )
				return this.WorkableAreas.IsAvailableInArea( employee.Id, this.mSite.Id );
			return true;
		}


		private bool IsEmployeeVisible( Core.Employee employee )
		{
			if ( mFilterByEmployeeId != Guid.Empty )
			{
				return employee.Id == mFilterByEmployeeId;
			}
			else
			{
				return true;
			}
		}


		public void SetSelectedSite( Area site )
		{
			// Compares the current site's SiteId with the new site's Id; when they match, nothing
			// is reloaded.
			if ( this.mSite.SiteId != site.Id )
			{
				this.mSite = site;
				mView.InitView( mWeekending );

				// Resets the filters when going to a new area
				mFilterByEmployeeId = Guid.Empty;
				mFilterByAreaId = Guid.Empty;
				mFilterByDepartmentCodeId = Guid.Empty;


				// With all filters cleared, it reloads employees, departments and areas for the
				// new site, then the details, keeping the loaded week.
				mEmployees.Clear();
				IEnumerable<Core.Employee> members = mEmployeeManager.RetrieveListBySiteId( mSite.Id, mSite.GroupId, mCurrentUser.Id, mWeekending );
				foreach ( Core.Employee m in members )
				{
					mEmployees.Add( m.Id, m );
				}

				mView.SetEmployees( mEmployees.Values );

				// Retrieve all child department codes
				Collection<Area> departmentCodes = mAreaManager.RetrieveDepartments( mSite.Id );
				mView.SetDepartments( departmentCodes );

				// Retrive all child areas
				this.mAreas = mAreaManager.RetrieveAreaList( mSite.Id );
				// Here every child area is loaded, without the active-and-parent filter that
				// Display applies.
				this.mView.SetAreas( mAreas );

				AddRosterDetail();
				Filter();
			}
		}


		public Guid FilterByAreaId
		{
			get { return mFilterByAreaId; }
			set { mFilterByAreaId = value; }
		}
		#endregion

		#region Filter Methods
		/// <summary>
		/// Order matters: the view refilters first, and then details are re-added so they reflect
		/// the current filter fields.
		/// </summary>
		private void Filter()
		{
			mView.Filter();
			RefreshRosterDetail();
		}


		/// <summary>
		/// Null clears the employee filter. Only the view's filtering reads it, through IsVisible;
		/// AddRosterDetail ignores the employee filter.
		/// </summary>
		public void SetSelectedEmployee( Core.Employee employee )
		{
			if ( employee == null )
			{
				mFilterByEmployeeId = Guid.Empty;
			}
			else
			{
				mFilterByEmployeeId = employee.Id;
			}
			Filter();
		}


		/// <summary>
		/// Null clears the department filter. The stored area list is sent to the view unchanged
		/// before refiltering.
		/// </summary>
		public void SetSelectedDepartment( Core.Area departmentCode )
		{
			if ( departmentCode == null )
			{
				mFilterByDepartmentCodeId = Guid.Empty;
			}
			else
			{
				mFilterByDepartmentCodeId = departmentCode.Id;
			}
			mView.SetAreas( mAreas );
			Filter();
		}


		/// <summary>
		/// Null clears the area filter. A set area also overrides the department filter when roster
		/// details are added.
		/// </summary>
		public void SetSelectedArea( Core.Area area )
		{
			if ( area == null )
			{
				mFilterByAreaId = Guid.Empty;
			}
			else
			{
				mFilterByAreaId = area.Id;
			}
			Filter();
		}

		public void Dispose()
		{
			mView.Dispose();
		}

		/// <summary>
		/// Does nothing when no weeks are queued. The recalculation presenter comes from the IoC
		/// container and is disposed by the using block. The list is cleared only after
		/// CalculateCosts returns, so a throw leaves the weeks queued.
		/// </summary>
		public void CalculateCosts()
		{
			if ( Weekendings.Count > 0 )
			{
				using ( RecalculateCostsPresenter recalc = IoC.Resolve<RecalculateCostsPresenter>() )
				{
					// pay category hours for weekendings between date ranges, recalculate 
					recalc.CalculateCosts( mCurrentUser, GroupId, Weekendings, CostType.Actual );
					Weekendings.Clear();
				}
			}
		}

		/// <summary>
		/// The navigation date is set before ChangeToWeekending, which passes it to the view. If
		/// the resulting week equals mWeekending, nothing reloads.
		/// </summary>
		private void SetDate( DateTime toDate )
		{
			this.m_navigationDate = toDate;
			ChangeToWeekending( m_navigationDate );
		}


		/// <summary>
		/// Moves one week forward: seven days are added to the navigation date, and
		/// DateUtilities.Weekending snaps the result using the configured start day.
		/// </summary>
		public void NavigateNextDate()
		{
			SetDate( DateUtilities.Weekending(m_navigationDate.AddDays( 7 ), StartDayOfWeek) );
		}

		
		public void NavigatePreviousDate()
		{
			SetDate(DateUtilities.Weekending(m_navigationDate.AddDays(-7), StartDayOfWeek));
		}

		
		/// <summary>
		/// The chosen date is snapped with DateUtilities.Weekending and the configured start day
		/// before navigating.
		/// </summary>
		public void NavigateToDate( DateTime toDate )
		{
			SetDate( DateUtilities.Weekending( toDate, StartDayOfWeek ) );
		}
		#endregion
	}
}

/*
 * Presents a list of rosters for one site and a chosen status, and carries out actions on the
 * rosters the user picks: lock, unlock, delete, activate, complete, reactivate and recalculate
 * costs. Public entry points such as Search, DisplaySchedules and DisplayCompleted attach the
 * presenter to the view, fill it through DoDisplay and then block on the view's Display call. The
 * presenter keeps the current site, area, status mode, date filter and selected roster, and the
 * view's IsVisible checks read that state when it filters. Payroll actions group the chosen
 * rosters by roster cycle end, group and cost type, build one payroll container per group, and act
 * only on rosters that raise no warnings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;
using RENDALOR.Security;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters.RosterList;

namespace Workforce.Views.Presenters
{

    public class RosterListPresenter : IDisposable
    {

        #region Members

        private static readonly ILog log = LogManager.GetLogger( typeof ( RosterListPresenter ) );
        /// <summary>
        /// When true, FilterView does nothing, so Search can set both filter dates and then filter
        /// once.
        /// </summary>
        private bool m_disableFilter = false;
        /// <summary>
        /// True only while Search runs; it hides the completed status choice.
        /// </summary>
        private bool m_searchMode = false;
        private IRosterListView m_view = null;
        private IRosterManager m_rosterManager = null;
        private IAreaManager m_areaManager = null;
        private IRosterDetailManager m_rosterDetailManager = null;
		private ShiftPayrollEngine m_shiftEngine = null;
		private PayrollPreprocesser m_preProcesser = null;
        private IRosterCalculator m_rosterCalculator = null;
        private IWeeklyStatusManager m_weeklyStatusManager = null;
        private IPayrollActivityManager m_payrollActivityManager = null;
        private SecurityManager m_securityManager;
        private IRosterExportManager m_rosterExportManager;
        /// <summary>
        /// Guid.Empty means no site chosen yet, and AddSites then takes the first site it lists.
        /// </summary>
        private Guid m_currentSiteId = Guid.Empty;
        /// <summary>
        /// Guid.Empty means no area filter.
        /// </summary>
        private Guid m_currentAreaId = Guid.Empty;
        private IConfiguration m_configuration = null;
        private Roster m_selectedRoster = null;
        private RosterListMode m_mode = RosterListMode.None;
        /// <summary>
        /// DateTime.MinValue means the start date filter is off. The same rule holds for
        /// m_filterEnd.
        /// </summary>
        private DateTime m_filterStart = DateTime.MinValue;
        private DateTime m_filterEnd = DateTime.MinValue;
		/// <summary>
		/// Read once in the constructor and used with m_cycle to work out each roster's cycle end
		/// date.
		/// </summary>
		private DateTime m_rosterCycleStart = DateTime.MinValue;
        private RosterCycle m_cycle;
        private int m_startDayOfWeek;

        #endregion

        #region Constructor

        /// <summary>
        /// Every dependency is required, and a null throws ArgumentNullException naming that
        /// parameter. The roster cycle type, first day of week and cycle start date are read from
        /// configuration here only once. The cycle type defaults to 0 and the first day to Monday
        /// when they are not set.
        /// </summary>
        public RosterListPresenter( IRosterListView view, IRosterManager rosterManager, IRosterDetailManager rosterDetailManager, IAreaManager areaManager, IConfiguration configuration, ShiftPayrollEngine shiftPayrollEngine, PayrollPreprocesser payrollPreprocesser, IPayrollActivityManager payrollActivityManager, IRosterCalculator rosterCalculator, IWeeklyStatusManager weeklyStatusManager, SecurityManager securityManager, IRosterExportManager rosterExportManager )
        {

            if ( view == null )
            {
                throw new ArgumentNullException( "view" );
            }
            else
            {
                m_view = view;
            }

            if ( rosterManager == null )
            {
                throw new ArgumentNullException( "rosterManager" );
            }
            else
            {
                m_rosterManager = rosterManager;
            }

            if ( areaManager == null )
            {
                throw new ArgumentNullException( "areaManager" );
            }
            else
            {
                m_areaManager = areaManager;
            }

			if ( shiftPayrollEngine == null )
			{
				throw new ArgumentNullException( "shiftPayrollEngine" );
			}
			else
			{
				m_shiftEngine = shiftPayrollEngine;
			}
			if ( payrollPreprocesser == null )
			{
				throw new ArgumentNullException( "payrollPreprocesser" );
			}
			else
			{
				m_preProcesser = payrollPreprocesser;
			}

			if ( rosterDetailManager == null )
			{
				throw new ArgumentNullException( "rosterDetailManager" );
			}
			else
			{
				m_rosterDetailManager = rosterDetailManager;
			}
			if ( configuration == null )
			{
				throw new ArgumentNullException( "configuration" );
			}
			else
			{
				m_configuration = configuration;
			}

            if ( payrollActivityManager == null )
            {
                throw new ArgumentNullException( "payrollActivityManager" );
            }
            else
            {
                m_payrollActivityManager = payrollActivityManager;
            }
            if ( rosterCalculator == null )
            {
                throw new ArgumentNullException( "rosterCalculator" );
            }
            else
            {
                m_rosterCalculator = rosterCalculator;
            }
            if ( weeklyStatusManager == null )
            {
                throw new ArgumentNullException( "weeklyStatusManager" );
            }
            else
            {
                m_weeklyStatusManager = weeklyStatusManager;
            }
            if ( securityManager == null )
            {
                throw new ArgumentNullException( "securityManager" );
            }
            else
            {
                m_securityManager = securityManager;
            }

            if ( rosterExportManager == null )
            {
                throw new ArgumentNullException( "rosterExportManager" );
            }
            else
            {
                m_rosterExportManager = rosterExportManager;
            }
            m_cycle = ( RosterCycle )m_configuration.GetInt( SiteSettingConfigSwitches.RosterCycleId, 0 );
            m_startDayOfWeek = ( int )m_configuration.GetValue( SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Monday );
			m_rosterCycleStart = m_configuration.GetValue<DateTime>( SiteSettingConfigSwitches.RosterCycleStartDate );

        }

        #endregion

        #region Properties

        public Roster SelectedRoster { get { return this.m_selectedRoster; } }

        public Guid SiteId
        {
            get
            {
                return m_currentSiteId;
            }
        }

        public Boolean IsFilteredByArea
        {
            get
            {
                return ( m_currentAreaId != Guid.Empty );
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Decides whether the view shows a roster. A null roster is never visible. Otherwise each
        /// active filter must pass: matching area, week start on or after the start date, and week
        /// end on or before the end date. Each test runs only while the earlier ones pass.
        /// </summary>
        public bool IsVisible( Roster roster )
        {
            if ( roster != null )
            {
                Boolean isVisible = true;

                if ( IsFilteredByArea )
                    isVisible = ( roster.Area.Id == m_currentAreaId );

                if ( isVisible && IsStartDateFilterEnabled )
                    isVisible = ( roster.Weekstarting >= m_filterStart );

                if ( isVisible && IsEndDateFilterEnabled )
                    isVisible = ( roster.Weekending <= m_filterEnd );

                return isVisible;
            }
            return false;
        }

        /// <summary>
        /// Fills the site list for the configured group. If no site is chosen yet, the first site
        /// returned becomes current. The view marks a site as selected by comparing its SiteId with
        /// m_currentSiteId.
        /// </summary>
        private void AddSites()
        {
            Collection<Area> sites = m_areaManager.RetrieveSiteList( m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ) );
            foreach ( Area site in sites )
            {
                if ( m_currentSiteId == Guid.Empty )
                    m_currentSiteId = site.Id;
                m_view.AddSite( site, ( site.SiteId == m_currentSiteId ) );
            }
        }

        /// <summary>
        /// Lists only the active areas of the given site.
        /// </summary>
        private void AddAreas( Guid siteId )
        {
            Collection<Area> areaList = m_areaManager.RetrieveActiveAreaList( siteId );
            foreach ( Area area in areaList )
            {
                m_view.AddArea( area );
            }
        }

        /// <summary>
        /// Maps the list mode to the roster status passed to the roster query. RosterListMode.None
        /// and any unmapped mode give RosterStatus.None.
        /// </summary>
        private RosterStatus CurrentStatus
        {
            get
            {
                switch ( m_mode )
                {
                    case RosterListMode.CompletedRosters:
                        return RosterStatus.Completed;
                    case RosterListMode.RostersBeingWorked:
                        return RosterStatus.InProgress;
                    case RosterListMode.Schedules:
                        return RosterStatus.Scheduled;
                    case RosterListMode.TemplateRosters:
                        return RosterStatus.Template;
                    case RosterListMode.Shifts:
                        return RosterStatus.Shift;
                    default:
                        return RosterStatus.None;
                }
            }
        }

        /// <summary>
        /// Fetches the group's rosters with the current status, keeps those whose area belongs to
        /// the site, and sorts them newest week ending first. The first roster added, the latest,
        /// becomes the selection. If none match, m_selectedRoster stays null, because it is cleared
        /// here.
        /// </summary>
        private void AddRosters( Guid groupId, Guid siteId )
        {
            IOrderedEnumerable<Roster> rosterEntityList;
            m_selectedRoster = null;

            rosterEntityList = m_rosterManager.RetrieveList( groupId, CurrentStatus ).Where( o => o.Area.SiteId == siteId ).OrderByDescending( o => o.Weekending );

            foreach ( Roster roster in rosterEntityList )
            {
                if ( m_selectedRoster == null )
                    ChangeSelectedRoster( roster );
                m_view.AddRoster( roster );
            }
        }

        /// <summary>
        /// Offers the status choices, marking the current mode as selected. Completed rosters are
        /// left out in search mode.
        /// </summary>
        private void AddStatus()
        {
            m_view.AddStatus( RosterListMode.Schedules, ( RosterListMode.Schedules == m_mode ) );
            m_view.AddStatus( RosterListMode.RostersBeingWorked, ( RosterListMode.RostersBeingWorked == m_mode ) );
            m_view.AddStatus( RosterListMode.TemplateRosters, ( RosterListMode.TemplateRosters == m_mode ) );
            if ( !m_searchMode )
                m_view.AddStatus( RosterListMode.CompletedRosters, ( RosterListMode.CompletedRosters == m_mode ) );
            m_view.AddStatus( RosterListMode.Shifts, ( RosterListMode.Shifts == m_mode ) );
        }


        private Boolean IsStartDateFilterEnabled
        {
            get
            {
                return ( m_filterStart != DateTime.MinValue );
            }
        }

        private Boolean IsEndDateFilterEnabled
        {
            get
            {
                return ( m_filterEnd != DateTime.MinValue );
            }
        }



        /// <summary>
        /// A null area is ignored. Otherwise the view filters again without reloading data.
        /// </summary>
        public void ChangeArea( Area area )
        {
            if ( area != null )
            {
                m_currentAreaId = area.Id;

                FilterView();
            }
        }

        /// <summary>
        /// Does nothing when the date is unchanged. Otherwise it stores the date, shows it in the
        /// view's From field and filters again.
        /// </summary>
        public void ChangeFilterStartDate( DateTime dateTime )
        {
            if ( m_filterStart != dateTime )
            {
                m_filterStart = dateTime;
                m_view.DateFrom = m_filterStart;
                FilterView();
            }
        }

        /// <summary>
        /// Same pattern as the start date, for the upper bound on Weekending.
        /// </summary>
        public void ChangeFilterEndDate( DateTime dateTime )
        {
            if ( m_filterEnd != dateTime )
            {
                m_filterEnd = dateTime;
                m_view.DateTo = m_filterEnd;
                FilterView();
            }
        }

        /// <summary>
        /// Skipped while m_disableFilter is set. BeginUpdate and EndUpdate are paired in
        /// try/finally, so the view leaves update mode even if Filter throws.
        /// </summary>
        private void FilterView()
        {
            if ( !m_disableFilter )
            {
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

        /// <summary>
        /// Changing the site clears the area filter and rebuilds the whole view. A null site is
        /// ignored.
        /// </summary>
        public void ChangeSite( Area site )
        {
            if ( site != null )
            {
                m_currentSiteId = site.SiteId;
                m_currentAreaId = Guid.Empty;
                DoDisplay();
            }
        }

        /// <summary>
        /// A null selection is ignored, so the previous selection and buttons stay. Select is
        /// enabled only for a roster that is not user-locked.
        /// </summary>
        public void ChangeSelectedRoster( Roster newSelection )
        {
            if ( newSelection != null )
            {
                m_selectedRoster = newSelection;
                SetupLockButtons();
                m_view.IsSelectButtonEnabled = ( ( m_selectedRoster != null ) && !m_selectedRoster.IsUserLocked );
            }
        }

        /// <summary>
        /// Disables both lock commands and then enables exactly one, based on the selected roster's
        /// lock flag. With no selection, both stay disabled.
        /// </summary>
        private void SetupLockButtons()
        {
            m_view.IsLockCommandEnabled = false;
            m_view.IsUnlockCommandEnabled = false;
            if ( m_selectedRoster != null )
            {
                if ( m_selectedRoster.IsUserLocked )
                {
                    m_view.IsUnlockCommandEnabled = true;
                }
                else
                {
                    m_view.IsLockCommandEnabled = true;
                }
            }
        }

        /// <summary>
        /// Acts only when the mode changes. If it is the same, nothing is redrawn, and that is why
        /// Display calls DoDisplay itself in that case.
        /// </summary>
        public void ChangeRosterStatus( RosterListMode mode )
        {
            if ( mode != m_mode )
            {
                m_mode = mode;
                m_view.SetRosterMode( m_mode );
                SetupCommands();
                DoDisplay();
            }
        }

        /// <summary>
        /// Sets which commands each mode allows. Completed rosters can only be uncompleted. Only
        /// schedules can be activated. RosterListMode.None matches no case and leaves the flags as
        /// they were.
        /// </summary>
        private void SetupCommands()
        {
            switch ( m_mode )
            {
                case RosterListMode.Schedules:
                    {
                        m_view.IsDeleteCommandEnabled = true;
                        m_view.IsCompleteCommandEnabled = true;
                        m_view.IsUncompleteCommandEnabled = false;
                        m_view.IsActivateCommandEnabled = true;
                        m_view.IsRecalculateCommandEnabled = true;
                        break;
                    }
                case RosterListMode.RostersBeingWorked:
                    {
                        m_view.IsDeleteCommandEnabled = true;
                        m_view.IsCompleteCommandEnabled = true;
                        m_view.IsUncompleteCommandEnabled = false;
                        m_view.IsActivateCommandEnabled = false;
                        m_view.IsRecalculateCommandEnabled = true;
                        break;
                    }
                case RosterListMode.TemplateRosters:
                    {
                        m_view.IsDeleteCommandEnabled = true;
                        m_view.IsCompleteCommandEnabled = false;
                        m_view.IsUncompleteCommandEnabled = false;
                        m_view.IsActivateCommandEnabled = false;
                        m_view.IsRecalculateCommandEnabled = true;
                        break;
                    }
                case RosterListMode.CompletedRosters:
                    {
                        m_view.IsDeleteCommandEnabled = false;
                        m_view.IsCompleteCommandEnabled = false;
                        m_view.IsUncompleteCommandEnabled = true;
                        m_view.IsActivateCommandEnabled = false;
                        m_view.IsRecalculateCommandEnabled = false;
                        break;
                    }
                case RosterListMode.Shifts:
                    {
                        m_view.IsDeleteCommandEnabled = true;
                        m_view.IsCompleteCommandEnabled = false;
                        m_view.IsUncompleteCommandEnabled = false;
                        m_view.IsActivateCommandEnabled = false;
                        m_view.IsRecalculateCommandEnabled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds the view inside one update. The steps run in order: clear, check the unlock
        /// permission, sites, areas, rosters, status choices. AddSites must come before AddAreas
        /// and AddRosters because it may pick the current site they use.
        /// </summary>
        private void DoDisplay()
        {
            m_view.BeginUpdate();
            try
            {
                m_view.Clear();
                m_view.CanUnlockRosters = m_securityManager.HasAccessTo( SecurityFlag.RosterUnlockExecute );
                this.AddSites();
                this.AddAreas( this.m_currentSiteId );
                this.AddRosters( m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ), this.m_currentSiteId );
                this.AddStatus();
            }
            finally
            {
                m_view.EndUpdate();
            }
        }


        /// <summary>
        /// Opens the list as a picker limited to one week, and returns the picked roster's Id or
        /// Guid.Empty if the dialog is cancelled or nothing is selected. RosterStatus.Completed and
        /// any unmapped status fall through to Schedules.
        /// </summary>
        public Guid Search( Guid siteId, DateTime weekending, RosterStatus rosterStatus )
        {
            m_view.AttachPresenter( this );
            try
            {
                m_currentSiteId = siteId;
                m_searchMode = true;

                switch ( rosterStatus )
                {
                    case RosterStatus.Scheduled:
                        this.ChangeRosterStatus( RosterListMode.Schedules );
                        break;
                    case RosterStatus.InProgress:
                        this.ChangeRosterStatus( RosterListMode.RostersBeingWorked );
                        break;
                    case RosterStatus.Shift:
                        this.ChangeRosterStatus( RosterListMode.Shifts );
                        break;
                    case RosterStatus.Template:
                        this.ChangeRosterStatus( RosterListMode.TemplateRosters );
                        break;
                    default:
                        this.ChangeRosterStatus( RosterListMode.Schedules );
                        break;
                }
                // The filter is turned off while both dates are set, so the view filters once
                // below and not after each date change.
                m_view.BeginUpdate();
                m_view.IsCommandToolbarVisible = false;
                m_disableFilter = true;
                try
                {
                    // The start date is six days before the week ending. For a week ending on the
                    // 14th, the filter keeps rosters starting on or after the 8th and ending on or
                    // before the 14th.
                    this.ChangeFilterStartDate( weekending.AddDays( -6 ) );
                    this.ChangeFilterEndDate( weekending );
                }
                finally
                {
                    m_disableFilter = false;
                }
                m_view.EndUpdate();
                FilterView();
                if ( m_view.Display() && m_view.SelectedRoster != null )
                {

                    return m_view.SelectedRoster.Id;
                }
            }
            finally
            {
                // Clears search state whatever happens, so later Display calls show every date and
                // the completed status again.
                m_view.DetachPresenter();
                m_searchMode = false;
                m_filterStart = DateTime.MinValue;
                m_filterEnd = DateTime.MinValue;
            }
            return Guid.Empty;
        }

        public Guid DisplayCompleted( Area site )
        {
            return Display( site, RosterListMode.CompletedRosters );
        }

        public Guid DisplaySchedules( Area site )
        {
            return Display( site, RosterListMode.Schedules );
        }

        public Guid DisplayShifts( Area site )
        {
            return Display( site, RosterListMode.Shifts );
        }

        /// <summary>
        /// Shared by the Display* methods. It sets the site and mode, fills the view and shows it
        /// modally. If the mode is unchanged, DoDisplay is called directly, because
        /// ChangeRosterStatus would skip the refresh.
        /// </summary>
        private Guid Display( Area site, RosterListMode mode )
        {
            Guid result = Guid.Empty;
            m_view.AttachPresenter( this );
            try
            {

                m_currentSiteId = site.Id;

                if ( mode == m_mode )
                    DoDisplay();
                else
                    this.ChangeRosterStatus( mode );

                if ( m_view.Display() && m_view.SelectedRoster != null )
                    result = m_view.SelectedRoster.Id;
            }
            finally
            {
                m_view.DetachPresenter();
            }
            return result;
        }

        /// <summary>
        /// Reactivates a completed roster. It refuses when the roster is user-locked or when its
        /// cycle's weekly status shows the payroll was already sent or exported. If an export was
        /// only prepared, the user must confirm, and the status is then set back to
        /// PreProcessingCompleted before activation. It returns true once activation was attempted,
        /// even if ActivateRoster returned warnings.
        /// </summary>
        public bool UncompleteRoster( Roster roster )
        {
            if ( roster != null )
            {
                if ( roster.IsUserLocked )
                {
                    m_view.ShowValidationError( "Roster is Locked, please contact your payroll officer for details", "Roster is Locked" );
                    return false;
                }
                else
                {
                    // The weekly status is kept per cycle end and group, so the roster's week
                    // ending is first mapped to its cycle end.
                    DateTime cycleEnd = DateUtilities.RosterCycleEndDate( roster.Weekending, m_rosterCycleStart, m_cycle );
                    WeeklyStatus weeklyStatus = m_weeklyStatusManager.Retrieve( cycleEnd, roster.Area.GroupId );
                    if ( weeklyStatus != null )
                    {
                        if ( weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.ConfirmationSent
                            || weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.ExportCompleted )
                        {
                            m_view.ShowValidationError( string.Format( "{0} has already been sent to payroll. So cannot be reactivated", StringUtilities.GetStringValue( m_cycle ) ), "Warning" );
                            return false;
                        }
                        else if ( weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.ExportPrepared )
                        {
                            if ( m_view.DisplayPrompt( "Reactiving this roster will reset any manual adjustments added to the financials\nAre you sure?", "Please Choose..." ) )
                            {
                                weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.PreProcessingCompleted;
                                m_weeklyStatusManager.Update( cycleEnd, weeklyStatus.GroupId, weeklyStatus );
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    List<Roster> rosters = new List<Roster>();
                    rosters.Add( roster );

                    this.ActivateRoster( rosters );
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null roster is ignored. The lock buttons are refreshed from the selected roster, not
        /// from the argument.
        /// </summary>
        public void LockRoster( Roster roster )
        {
            if ( roster != null )
            {
                m_rosterManager.LockRoster(roster);
                SetupLockButtons();
                
            }
        }

        public void UnlockRoster( Roster roster )
        {
            if ( roster != null )
            {
                m_rosterManager.UnlockRoster( roster );
                SetupLockButtons();

            }
        }


        /// <summary>
        /// Deletes the current selection. A null selection does nothing.
        /// </summary>
        public void DeleteRoster()
        {
            DeleteRoster( m_selectedRoster );
        }

        /// <summary>
        /// Completed rosters are never deleted. After the user confirms, the roster is deleted,
        /// then the export records for each week of its cycle are removed, and then it leaves the
        /// view. This path reads the cycle settings from configuration again rather than from the
        /// cached fields.
        /// </summary>
        public void DeleteRoster( Roster roster )
        {
            if ( roster != null )
            {
                if ( roster.RosterStatus != RosterStatus.Completed )
                {
                    if ( m_view.DisplayPrompt( string.Format( "Are you sure you want to delete this roster: {0}", roster.Description ), "Please Choose..." ) )
                    {
                        m_rosterManager.Delete( roster.Id );
                        DateTime cycleEnd = DateUtilities.RosterCycleEndDate( roster.Weekending, m_configuration.GetValue<DateTime>( SiteSettingConfigSwitches.RosterCycleStartDate ), ( RosterCycle )m_configuration.GetInt( SiteSettingConfigSwitches.RosterCycleId ) );
                        DateTime cycleBegining = DateUtilities.RosterCycleStartDate( roster.Weekending, m_configuration.GetValue<DateTime>( SiteSettingConfigSwitches.RosterCycleStartDate ), ( RosterCycle )m_configuration.GetInt( SiteSettingConfigSwitches.RosterCycleId ) );

                        // Cycle start plus six days gives the first week's end. Stepping by seven
                        // reaches each later week end up to the cycle end. For a cycle from the
                        // 1st to the 28th, it removes exports dated the 7th, 14th, 21st and 28th.
                        cycleBegining = cycleBegining.AddDays( 6 );
                        while ( cycleBegining <= cycleEnd )
                        {
                            m_rosterExportManager.Remove( cycleBegining, roster.Area.Id );
                            cycleBegining = cycleBegining.AddDays( 7 );
                        }
                        m_view.Remove( roster );

                        SetupLockButtons();
                    }
                }

            }
        }

		/// <summary>
		/// Builds one payroll container per cycle, group and cost type, using the current user's
		/// id. It checks each matching roster against that container and activates only the rosters
		/// with no warnings. Activated rosters leave the view. Every warning found is returned, and
		/// the wait cursor is always cleared.
		/// </summary>
		public IEnumerable<PayrollWarning> ActivateRoster(IEnumerable<Roster> rosterList)
		{
			List<PayrollWarning> result = new List<PayrollWarning>();

            m_view.WaitCursorOn();
            try
            {

                List<Weekending> cycles = BuildPeriodEndingList(rosterList);
                foreach (Weekending date in cycles)
                {
                    PayrollContainer container = m_rosterCalculator.CalculateContainer(m_securityManager.UserToken.Id, date.Date, date.GroupId, date.CostType);
                    bool isActivated = (date.CostType == CostType.Actual);
                    // Picks the rosters that produced this key: same group, same cycle end, and an
                    // activation state that matches the cost type. Each roster is therefore
                    // handled exactly once.
                    IEnumerable<Roster> rosterListItem = rosterList.Where(o => (o.Area.GroupId == date.GroupId) && (DateUtilities.RosterCycleEndDate(o.Weekending, this.m_rosterCycleStart, this.m_cycle) == date.Date) && (o.IsActivated == isActivated));
                    foreach (Roster roster in rosterListItem)
                    {
                        IEnumerable<PayrollWarning> warnings = PayrollWarningGenerator.VerifyRosterForActivation(roster, container);
                        result.AddRange(warnings);
                        if (!warnings.Any())
                        {
                            if (m_rosterCalculator.ActivateRoster(roster, container))
                            {
                                m_view.Remove(roster);

                            }
                        }
                    }
                }
            }
            finally
            {
                m_view.WaitCursorOff();
            }
			return result;
		}

        /// <summary>
        /// For each cycle and group found, it builds both the budget and actual containers under
        /// the support user. If either gives calculation warnings, neither is recalculated. All
        /// warnings are returned.
        /// </summary>
        public IEnumerable<PayrollWarning> RecalculateCosts(IEnumerable<Roster> rosters)
        {
            List<PayrollWarning> result = new List<PayrollWarning>();
            List<Weekending> cycles = BuildPeriodEndingList(rosters);
            foreach (Weekending date in cycles)
            {
                PayrollContainer containerA = m_rosterCalculator.CalculateContainer(SecurityUser.SupportUser.Id, date.Date, date.GroupId, CostType.Budget);
                PayrollContainer containerB = m_rosterCalculator.CalculateContainer(SecurityUser.SupportUser.Id, date.Date, date.GroupId, CostType.Actual);

                List<PayrollWarning> warningCollection = new List<PayrollWarning>();
                warningCollection.AddRange(PayrollWarningGenerator.VerifyRosterForCalculation(containerA));
                warningCollection.AddRange(PayrollWarningGenerator.VerifyRosterForCalculation(containerB));
                result.AddRange(warningCollection);
                if (!warningCollection.Any())
                {
                    {
                        m_rosterCalculator.RecalculateCosts(containerA);
                        m_rosterCalculator.RecalculateCosts(containerB);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reduces the rosters to distinct keys of cycle end, group and cost type, where activated
        /// rosters use Actual and the rest use Budget. For example, three rosters in one group and
        /// cycle, two activated and one not, give two entries. The order of first appearance is
        /// kept.
        /// </summary>
        private List<Weekending> BuildPeriodEndingList(IEnumerable<Roster> list)
        {
            List<Weekending> cycles = new List<Weekending>();
            foreach (Roster roster in list)
            {
                DateTime cycleEnd = DateUtilities.RosterCycleEndDate(roster.Weekending, m_rosterCycleStart, m_cycle);

                CostType ct = roster.IsActivated ? CostType.Actual : CostType.Budget;

                if (!cycles.Any(o => o.CostType == ct && o.Date == cycleEnd && o.GroupId == roster.Area.GroupId))
                {

                    Weekending weekending = new Weekending();
                    weekending.CostType = ct;
                    weekending.GroupId = roster.Area.GroupId;
                    weekending.Date = cycleEnd;
                    cycles.Add(weekending);
                }
            }
            return cycles;
        }

        /// <summary>
        /// Works like ActivateRoster, but containers are built under the support user, each roster
        /// gets the completion check, and CompleteRoster runs only on rosters without warnings.
        /// Completed rosters leave the view.
        /// </summary>
        public IEnumerable<PayrollWarning> CompleteRoster(IEnumerable<Roster> rosterList)
        {
            List<PayrollWarning> result = new List<PayrollWarning>();


            m_view.WaitCursorOn();
            try
            {
                List<Weekending> cycles = BuildPeriodEndingList(rosterList);

                foreach (Weekending date in cycles)
                {
                    PayrollContainer container = m_rosterCalculator.CalculateContainer(SecurityUser.SupportUser.Id, date.Date, date.GroupId, date.CostType);

                    bool isActivated = (date.CostType == CostType.Actual);

                    IEnumerable<Roster> rosterListItem = rosterList.Where(o => (o.Area.GroupId == date.GroupId) && (DateUtilities.RosterCycleEndDate(o.Weekending, this.m_rosterCycleStart, this.m_cycle) == date.Date) && (o.IsActivated == isActivated));
                    foreach (Roster roster in rosterListItem)
                    {
                        IEnumerable<PayrollWarning> warnings = PayrollWarningGenerator.VerifyRosterForCompletion(roster, container);
                        result.AddRange(warnings);
                        if (!warnings.Any())
                        {
                            if (m_rosterCalculator.CompleteRoster(roster, container))
                            {
                                m_view.Remove(roster);

                            }
                        }
                    }
                }
            }
            finally
            {
                m_view.WaitCursorOff();
            }
            return result;
        }

        #endregion

		#region IDisposable Members
		/// <summary>
		/// Disposing the presenter also disposes the view it was given.
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}
		#endregion

	}
}

/*
 * Runs the weekly financials screen for one site and one weekending. Display clones the chosen
 * site and attaches itself to the view. It then builds the lookup tables, site and area lists,
 * weekly status, payroll rows and notes, and clears that state once the view's Display returns.
 * Filters (ShowUnprocessedOnly, FilterBySundry, ChangeArea) only ask the view to re-filter, which
 * it does through IsVisible; ChangeSite, ChangeWeekending and ChangeCostType reload data. Approval
 * and area edits collect in m_updated until Save writes them in one transaction. Process,
 * Forecast, Finalise, Unfinalise, ClearPayroll and RecalculateRosterCosts change the stored data
 * through the managers and roster calculator, then refresh, which recomputes the status indicator
 * and button states.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using RENDALOR.Security;
using System.Drawing;
using Workforce.LorlaTor.Services;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.WeeklyFinancials;
using Workforce.LorlaTor.Services.Rosters;

#endregion Using Directives

#region Namespace

namespace Workforce.Views.Presenters
{

    /// <summary>
    /// Presenter bound to a single view for its whole life; Dispose disposes that view, so the
    /// caller owning the presenter also owns the view's lifetime.
    /// </summary>
    public class WeeklyFinancialPresenter : IDisposable
    {
        #region Constants

        /// <summary>
        /// Minutes allowed for the transaction scopes in Finalise, Process and Unfinalise, which do
        /// many writes in one scope; Save, ClearPayroll and RecalculateRosterCosts use the default
        /// scope instead.
        /// </summary>
        private const int LongTransactionTimeoutMins
            = 10;

        #endregion Constants

        #region Local Data

        /// <summary>
        /// Period being shown; set by Display and ChangeWeekending and used for the weekly status
        /// lookup, the roster list and the roster cycle status query. Cleanup does not reset it.
        /// </summary>
        private DateTime m_currentWeekending
            = DateTime.MinValue;

        private IPayrollActivityManager m_payrollManager;
        private IAreaManager m_areaManager;
        private IDayTypeManager m_dayTypeManager;
        private IPenaltyManager m_penaltyManager;
        private IPayItemTypeManager m_payItemTypeManager;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private ShiftPayrollEngine m_shiftEngine;
        private PayrollPreprocesser m_preProcesser;
        private INoteManager m_noteManager;

        private IRosterManager m_rosterManager;
        private IPayrollInterface m_payrollInterface;
        private IEmployeeManager m_employeeManager;
        private IRosterCalculator m_rosterCalculator;
        private ILeaveBalanceActivityManager mLeaveBalanceActivityManager;

        /// <summary>
        /// Read from configuration at the start of Display; it only drives wording (week,
        /// fortnight, month) in headers, labels and prompts. Before Display runs it holds the enum
        /// default.
        /// </summary>
        private RosterCycle m_cycle;

        /// <summary>
        /// Site whose data is shown: AddPayroll keeps rows whose area's SiteId matches its Id, and
        /// the weekly status is looked up by its GroupId. Most workflow methods dereference it
        /// without a null check.
        /// </summary>
        private Area m_currentSite;
        /// <summary>
        /// Area filter for IsVisible; null or an Area with Guid.Empty id (the "All" entry) shows
        /// every area.
        /// </summary>
        private Area m_currentArea;

        /// <summary>
        /// Honoured by IsVisible only while the cost type is Actual; when set, rows with a non-zero
        /// ProcessRecord are hidden.
        /// </summary>
        private bool m_IsFilterByUnproccesed = false;
        private bool m_IsFilteredBySundry = false;
        /// <summary>
        /// Read together with m_IsFilteredBySundry: flag true with NA means "any sundry"
        /// (ShowAllSundries), flag false means no sundry filtering at all.
        /// </summary>
        private PayItemSundryType m_filterSundryType = PayItemSundryType.NA;

        /// <summary>
        /// Null until DisplayWeeklyStatus finds a record for the weekending and site group, and
        /// again after Cleanup; AddPayroll and AddNotes add nothing while it is null.
        /// </summary>
        private WeeklyStatus m_weeklyStatus;
        private IConfiguration m_configuration;

        /// <summary>
        /// Derived from m_weeklyStatus (and the roster cycle status) by RetrieveWeeklyIndicator;
        /// SetWeekIndicator turns it into header text and colour and SetButtonState into enabled
        /// and visible buttons.
        /// </summary>
        private WeeklyIndicator m_weeklyIndicator;

        private SecurityUser m_user;
        private SecurityManager m_securityManager;
        private ISystemNoteManager m_systemNoteManager;
        /// <summary>
        /// Selects which payroll rows are loaded: Actual for processed figures, Budget for the
        /// forecast written by Forecast.
        /// </summary>
        private CostType m_currentCostType = CostType.Actual;
        /// <summary>
        /// Filled by LoadLookupTables and read by SundryHeader; Dictionary.Add throws on a repeated
        /// id, which is why the tables are cleared before each reload.
        /// </summary>
        private readonly Dictionary<Guid, string> m_penaltyLookup = new Dictionary<Guid, string>(); //penalty Id, name
        private readonly Dictionary<int, string> m_dayTypeLookup = new Dictionary<int, string>(); //DayTypeId, name

        /// <summary>
        /// Every pay item type, searched linearly by id and sub-target id in
        /// RetrieveCachedItemType.
        /// </summary>
        private readonly List<PayItemType> m_payItemTypelookup = new List<PayItemType>();

        IWeeklyFinancialView m_view;

        /// <summary>
        /// Rows currently shown, in the same order as they were added to the view (employee id,
        /// then ApplicableFrom); IsUnallocated scans it to highlight rows.
        /// </summary>
        private readonly List<PayrollActivity> m_payroll = new List<PayrollActivity>();
        /// <summary>
        /// Rows edited since the last Save or Cancel; each row is held at most once because the
        /// setters check Contains first.
        /// </summary>
        private readonly List<PayrollActivity> m_updated = new List<PayrollActivity>();

        #endregion Local Data

        #region Logger

        private static readonly log4net.ILog log
            = log4net.LogManager.GetLogger(typeof(WeeklyFinancialPresenter));

        #endregion Logger

        #region Construction

        /// <summary>
        /// Checks each dependency for null, throwing ArgumentNullException, and stores it; the only
        /// other work is reading the auctions switch, with false passed as the fallback. No data is
        /// loaded until Display.
        /// </summary>
        public WeeklyFinancialPresenter(
            IWeeklyFinancialView view,
            SecurityUser user,
            IPayrollActivityManager payrollActivityManager,
            IAreaManager areaManager,
            IDayTypeManager dayTypeManager,
            IPenaltyManager penaltyManager,
            IPayItemTypeManager payItemTypeManager,
            ShiftPayrollEngine shiftEngine,
            PayrollPreprocesser preProcesser,
            IWeeklyStatusManager weeklyStatusManager,
            INoteManager noteManager,
            IConfiguration configuration,
            IRosterManager rosterManager,
            IPayrollInterface payrollInterface,
            IEmployeeManager employeeManager,
            IRosterCalculator rosterCalculator,
            SecurityManager securityManager,
            ISystemNoteManager systemNoteManager,
            ILeaveBalanceActivityManager leaveBalanceActivityManager)
        {
            #region Argument Checking

            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;

            if (user == null)
                throw new ArgumentNullException("user");

            m_user = user;

            if (payrollActivityManager == null)
                throw new ArgumentNullException("payrollActivityManager");

            m_payrollManager = payrollActivityManager;

            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");

            m_employeeManager = employeeManager;

            if (areaManager == null)
                throw new ArgumentNullException("areaManager");

            m_areaManager = areaManager;

            if (dayTypeManager == null)
                throw new ArgumentNullException("dayTypeManager");

            m_dayTypeManager = dayTypeManager;

            if (penaltyManager == null)
                throw new ArgumentNullException("penaltyManager");

            m_penaltyManager = penaltyManager;

            if (payItemTypeManager == null)
                throw new ArgumentNullException("payItemTypeManager");

            m_payItemTypeManager = payItemTypeManager;

            if (shiftEngine == null)
                throw new ArgumentNullException("shiftCalculator");

            m_shiftEngine = shiftEngine;

            if (weeklyStatusManager == null)
                throw new ArgumentNullException("weeklyStatusManager");

            m_weeklyStatusManager = weeklyStatusManager;

            if (preProcesser == null)
                throw new ArgumentNullException("preProcesser");

            m_preProcesser = preProcesser;

            if (noteManager == null)
                throw new ArgumentNullException("noteManager");

            m_noteManager = noteManager;

            if (configuration == null)
                throw new ArgumentNullException("configuration");

            m_configuration = configuration;

            if (rosterManager == null)
                throw new ArgumentNullException("rosterManager");

            m_rosterManager = rosterManager;

            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");

            m_payrollInterface = payrollInterface;

            if (rosterCalculator == null)
                throw new ArgumentNullException("rosterCalculator");

            m_rosterCalculator = rosterCalculator;

            if(securityManager == null)
                throw new ArgumentNullException("securityManager");

            m_securityManager = securityManager;

            if (systemNoteManager == null)
                throw new ArgumentNullException("systemNoteManager");

            m_systemNoteManager = systemNoteManager;

            if (leaveBalanceActivityManager == null)
                throw new ArgumentNullException("leaveBalanceActivityManager");

            mLeaveBalanceActivityManager = leaveBalanceActivityManager;

            // Read once here; later configuration changes are not picked up unless the setter is
            // used.
            IsAuctionsEnabled = m_configuration.GetBoolean(SiteSettingConfigSwitches.RegistrationAuctionsEnabled, false);

            #endregion Argument Checking
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Null before Display has loaded a status, when the site has none for the weekending, and
        /// after Cleanup.
        /// </summary>
        public WeeklyStatus WeeklyStatus
        {
            get
            {
                return m_weeklyStatus;
            }
        }

        public bool IsAuctionsEnabled { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Reloads only when the type actually changes or forceRefresh is true; workflow actions
        /// pass true because the stored data changed even if the type stays the same. The view's
        /// CostType is set before the reload so the view shows the new mode while rows are added.
        /// </summary>
        private void ChangeCostType(CostType costType, bool forceRefresh)
        {
            if (costType != m_currentCostType || forceRefresh)
            {
                log.DebugFormat("Changing to CostType {0}", costType);
                m_currentCostType = costType;
                m_view.CostType = costType;
                DoPayrollDisplay();
            }
        }

        /// <summary>
        /// Choosing the type already shown does nothing, so no reload happens.
        /// </summary>
        public void ChangeCostType(CostType costType)
        {
            ChangeCostType(costType, false);
        }

        public SecurityUser User
        {
            get
            {
                return m_user;
            }
        }


        /// <summary>
        /// Comes from configuration on every read, not from the current site.
        /// </summary>
        public Guid GroupId
        {
            get
            {
                return m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            }
        }

        /// <summary>
        /// Returns a clone so callers cannot change the presenter's site through the returned
        /// object; null when no site is selected.
        /// </summary>
        public Area CurrentSite
        {
            get
            {
                if (m_currentSite == null)
                    return null;

                return (Area)m_currentSite.Clone();
            }
        }

        public DateTime CurrentWeekending
        {
            get
            {
                return m_currentWeekending;
            }
        }

        /// <summary>
        /// Queries the roster manager on each read using the site's GroupId and Id and the current
        /// weekending; an empty list is returned when no site is selected.
        /// </summary>
        public IEnumerable<Roster> WeeklyRosters
        {
            get
            {
                if (CurrentSite == null)
                    return new List<Roster>();

                return m_rosterManager.RetrieveList(CurrentSite.GroupId, CurrentSite.Id, m_currentWeekending);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Runs in Display's finally block once the view's Display returns: it detaches the
        /// presenter from the view and drops site, area, status, rows, pending edits and lookups.
        /// Weekending, cost type and filter flags are left as they were.
        /// </summary>
        private void Cleanup()
        {
            m_currentArea = null;
            m_currentSite = null;
            m_weeklyStatus = null;

            m_payroll.Clear();
            m_updated.Clear();

            m_view.RemovePresenter();

            ClearLookupTables();
        }

        private void ClearLookupTables()
        {
            m_penaltyLookup.Clear();
            m_dayTypeLookup.Clear();
            m_payItemTypelookup.Clear();
        }

        /// <summary>
        /// Clears first so repeated calls (each DoDisplay, for example after ChangeSite) don't hit
        /// duplicate keys. Only active day types are loaded, so an inactive day type id shows as
        /// "Unknown Leave Type" in SundryHeader.
        /// </summary>
        private void LoadLookupTables()
        {
            ClearLookupTables();

            Collection<Penalty> penalties = m_penaltyManager.RetrievePenalties();
            foreach (Penalty penalty in penalties)
            {
                m_penaltyLookup.Add(penalty.Id, penalty.Description);
            }

            Collection<DayType> dayTypes = m_dayTypeManager.RetrieveActiveList();
            foreach (DayType dayType in dayTypes)
            {
                m_dayTypeLookup.Add(dayType.Id, dayType.Description);
            }

            m_payItemTypelookup.AddRange(m_payItemTypeManager.RetrieveList());
        }

        /// <summary>
        /// Returns the first cached type with this id and sub-target id, or null when none matches.
        /// </summary>
        private PayItemType RetrieveCachedItemType(int targetId, int subTargetId)
        {
            return m_payItemTypelookup.Find(o => o.Id == targetId && o.PayItemSubTargetId == subTargetId);
        }

        /// <summary>
        /// Decides whether a row is shown, in this order: null rows are hidden, then the
        /// unprocessed filter (Actual only), then the area filter, then the sundry filter. The
        /// sundry filter only runs for rows that passed the area check. Example: with the
        /// PunchDeduction filter, a row whose SundryType is NA but whose pay item IsForWeekending
        /// is true is visible, while with the Overtime-style exact match it would need the same
        /// SundryType.
        /// </summary>
        public bool IsVisible(PayrollActivity payrollActivity)
        {
            if (payrollActivity != null)
            {
                if (m_currentCostType == CostType.Actual && m_IsFilterByUnproccesed && payrollActivity.ProcessRecord != 0)
                {
                    return false;
                }

                bool visible = true;
                // A Guid.Empty area id is the "All" entry added by AddAreas, so no area
                // restriction applies.
                if (m_currentArea != null && m_currentArea.Id != Guid.Empty)
                {
                    visible = m_currentArea.Id == payrollActivity.Area.Id;
                }

                if (visible && m_IsFilteredBySundry)
                {
                    // NA here means "any sundry": rows without a sundry type are hidden.
                    if (m_filterSundryType == PayItemSundryType.NA)
                    {
                        return (payrollActivity.PayItemType.SundryType != PayItemSundryType.NA);
                    }
                    else if (m_filterSundryType == PayItemSundryType.PunchDeduction)
                    {
                        // Weekending pay items are shown alongside punch deductions regardless of
                        // their own sundry type.
                        return (payrollActivity.PayItemType.SundryType == m_filterSundryType || payrollActivity.PayItemType.IsForWeekending);
                    }
                    else
                    {
                        return (payrollActivity.PayItemType.SundryType == m_filterSundryType);
                    }
                }
                else
                    return visible;
            }
            else
                return false;
        }

        /// <summary>
        /// Changes only the flag; the view re-runs IsVisible over its rows without reloading data.
        /// </summary>
        public void ShowUnprocessedOnly(bool onlyUnProcessed)
        {
            m_IsFilterByUnproccesed = onlyUnProcessed;
            m_view.Filter();
        }

        /// <summary>
        /// Sets the NA-with-flag combination that IsVisible reads as "every row that has some
        /// sundry type".
        /// </summary>
        public void ShowAllSundries()
        {
            m_filterSundryType = PayItemSundryType.NA;
            m_IsFilteredBySundry = true;
            m_view.Filter();
        }

        /// <summary>
        /// Passing NA turns sundry filtering off, unlike ShowAllSundries, which uses NA to mean all
        /// sundries.
        /// </summary>
        public void FilterBySundry(PayItemSundryType sundryType)
        {
            m_filterSundryType = sundryType;
            m_IsFilteredBySundry = (sundryType != PayItemSundryType.NA);
            m_view.Filter();
        }

        /// <summary>
        /// Picks the row's label by precedence: penalty name when PenaltyId is set, else day type
        /// name when PayItemTargetId is non-zero, else the pay item type's description. A null row
        /// gives an empty string. Lookups must have been loaded by DoDisplay first.
        /// </summary>
        public string SundryHeader(PayrollActivity payrollActivity)
        {
            StringBuilder builder = new StringBuilder();

            if (payrollActivity != null)
            {
                if (payrollActivity.PenaltyId != Guid.Empty)
                {
                    if (m_penaltyLookup.ContainsKey(payrollActivity.PenaltyId))
                    {
                        builder.Append(m_penaltyLookup[payrollActivity.PenaltyId]);
                    }
                    else
                    {
                        builder.Append("Unknown Penalty");
                    }
                }
                else if (payrollActivity.PayItemTargetId != 0)
                {
                    if (m_dayTypeLookup.ContainsKey(payrollActivity.PayItemTargetId))
                    {
                        builder.Append(m_dayTypeLookup[payrollActivity.PayItemTargetId]);
                    }
                    else
                    {
                        builder.Append("Unknown Leave Type");
                    }
                }
                else
                {
                    // Sub-target 0 is used for the plain pay item type; if no cached type matches,
                    // an ArgumentNullException carrying the type id is thrown rather than
                    // returning a blank label.
                    PayItemType payItemType = RetrieveCachedItemType(payrollActivity.PayItemType.Id, 0);
                    if (payItemType == null)
                        throw new ArgumentNullException(
                            string.Format("Invalid PayItem Type {0} specfied", payrollActivity.PayItemType.Id));

                    builder.Append(payItemType.Description);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Stores the given Area itself (Display clones, this does not) and runs the full
        /// DoDisplay, which also reloads lookups, sites and areas.
        /// </summary>
        public void ChangeSite(Area newSite)
        {
            m_currentSite = newSite;
            DoDisplay();
        }

        /// <summary>
        /// No data is reloaded; the rows already loaded for the site are re-filtered through
        /// IsVisible.
        /// </summary>
        public void ChangeArea(Area newArea)
        {
            m_currentArea = newArea;
            m_view.Filter();
        }

        /// <summary>
        /// Always returns to Actual figures for the new period: the field is reset before the
        /// reload so rows load as Actual, and the view's CostType is set afterwards. The wait
        /// cursor is cleared in finally even if the reload throws.
        /// </summary>
        public void ChangeWeekending(DateTime weekending)
        {
            m_currentWeekending = weekending;
            m_view.IsWaitCursorEnabled = true;
            try
            {
                m_currentCostType = CostType.Actual;
                DoPayrollDisplay();
                m_view.CostType = CostType.Actual;
            }
            finally
            {
                m_view.IsWaitCursorEnabled = false;
            }
        }

        /// <summary>
        /// If no site is selected yet, the first site returned becomes current, so the view gets
        /// that site flagged as selected. With no sites at all, m_currentSite stays null and later
        /// loads add nothing.
        /// </summary>
        private void AddSites()
        {
            m_view.ClearSites();

            Collection<Area> sites = m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
            foreach (Area site in sites)
            {
                if (m_currentSite == null)
                    m_currentSite = site;

                m_view.AddSite(site, (site.Id == m_currentSite.Id));
            }
        }

        /// <summary>
        /// Adds an "All" entry with Guid.Empty first, passed as selected, then the site's active
        /// areas sorted by Id, excluding the area whose Id equals its SiteId (the site's own
        /// record). Nothing is added when no site is selected.
        /// </summary>
        private void AddAreas()
        {
            m_view.ClearAreas();

            if (m_currentSite != null)
            {
                Guid currentArea = Guid.Empty;
                if (m_currentArea != null)
                    currentArea = m_currentArea.Id;

                List<Area> retrieved = m_areaManager.RetrieveActiveAreaList(m_currentSite.Id).Where(o => o.SiteId != o.Id).OrderBy(o => o.Id).ToList();

                m_view.AddArea(new Area(Guid.Empty, "All"), true);
                foreach (Area area in retrieved)
                {
                    m_view.AddArea(area, (area.Id == currentArea));
                }
            }
        }

        /// <summary>
        /// Notes are looked up by the status's weekending and group; the list stays empty while no
        /// weekly status exists.
        /// </summary>
        private void AddNotes()
        {
            m_view.ClearNotes();
            if (m_weeklyStatus != null)
            {
                Collection<String> notes = m_noteManager.RetrievePayrollNotes(m_weeklyStatus.Weekending, m_weeklyStatus.GroupId);
                foreach (string note in notes)
                {
                    m_view.AddNote(note);
                }
            }
        }

        /// <summary>
        /// Reloads rows for the current cost type, keeps only those whose area belongs to the
        /// current site, orders them by employee id then ApplicableFrom, and drops pay item types
        /// that are not exported. m_payroll and the view receive the same rows in the same order.
        /// m_currentSite is non-null here because DisplayWeeklyStatus only loads a status when a
        /// site exists.
        /// </summary>
        private void AddPayroll()
        {
            m_payroll.Clear();
            m_view.ClearPayroll();
           
            if ( m_weeklyStatus != null )
            {
                Collection<PayrollActivity> retreived = m_payrollManager.RetrieveList(m_weeklyStatus, m_currentCostType);
                IEnumerable<PayrollActivity> inSite = retreived.Where(o => o.Area.SiteId == m_currentSite.Id);
                foreach (PayrollActivity payrollActivity in inSite.OrderBy(o=>o.Employee.Id).ThenBy(o=>o.ApplicableFrom).ToList())
                {
                    if (payrollActivity.PayItemType.IsExported)
                    {
                        m_payroll.Add(payrollActivity);
                
                        m_view.AddPayroll(payrollActivity);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from defaults (process and finalise visible but disabled, approval enabled) and
        /// then opens up what the current indicator allows. Processing is only ever enabled in
        /// RostersComplete and only when the user has WeeklyFinancialsProcess access. Finalised
        /// turns approval editing off; NoRosters leaves the defaults.
        /// </summary>
        private void SetButtonState()
        {
            m_view.IsUnfinaliseEnabled = false;
            m_view.IsForecastEnabled = false;
            m_view.IsProcessEnabled = false;

            m_view.IsProcessVisible = true;
            m_view.IsFinaliseVisible = true;
            m_view.IsFinaliseEnabled = false;

            m_view.IsUnFinaliseVisible = false;
            m_view.IsClearVisible = false;

            m_view.IsPayrollApprovalEnabled = true;
            m_view.IsWageAdjustmentsVisible = false;

            switch (m_weeklyIndicator)
            {
                case WeeklyIndicator.BeingWorked:
                    m_view.IsForecastEnabled = true;
                    break;
                case WeeklyIndicator.NoRosters:
                    break;
                case WeeklyIndicator.PayrollFinalised:
                    m_view.IsForecastEnabled = true;
                    m_view.IsUnfinaliseEnabled = true;
                    m_view.IsUnFinaliseVisible = true;
                    m_view.IsFinaliseVisible = false;
                    m_view.IsPayrollApprovalEnabled = false;
                    break;
                case WeeklyIndicator.ProcessingPayroll:
                    m_view.IsForecastEnabled = true;
                    m_view.IsProcessVisible = false;
                    m_view.IsClearVisible = true;
                    m_view.IsUnFinaliseVisible = false;
                    m_view.IsFinaliseVisible = true;
                    m_view.IsFinaliseEnabled = true;
                    m_view.IsWageAdjustmentsVisible = true;
                    break;
                case WeeklyIndicator.RostersComplete:
                    m_view.IsForecastEnabled = true;
                    m_view.IsProcessEnabled = m_securityManager.HasAccessTo(SecurityFunction.WeeklyFinancialsProcess);
                    break;
                case WeeklyIndicator.Scheduling:
                    m_view.IsForecastEnabled = true;
                    break;
                case WeeklyIndicator.SentToPayroll:
                    m_view.IsForecastEnabled = true;
                    m_view.IsUnfinaliseEnabled = true;
                    m_view.IsUnFinaliseVisible = true;
                    m_view.IsFinaliseVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Maps the stored status to an indicator, defaulting to NoRosters when there is no status
        /// or its code matches none of the branches. Only NoRosterCosts consults the rosters, so
        /// processing, finalised and sent states never depend on roster progress.
        /// </summary>
        private void RetrieveWeeklyIndicator()
        {
            m_weeklyIndicator = WeeklyIndicator.NoRosters;

            if (m_weeklyStatus != null)
            {
                if (m_weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.NoRosterCosts)
                {
                    // Finds the start of the roster cycle containing the current weekending from
                    // the configured cycle start date and cycle id, then adds six days to get the
                    // last day of that cycle's first week, which is passed as the roster
                    // weekending.
                    DateTime rosterWeekending = DateUtilities.RosterCycleStartDate(m_currentWeekending,
                                                                                   m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate),
                                                                                   (RosterCycle) m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId)).AddDays(6);

                    // A roster status not handled by the switch below leaves the indicator at
                    // NoRosters.
                    WeeklyRosterStatus status = m_rosterManager.RetrieveRosterCycleStatus(
                        m_currentSite.GroupId,
                        rosterWeekending,
                        m_currentWeekending);

                    switch (status)
                    {
                        case WeeklyRosterStatus.Scheduling:
                            m_weeklyIndicator = WeeklyIndicator.Scheduling;
                            break;

                        case WeeklyRosterStatus.BeingWorked:
                            m_weeklyIndicator = WeeklyIndicator.BeingWorked;
                            break;

                        case WeeklyRosterStatus.Complete:
                            m_weeklyIndicator = WeeklyIndicator.RostersComplete;
                            break;

                        case WeeklyRosterStatus.NoRosters:
                            m_weeklyIndicator = WeeklyIndicator.NoRosters;
                            break;

                    }
                }
                else if (m_weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.BeingProcessed)
                {
                    m_weeklyIndicator = WeeklyIndicator.ProcessingPayroll;
                }
                else if (m_weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.Finalised)
                {
                    m_weeklyIndicator = WeeklyIndicator.PayrollFinalised;
                }
                else if (m_weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.SentToPayroll)
                {
                    m_weeklyIndicator = WeeklyIndicator.SentToPayroll;
                }
            }

            // Always called, so the header and colour are refreshed even when no status exists.
            SetWeekIndicator(m_weeklyIndicator);
        }

        /// <summary>
        /// cycleUpper is the lowercase noun from GetCycleString ("week", "fortnight" or "month"),
        /// capitalised where a sentence starts with it; cycleUprCase comes from
        /// StringUtilities.GetStringValue and is used before the "ly" suffix. Example: for a
        /// fortnightly cycle the NoRosters label reads "Since no rosters have been created for the
        /// fortnight, there is no activity."
        /// </summary>
        private void SetWeekIndicator(WeeklyIndicator weekIndicator)
        {
            m_weeklyIndicator = weekIndicator;
            String cycleUpper = GetCycleString(m_cycle);
            String cycleUprCase = StringUtilities.GetStringValue(m_cycle);

            switch (m_weeklyIndicator)
            {
                case WeeklyIndicator.NoRosters:
                    m_view.SetWeeklyStatusHeader = "No rosters have been created";
                    m_view.SetWeeklyStatusLabel = String.Format("Since no rosters have been created for the {0}, there is no activity.", cycleUpper);
                    m_view.SetWeeklyStatusColour = Color.Black;
                    break;
                case WeeklyIndicator.Scheduling:
                    m_view.SetWeeklyStatusHeader = "One or more rosters are in 'schedule' status";
                    m_view.SetWeeklyStatusLabel = String.Format("{0}ly Financial can be done when all rosters are activated\nThe {1}s financials can be processed when roster actuals have been specified and all rosters are completed", cycleUprCase, cycleUpper);
                    m_view.SetWeeklyStatusColour = Color.Black;
                    break;
                case WeeklyIndicator.BeingWorked:
                    m_view.SetWeeklyStatusHeader = "One or more rosters are in 'being worked' status";
                    m_view.SetWeeklyStatusLabel = String.Format("{0}ly Financial Forecast can be done\nThe {1} financials can be processed when roster actuals have been specified and all rosters are completed", cycleUprCase, cycleUpper);
                    m_view.SetWeeklyStatusColour = Color.Green;
                    break;
                case WeeklyIndicator.RostersComplete:
                    m_view.SetWeeklyStatusHeader = "All rosters are complete";
                    m_view.SetWeeklyStatusLabel = String.Format("The {0}s Financials can be Processed", StringUtilities.Capitalise(cycleUpper));
                    m_view.SetWeeklyStatusColour = Color.Blue;
                    break;
                case WeeklyIndicator.ProcessingPayroll:
                    m_view.SetWeeklyStatusHeader = String.Format("{0}ly Financials are being processed", cycleUprCase);
                    m_view.SetWeeklyStatusLabel = String.Format("Rosters are completed and the {0}s financials are currently being processed.", cycleUpper);
                    m_view.SetWeeklyStatusColour = Color.Red;
                    break;
                case WeeklyIndicator.PayrollFinalised:
                    m_view.SetWeeklyStatusHeader = String.Format("{0}s Financials have been finalised", StringUtilities.Capitalise(cycleUpper));
                    m_view.SetWeeklyStatusLabel = String.Format("No changes should now be made to rosters and employee calendars for the {0}.\nIf any changes are necessary then the {0} needs to be UnFinalised.", cycleUpper);
                    m_view.SetWeeklyStatusColour = Color.Blue;
                    break;
                case WeeklyIndicator.SentToPayroll:
                    m_view.SetWeeklyStatusHeader = String.Format("{0}ly Financials have been sent to payroll", cycleUprCase);
                    m_view.SetWeeklyStatusLabel = String.Format("The {0}ly Financials have been done and sent to Payroll for processing.\nNo changes should now be made to rosters and employee calendars for the {1}.\nIf any changes are necessary then the {1} needs to be UnFinalised.", cycleUprCase, cycleUpper);
                    m_view.SetWeeklyStatusColour = Color.Blue;
                    break;
            }
        }

        /// <summary>
        /// The status is reset first so a failed lookup or missing site leaves null rather than the
        /// previous period's status. The indicator must be computed before SetButtonState, which
        /// reads m_weeklyIndicator.
        /// </summary>
        private void DisplayWeeklyStatus()
        {
            m_weeklyStatus = null;
            if (m_currentSite != null)
            {
                m_weeklyStatus = m_weeklyStatusManager.Retrieve(m_currentWeekending, m_currentSite.GroupId);
            }
            RetrieveWeeklyIndicator();
            SetButtonState();
        }

        /// <summary>
        /// Partial refresh used after data changes: status, rows and notes only, with lookups,
        /// sites and areas left as they are. EndUpdate runs in finally; the elapsed time is logged
        /// only when no exception escapes.
        /// </summary>
        private void DoPayrollDisplay()
        {
            DateTime start = DateTime.Now;

            m_view.BeginUpdate();
            try
            {
                DisplayWeeklyStatus();
                AddPayroll();
                AddNotes();
            }
            finally
            {
                m_view.EndUpdate();
            }
            DateTime stop = DateTime.Now;
            log.Info("Elapsed " + (stop - start).TotalSeconds);
        }

        /// <summary>
        /// Full rebuild used by Display and ChangeSite. Lookups are reloaded ahead of the rows so
        /// SundryHeader sees current names. Sites are added before areas because AddSites may
        /// choose the current site that AddAreas needs, and the status must be loaded before
        /// AddPayroll and AddNotes, which skip work without it.
        /// </summary>
        private void DoDisplay()
        {
            DateTime start = DateTime.Now;

            m_view.BeginUpdate();
            try
            {
                m_view.Clear();
                m_view.IsEmailVisible = m_configuration.GetBoolean(SiteSettingConfigSwitches.EmailPayroll, false);

                LoadLookupTables();

                AddSites();
                AddAreas();
                DisplayWeeklyStatus();

                AddPayroll();

                AddNotes();

                m_view.CostType = m_currentCostType;
            }
            finally
            {
                m_view.EndUpdate();
            }

            DateTime stop = DateTime.Now;
            log.Info("Elapsed " + (stop - start).TotalSeconds);
        }

        /// <summary>
        /// Entry point: the cycle is read first because SetWeekending and the status text use it.
        /// The site is cloned so later changes to the caller's object do not affect the presenter,
        /// and the presenter is attached before DoDisplay fills the view. Cleanup runs in finally,
        /// so state is cleared whether the view's Display returns normally or throws.
        /// </summary>
        public void Display(Area site, DateTime weekendingDate)
        {
            m_cycle = (RosterCycle) m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId);

            m_currentSite = (Area)site.Clone();
            m_currentWeekending = weekendingDate;

            m_view.SetWeekending(m_currentWeekending, m_cycle);
            m_view.AttachPresenter(this);

            try
            {
                // No fallback value is passed here, unlike the other boolean switches read in this
                // class.
                m_view.IsAutoIntegrationEnabled = m_configuration.GetBoolean(SiteSettingConfigSwitches.AutoPayroll);
                m_view.RequiresSave = false;

                DoDisplay();
                m_view.Display();
            }
            finally
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Writes the approval, ProcessRecord and area of each edited row in one transaction, then
        /// re-filters and clears the pending list. Cancel runs before Complete, so if an update or
        /// the filter throws, the transaction rolls back and m_updated and RequiresSave stay as
        /// they were for a retry.
        /// </summary>
        public void Save()
        {
            using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
            {
                foreach (PayrollActivity updated in m_updated)
                {
                    m_payrollManager.UpdateApproval(updated.Id, updated.ProcessRecord, updated.Area.Id);
                }

                m_view.Filter();

                Cancel();

                scope.Complete();
            }
        }

        /// <summary>
        /// Forgets the pending list only; the in-memory rows keep the ProcessRecord and Area values
        /// already set on them until the next reload.
        /// </summary>
        public void Cancel()
        {
            m_updated.Clear();
            m_view.RequiresSave = false;
        }

        /// <summary>
        /// After confirmation, deletes the Actual payroll rows, sets the status back to
        /// NoRosterCosts, stores it and deletes the leave balance activity, all in one transaction.
        /// The forced reload then shows the week as unprocessed. The clear button is only made
        /// visible in the ProcessingPayroll state, which exists only when a weekly status was
        /// loaded.
        /// </summary>
        public void ClearPayroll()
        {
            if (m_view.DisplayQuestionPrompt("Are you sure you want to clear the processed Payroll Activity?", "Please Choose..."))
            {
                using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
                {
                    m_payrollManager.Delete(m_weeklyStatus, CostType.Actual);
                    m_weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.NoRosterCosts;
                    m_weeklyStatusManager.Update(m_weeklyStatus.Weekending, m_weeklyStatus.GroupId, m_weeklyStatus);
                    mLeaveBalanceActivityManager.Delete(m_weeklyStatus);
                    scope.Complete();
                }
                ChangeCostType(CostType.Actual, true);
                
            }
        }

        #region Finalise Methods

        /// <summary>
        /// Highlights loaded rows marked HandleActivity.Process that have no area (Guid.Empty id),
        /// but the return value comes from the payroll manager for the whole weekly status. The
        /// highlighting therefore only covers rows shown for the current site and cost type.
        /// </summary>
        private bool IsUnallocated()
        {
            IEnumerable<PayrollActivity> unallocated = m_payroll.Where(pa => pa.ProcessRecord == (int)Workforce.LorlaTor.Services.PayrollEngine.HandleActivity.Process && pa.Area.Id == Guid.Empty);
            foreach (PayrollActivity unallocatted in unallocated)
            {
                m_view.HighLight(unallocatted);
                
            }
            return m_payrollManager.IsAnyUnallocated(m_weeklyStatus);
        }

        private bool IsAnySalaryAdjustmentsNotApproved()
        {
            return m_payrollManager.IsAnySalaryAdjustmentsNotApproved(m_weeklyStatus);
        }

        private bool IsAnyUnprocessed()
        {
            return m_payrollManager.IsAnyUnprocessed(m_weeklyStatus);
        }

        /// <summary>
        /// Lowercase noun for the cycle; any cycle other than fortnightly or monthly gives "week".
        /// </summary>
        private static String GetCycleString(RosterCycle cycle)
        {
            switch (cycle)
            {
                case RosterCycle.Fortnightly:
                    return "fortnight";

                case RosterCycle.Monthly:
                    return "month";

                default:
                    return "week";
            }
        }
        #endregion

        /// <summary>
        /// Saves pending edits first so the checks see them, then blocks finalising when approved
        /// rows lack an area or salary adjustments are unapproved. Unapproved rows only prompt, and
        /// declining returns with the cursor reset by finally. The writes then run in one long
        /// transaction: finalise payroll and status, purge non-actioned system notes for both
        /// Budget and Actual, regenerate employee and area codes, optionally reload pay revenue,
        /// and create the payroll summary.
        /// </summary>
        public void Finalise()
        {
            m_view.IsWaitCursorEnabled = true;

            try
            {
                Save();

                String cycle = GetCycleString(m_cycle);

                if (IsUnallocated())
                {
                    m_view.DisplayError(String.Format("All approved Financial Activity must be allocated to an area before finalising the {0}.", cycle), String.Format("Finalise {0}", StringUtilities.Capitalise(cycle)));
                }
                else if (IsAnySalaryAdjustmentsNotApproved())
                {
                    m_view.DisplayError(String.Format("All Salary Adjustments must be allocated an area and approved before {0} can be finalised.", cycle), String.Format("Finalise {0}",StringUtilities.Capitalise(cycle)));
                }
                else
                {
                    if (IsAnyUnprocessed())
                    {
                        if (!m_view.DisplayQuestionPrompt(String.Format("Some Financial Activity has NOT been approved and WILL NOT BE included in the {0}s Financial Activity.\nDo you wish to continue?", cycle), String.Format("Finalise {0}", StringUtilities.Capitalise(cycle))))
                        {
                            return;
                        }
                    }
                    // Read before the transaction so a configuration failure cannot leave a
                    // half-open scope.
                    bool processHourlyRevenue = m_configuration.GetBoolean(SiteSettingConfigSwitches.ProcessHourlyRevenue);

                    Guid groupId = m_currentSite.GroupId;
                    IEnumerable<Employee> employees = m_employeeManager.RetrieveSummaryList(groupId);

                    DateTime weekending = m_weeklyStatus.Weekending;

                    using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault(new TimeSpan(0, LongTransactionTimeoutMins,0)))
                    {
                        m_payrollManager.Finalise(m_weeklyStatus);
                        m_weeklyStatusManager.Finalise(m_weeklyStatus);

                        m_systemNoteManager.PurgeNonActionedRecord(
                            m_weeklyStatus.GroupId,
                            m_weeklyStatus.Weekending,
                            CostType.Budget);

                        m_systemNoteManager.PurgeNonActionedRecord(
                            m_weeklyStatus.GroupId,
                            m_weeklyStatus.Weekending,
                            CostType.Actual);

                        m_payrollInterface.GenerateEmployeeCodes(groupId);

                        // Covers every site in the group, not just the one shown, so codes and
                        // revenue are refreshed for all of them.
                        Collection<Area> sites = m_areaManager.RetrieveSiteList(groupId);
                        foreach (Area site in sites)
                        {
                            Collection<Area> areas = m_areaManager.RetrieveAreaList(site.Id);

                            m_payrollInterface.GenerateAreaCodes(site, areas);
                            if (processHourlyRevenue)
                            {
                                m_payrollInterface.ReloadPayRevenue(site.Id, weekending);
                            }
                        }

                        m_payrollInterface.CreatePayrollSummary(weekending, groupId);

                        scope.Complete();
                    }
                    // Forced reload so the new status, Finalised buttons and header appear even
                    // though the cost type is already Actual.
                    ChangeCostType(CostType.Actual, true);
                }
            }
            finally
            {
                m_view.IsWaitCursorEnabled = false;
            }
        }

        /// <summary>
        /// After the confirmation prompt, builds a Budget payroll container as the support user and
        /// verifies the rosters. The forecast is only written, and the view only switched to
        /// Budget, when verification gives no warnings. The returned list is empty when the user
        /// declines. The forecast button is only enabled in states that require a loaded weekly
        /// status.
        /// </summary>
        public IEnumerable<PayrollWarning> Forecast()
        {
            List<PayrollWarning> warnings = new List<PayrollWarning>();
            m_view.IsWaitCursorEnabled = true;
            try
            {
                if (m_view.DisplayQuestionPrompt("Are you sure you wish to clear the processed Payroll Activity?", "Plase Choose..."))
                {
                    PayrollContainer container = m_rosterCalculator.CalculateContainer(
                        SecurityUser.SupportUser.Id,
                        m_weeklyStatus.Weekending,
                        m_weeklyStatus.GroupId,
                        CostType.Budget);

                    warnings.AddRange(PayrollWarningGenerator.VerifyRosterForCalculation(container));

                    if (!warnings.Any())
                    {
                        m_rosterCalculator.Forecast(container);

                        ChangeCostType(CostType.Budget, true);
                    }
                }
            }
            finally
            {
                m_view.IsWaitCursorEnabled = false;
            }
            return warnings;
        }

        /// <summary>
        /// Builds an Actual container as the support user, verifies it, and computes leave balance
        /// activity. Only when there are no warnings does it process payroll, mark the status
        /// BeingProcessed and save the leave activity in one long transaction. The view is
        /// refreshed to Actual either way, and the warnings are returned for the caller to show.
        /// </summary>
        public IEnumerable<PayrollWarning> Process()
        {
            List<PayrollWarning> warnings = new List<PayrollWarning>();
            m_view.IsWaitCursorEnabled = true;

            try
            {
                PayrollContainer container
                    = m_rosterCalculator.CalculateContainer(
                        SecurityUser.SupportUser.Id,
                        m_weeklyStatus.Weekending, 
                        m_weeklyStatus.GroupId,
                        CostType.Actual);

                warnings.AddRange(PayrollWarningGenerator.VerifyRosterForCalculation(container));

               
                // Resolved from the IoC container on each call; leave is computed before the
                // warning check, but its results are only stored inside the transaction below.
                LeavePayrollEngine leavePayrollEngine = Workforce.LorlaTor.Services.IoC.Resolve<LeavePayrollEngine>();
                var leaveBalanceActivities = leavePayrollEngine.ProcessLeave(container);

                if (!warnings.Any())
                {
                    using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault(new TimeSpan(0,LongTransactionTimeoutMins,0)))
                    {
                        m_rosterCalculator.Process(container);
                        // Set on the in-memory status before Update so the stored record and the
                        // presenter's copy agree once the scope completes.
                        m_weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.BeingProcessed;
                        m_weeklyStatusManager.Update(
                            m_weeklyStatus.Weekending,
                            m_weeklyStatus.GroupId,
                            m_weeklyStatus);

                        mLeaveBalanceActivityManager.Save(
                            m_user,
                            container,
                            leaveBalanceActivities,
                            m_weeklyStatus);

                        scope.Complete();
                    }
                }

                ChangeCostType(CostType.Actual, true);
            }
            finally
            {
                m_view.IsWaitCursorEnabled = false;
            }
            return warnings;
        }

        /// <summary>
        /// Only allowed while the week has no processed costs (NoRosterCosts) or has no status
        /// record yet; otherwise an error explains that the week must be unfinalised and cleared.
        /// The container is built from the current weekending and site group rather than the
        /// status, so it works when no status exists, but a current site is required.
        /// </summary>
        public void RecalculateRosterCosts()
        {
            if (m_weeklyStatus != null && m_weeklyStatus.WeeklyStatusCode != WeeklyStatusCode.NoRosterCosts)
            {

                m_view.DisplayError(String.Format("Roster Wages can only be recalculated if the {0}ly Financials are NOT 'Being Processed', 'Finalised', or 'Sent to Payroll'. Please Unfinalise and Clear {0}ly Activity before the Roster Wages can be recalculatted", StringUtilities.Capitalise(StringUtilities.GetStringValue(m_cycle))), "Roster Wages Recalculate");
            }
            else
            {
                if (m_view.DisplayQuestionPrompt(String.Format("All Roster Wages for the {0} will be re-calculated based on current system settings.\n\nAre you sure?", GetCycleString(m_cycle)), "Recalculate Costs"))
                {
                    m_view.IsWaitCursorEnabled = true;

                    try
                    {
                        using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
                        {

                            PayrollContainer container;

                            container = m_rosterCalculator.CalculateContainer(SecurityUser.SupportUser.Id, m_currentWeekending, m_currentSite.GroupId, CostType.Actual);

                            m_rosterCalculator.RecalculateCosts(container);
                            scope.Complete();
                        }

                        // Partial refresh so recalculated costs show without rebuilding sites and
                        // areas.
                        DoPayrollDisplay();
                    }
                    finally
                    {
                        m_view.IsWaitCursorEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a loaded status. The Actual container is built inside the
        /// transaction, before payroll and status are unfinalised, and roster costs are
        /// recalculated last, so all three changes commit or roll back together. The view is then
        /// refreshed with the status reloaded.
        /// </summary>
        public void Unfinalise()
        {
            if (m_weeklyStatus != null)
            {
                m_view.IsWaitCursorEnabled = true;

                try
                {
                    using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault(new TimeSpan(0, LongTransactionTimeoutMins, 0)))
                    {
                        PayrollContainer container = m_rosterCalculator.CalculateContainer(
                            SecurityUser.SupportUser.Id,
                            m_weeklyStatus.Weekending,
                            m_weeklyStatus.GroupId,
                            CostType.Actual);

                        m_payrollManager.Unfinalise(m_weeklyStatus);

                        if (m_weeklyStatus != null)
                        {
                            m_weeklyStatusManager.Unfinalise(m_weeklyStatus);
                        }

                        m_rosterCalculator.RecalculateCosts(container);

                        scope.Complete();
                    }

                    DoPayrollDisplay();
                }
                finally
                {
                    m_view.IsWaitCursorEnabled = false;
                }
            }
        }

        /// <summary>
        /// Changes the row in memory at once, so the view and IsVisible see the new value before
        /// saving. The row is queued for Save the first time only, and RequiresSave is raised at
        /// that point. IsVisible treats a ProcessRecord of 0 as unprocessed.
        /// </summary>
        public void SetPayrollApproval(PayrollActivity payrollActivity, int approvalMode)
        {
            payrollActivity.ProcessRecord = approvalMode;

            if (!m_updated.Contains(payrollActivity))
            {
                m_updated.Add(payrollActivity);
                m_view.RequiresSave = true;
            }
        }

        /// <summary>
        /// An area id the area manager cannot find leaves the row unchanged and unqueued. Otherwise
        /// the row gets a SimpleArea built from the found area plus the roster id, and is queued
        /// once for Save.
        /// </summary>
        public void SetPayrollArea(PayrollActivity payrollActivity, Guid rosterId, Guid areaId)
        {
            Area area = m_areaManager.Retrieve(areaId);
            if (area != null)
            {
                payrollActivity.Area = new SimpleArea(area);
                payrollActivity.RosterId = rosterId;

                if (!m_updated.Contains(payrollActivity))
                {
                    m_updated.Add(payrollActivity);
                    m_view.RequiresSave = true;
                }
            }
        }
        /// <summary>
        /// Opens the wage adjustments dialog through its own presenter, disposed afterwards. A
        /// returned activity is created in storage immediately, with no Save needed, and appended
        /// to the view. It is not added to m_payroll until the next reload.
        /// </summary>
        public void AddWageAdjustments()
        {
            using (var presenter = Workforce.LorlaTor.Services.IoC.Resolve<WageAdjustmentsPresenter>())
            {
                PayrollActivity activity = presenter.Display(CurrentWeekending);
                if (activity != null)
                {
                    m_payrollManager.Create(activity);

                    m_view.AddPayroll(activity);
                }
            }
        }

        /// <summary>
        /// Passes the presenter's own site object, not a clone as CurrentSite would return.
        /// </summary>
        public void EditPayrollSummary()
        {
            using (PayrollSummaryPresenter presenter = Workforce.LorlaTor.Services.IoC.Resolve<PayrollSummaryPresenter>())
            {
                presenter.Display(m_currentSite, CurrentWeekending);
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Disposes only the view; the managers and engines passed to the constructor are left to
        /// their owner.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

    }

}

#endregion Namespace

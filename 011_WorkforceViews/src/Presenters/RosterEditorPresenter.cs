/*
 * Drives a roster editing screen by loading a roster, building its payroll container through the
 * preprocessor, costing it with the shift payroll engine, and pushing wages, revenue, captions and
 * the rows of one day to the view. User edits to times, breaks, leave, duty codes, sundries,
 * auctions and copy and paste change PayrollDetail objects in memory. Those changes are tracked in
 * the updated, removed, added-leave and adjustment-log collections, which Save writes inside one
 * transaction and then clears. Display must run first: it fetches and locks the roster, builds
 * everything in DoDisplay, calls Show, and once Show returns it unlocks the roster and resets the
 * state. Most edits end in Update, which records the detail, can recalculate costs, and refreshes
 * the row and the day's hour total. The field m_currentDate ties each of these refreshes to the
 * day being viewed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Windows.Forms;
using RENDALOR.Configuration;
using RENDALOR.Security;
using log4net;
using Workforce.AuctionHouse.REST;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.RosterAvailability;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.Views.BreakWarnings;
using Workforce.Views.Interfaces;
using WorkforceManagement.Views.TimeAttendanceRosterEditor;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// MVP Presenter for the RosterEditor
    /// </summary>
    public class RosterEditorPresenter : IDisposable
    {
        /// <summary>
        /// Keep a record of the copy buffer
        /// </summary>
        private CopyBuffer m_copyBuffer = null;

        /// <summary>
        /// Holds a record of all the payrolldetail objects which were cut or copied
        /// </summary>
        private List<PayrollDetail> m_toCopy = new List<PayrollDetail>();

        /// <summary>
        /// Keep record of the log4net record
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RosterEditorPresenter));

        /// <summary>
        /// Holds the list of actual dates to re-calculate costs on when saving
        /// </summary>
        private List<DateTime> mActualsToRecalculate = new List<DateTime>();

        /// <summary>
        /// Holds the list of schedules dates to re-calculate costs on when saving
        /// </summary>
        private List<DateTime> mSchedulesToRecalculate = new List<DateTime>();

        /// <summary>
        /// Flag to determine weather the Roster should be sorted in descending order
        /// </summary>
        private bool m_sortDesc;

        /// <summary>
        /// Holds the currently displayed date
        /// </summary>
        private DateTime m_currentDate = DateTime.MinValue;

        /// <summary>
        /// Flag to indicate if details for the day should be displayed
        /// </summary>
        private bool m_showExtraDetails;

        /// <summary>
        /// Flag to indicate if the overlay reports should be displayed
        /// </summary>
        private bool m_showOverlayLayer;

        /// <summary>
        /// Indicates that the TA Roster Grid is to be opened once the 
        /// Smart Roster Editor screen is closed.
        /// </summary>
        private bool m_showTAGrid = false;

        /// <summary>
        /// Collection of leave that needs to be added when saving
        /// </summary>
        private Collection<CalendarEmployee> m_addedLeave = new Collection<CalendarEmployee>();

        /// <summary>
        /// Holds the currently loaded Roster
        /// </summary>
        private Roster m_roster;

        /// <summary>
        /// RosterDetail that have been affected wages/costs/etc
        /// </summary>
        private Collection<RosterDetail> m_rosterDetail = new Collection<RosterDetail>();

        /// <summary>
        /// Holds a record of the revenue
        /// </summary>
        private IEnumerable<Revenue> m_revenue = new Collection<Revenue>();

        /// <summary>
        /// Holds a record of what changes were made 
        /// </summary>
        private Collection<PayrollDetail> m_updated = new Collection<PayrollDetail>(); 

        /// <summary>
        /// Holds a record of what changes were deleted
        /// </summary>
        private Collection<PayrollDetail> m_removed = new Collection<PayrollDetail>();

        /// <summary>
        /// Holds the wage classification manager
        /// </summary>
        private IWageRateManager m_wageRateManager;

        /// <summary>
        /// Payroll container for the loaded roster. LoadContainer replaces it, Reset sets it to
        /// null, and the cost, display, copy and save paths all read it, so those methods expect a
        /// roster to have been displayed first.
        /// </summary>
        private PayrollContainer m_container = new PayrollContainer();
        /// <summary>
        /// Cache of active employee types. The EmployeeTypes getter fills it the first time it is
        /// read, and the constructor triggers that read through InitialiseEmployeeTypes.
        /// GetEmployeeType(string) reads this field directly.
        /// </summary>
        private IEnumerable<EmployeeType> m_employeeTypes = null;
        /// <summary>
        /// The view this presenter drives. Dispose disposes it and sets it to null.
        /// </summary>
        private IRosterEditorView m_view;
        private IRosterManager m_rosterManager;
        private IRosterDetailManager m_rosterDetailManager;
        private IConfiguration m_configuration;
        private IRevenueManager m_revenueManager;
        /// <summary>
        /// Builds the payroll container and loads employees, wage information, workdays, leave and
        /// public holidays into it. It also holds a cache that Reload and Reset flush.
        /// </summary>
        private PayrollPreprocesser m_preProcesser;
        /// <summary>
        /// Recalculates costs over the whole container whenever CalculateRosterCosts runs.
        /// </summary>
        private ShiftPayrollEngine m_payrollEngine;
        private IPenaltyManager m_penaltyManager;
        private IEmployeeManager m_employeeManager;
        private IEmployeeAvailabilityManager m_availability;
        private ICalendarManager m_calendarManager;
        /// <summary>
        /// Lists the payroll warnings returned by the activation and completion checks.
        /// </summary>
        private RosterWarningsPresenter m_warningsPresenter;
        private IPayrollActivityManager m_payrollManager;
        private IEmployeeTypeManager m_employeeTypeManager;
        /// <summary>
        /// Shows break threshold warnings while Save validates, and reports whether the user
        /// ignored them or forced automatic breaks.
        /// </summary>
        private BreakWarningPresenter m_breakWarningPresenter;
        /// <summary>
        /// Activates, completes and recalculates rosters, and builds the separate container that
        /// GenerateAvailability uses.
        /// </summary>
        private IRosterCalculator m_rosterCalculator;
        private IRosterExportManager m_rosterExportManager;
        /// <summary>
        /// The signed-in user. Its id is used to preprocess standard rosters, to check for pending
        /// leave, to stamp adjustments and approvals, and, with its email, to own shift auctions.
        /// </summary>
        private SecurityUser m_user;
        /// <summary>
        /// Audit log of time and attendance adjustments. The constructor sets its flags from
        /// configuration. Edits open an entry through StartAdjustment and close it through
        /// FinaliseAdjustment, and Save writes the entries and clears the log.
        /// </summary>
        private TimeAttendanceAdjustmentLog m_adjustmentList = new TimeAttendanceAdjustmentLog();
        private ITimeAttendanceAdjustmentManager m_adjustmentManager;
        /// <summary>
        /// Generates payroll notes for the container and counts the group's active warnings for the
        /// warning badge.
        /// </summary>
        private NoteEngine m_noteEngine;
        /// <summary>
        /// Answers the permission checks that decide editing, financial visibility, calendar
        /// commands, leave prompts and what happens after activation.
        /// </summary>
        private SecurityManager m_securityManager;
        /// <summary>
        /// First weekday, read once from configuration in the constructor.
        /// </summary>
        private DayOfWeek m_startDayOfWeek;
        /// <summary>
        /// Group id, read once from configuration. It scopes preprocessing, warning counts, export
        /// removals and cost recalculation.
        /// </summary>
        private Guid m_groupId;
        /// <summary>
        /// Sort mode flags. The SortByEmployee and SortByDuty setters keep them from both being
        /// true, and when both are false DisplayRosterDetail sorts by date and start time.
        /// </summary>
        private bool mSortByEmployee = false;
        private bool mSortByDuty = false;

        /// <summary>
        /// RosterEditorPresenter constructor
        /// </summary>
        /// <param name="view">IRosterEditorView implementation</param>
        public RosterEditorPresenter(
            IRosterEditorView view,
            SecurityUser currentUser,
            IConfiguration configuration,
            IRosterManager rosterManager,
            IRosterDetailManager rosterDetailManager,
            PayrollPreprocesser payrollPreprocesser,
            ShiftPayrollEngine payrollEngine,
            IRevenueManager revenueManager,
            IPenaltyManager penaltyManager,
            IWageRateManager wageRateManager,
            IEmployeeManager employeeManager,
            IEmployeeAvailabilityManager employeeAvailabilityManager,
            ICalendarManager calendarManager,
            RosterWarningsPresenter rosterWarningsPresenter,
            IPayrollActivityManager payrollActivityManager,
            BreakWarningPresenter breakWarningPresenter,
            ITimeAttendanceAdjustmentManager adjustmentManager,
            IEmployeeTypeManager employeeTypeManager,
            IRosterCalculator rosterCalculator,
            NoteEngine noteEngine,
            IRosterExportManager rosterExportManager,
            SecurityManager securityManager)
        {
            // Each dependency is checked and stored before the next one is checked, so the
            // ArgumentNullException names the first missing argument in this order, and nothing
            // after the failing check runs.
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            m_view = view;

            if (employeeAvailabilityManager == null)
            {
                throw new ArgumentNullException("employeeAvailabilityManager");
            }

            m_availability = employeeAvailabilityManager;

            if (calendarManager == null)
            {
                throw new ArgumentNullException("calendarManager");
            }

            m_calendarManager = calendarManager;

            if (rosterManager == null)
            {
                throw new ArgumentNullException("rosterManager");
            }

            m_rosterManager = rosterManager;

            if (rosterDetailManager == null)
            {
                throw new ArgumentNullException("rosterDetailManager");
            }

            m_rosterDetailManager = rosterDetailManager;

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            m_configuration = configuration;

            if (payrollPreprocesser == null)
            {
                throw new ArgumentNullException("payrollPreprocesser");
            }

            m_preProcesser = payrollPreprocesser;

            if (payrollEngine == null)
            {
                throw new ArgumentNullException("payrollEngine");
            }

            m_payrollEngine = payrollEngine;

            if (revenueManager == null)
            {
                throw new ArgumentNullException("revenueManager");
            }

            m_revenueManager = revenueManager;

            if (penaltyManager == null)
            {
                throw new ArgumentNullException("penaltyManager");
            }

            m_penaltyManager = penaltyManager;

            if (wageRateManager == null)
            {
                throw new ArgumentNullException("wageRateManager");
            }

            m_wageRateManager = wageRateManager;

            if (employeeManager == null)
            {
                throw new ArgumentNullException("employeeManager");
            }

            m_employeeManager = employeeManager;

            if (rosterWarningsPresenter == null)
            {
                throw new ArgumentNullException("rosterWarningsPresenter");
            }

            m_warningsPresenter = rosterWarningsPresenter;

            if (payrollActivityManager == null)
            {
                throw new ArgumentNullException("payrollActivityManager");
            }

            m_payrollManager = payrollActivityManager;

            if (breakWarningPresenter == null)
            {
                throw new ArgumentNullException("breakWarningPresenter");
            }

            m_breakWarningPresenter = breakWarningPresenter;

            if (currentUser == null)
            {
                throw new ArgumentNullException("currentUser");
            }

            m_user = currentUser;

            if (adjustmentManager == null)
            {
                throw new ArgumentNullException("adjustmentManager");
            }

            m_adjustmentManager = adjustmentManager;

            if (employeeTypeManager == null)
            {
                throw new ArgumentNullException("employeeTypeManager");
            }

            m_employeeTypeManager = employeeTypeManager;

            if (rosterCalculator == null)
            {
                throw new ArgumentNullException("rosterCalculator");
            }

            m_rosterCalculator = rosterCalculator;

            if (noteEngine == null)
            {
                throw new ArgumentNullException("noteEngine");
            }

            m_noteEngine = noteEngine;

            if (rosterExportManager == null)
            {
                throw new ArgumentNullException("rosterExportManager");
            }

            m_rosterExportManager = rosterExportManager;

            if (securityManager == null)
            {
                throw new ArgumentNullException("securityManager");
            }

            m_securityManager = securityManager;

            // Runs after all checks because it reads m_configuration and writes to m_view.
            SetupViewColours();

            // Reading EmployeeTypes here loads the active list through m_employeeTypeManager,
            // which is why that manager has to be assigned earlier in the constructor.
            m_view.InitialiseEmployeeTypes(EmployeeTypes);

            // Start day and group id are read once here, so GroupId and StartDayOfWeek keep these
            // values for the presenter's lifetime even if the settings change.
            m_startDayOfWeek = m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
            m_groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            // Audit switches for the adjustment log. Both fall back to false when the settings are
            // missing.
            m_adjustmentList.IsEnabled = m_configuration.GetBoolean(
                SiteSettingConfigSwitches.ActualAuditEnabled, false);
            m_adjustmentList.IsNewForEachReason = m_configuration.GetBoolean(
                SiteSettingConfigSwitches.ActualAuditResetReason, false);
        }

        /// <summary>
        /// Determins weather auctionining is permitted.
        /// </summary>
        public bool IsShiftAuctionsEnabled
        {
            // Read from configuration on every access, with false when the setting is missing.
            get { return m_configuration.GetBoolean(SiteSettingConfigSwitches.RegistrationAuctionsEnabled, false); }
        }

        /// <summary>
        /// Maximum number of minutes there is supposed to be between breaks
        /// </summary>
        private int MaximumBreakMinutes
        {
            // Longest break allowed, falling back to 90 minutes. ScheduleBreak applies it to
            // unpaid breaks after merging, and ScheduleAsBreak applies it to new breaks.
            get { return m_configuration.GetInt(SiteSettingConfigSwitches.MaximumBreakMinutes, 90); }
        }

        /// <summary>
        /// Returns to select day in the weeks of the year
        /// </summary>
        public DayOfWeek StartDayOfWeek
        {
            get { return m_startDayOfWeek; }
        }

        /// <summary>
        /// get Roster Payment Increment. 15 minutes by default
        /// </summary>
        public int RosterPayIncrement
        {
            // Read from configuration on every access, falling back to 15.
            get { return m_configuration.GetInt(SiteSettingConfigSwitches.RosterPayIncrement, 15); }
        }

        /// <summary>
        /// Weekending of the current roster
        /// </summary>
        [Browsable(false)]
        public DateTime Weekending
        {
            get
            {
                // Returns DateTime.MinValue instead of throwing when no roster is loaded, for
                // example after Reset.
                if (m_roster == null)
                {
                    return DateTime.MinValue;
                }

                return m_roster.Weekending;
            }
        }

        /// <summary>
        /// Get the last day of the current Roster Cycle.
        /// </summary>
        [Browsable(false)]
        public DateTime RosterCycleWeekending
        {
            get
            {
                if (m_roster == null)
                {
                    return DateTime.MinValue;
                }

                // The end of the roster cycle that holds this week, worked out from the roster's
                // weekending, the configured cycle start date and the cycle id cast to
                // RosterCycle. LoadContainer uses it for standard rosters, and Save uses it as the
                // key for cost recalculation and export removal.
                return DateUtilities.RosterCycleEndDate(
                    m_roster.Weekending,
                    m_configuration.GetValue<DateTime>(
                        SiteSettingConfigSwitches.RosterCycleStartDate),
                    (RosterCycle)m_configuration.GetInt(
                        SiteSettingConfigSwitches.RosterCycleId));
            }
        }

        public Guid GroupId
        {
            get { return m_groupId; }
        }

        /// <summary>
        /// Gets / Sets the current SmartRoster
        /// </summary>
        [Browsable(false)]
        public Roster Roster
        {
            // The setter only swaps the reference. It does not lock the roster, reload the
            // container or refresh the view, as ChangeRoster does.
            get
            {
                return m_roster;
            }

            set
            {
                m_roster = value;
            }
        }

        public PayrollContainer Container
        {
            get { return m_container; }
        }

        /// <summary>
        /// Currently displayed date
        /// </summary>
        public DateTime CurrentDate
        {
            get { return m_currentDate; }
        }

        /// <summary>
        /// Set the roster status
        /// </summary>
        /// <param name="newRosterStatus">the new roster status</param>
        public void SetRosterStatus(RosterStatus newRosterStatus)
        {
            // Needs a loaded roster. It only changes the in-memory status and marks the view
            // dirty, and Save then writes the roster through m_rosterManager.Update.
            m_roster.RosterStatus = newRosterStatus;
            m_view.RequiresSave = true;
        }

        /// <summary>
        /// Loads a payroll container
        /// </summary>
        private void LoadContainer()
        {
            // Availability loading is switched on before every preprocess, so each rebuilt
            // container carries it.
            m_preProcesser.LoadAvailability = true;

            // Shift and Template rosters are preprocessed by roster id and their own weekending,
            // with scheduled costs. Other rosters are preprocessed by the user id and the cycle
            // weekending, with actual costs once the roster is activated and scheduled costs
            // before that.
            if (m_roster.RosterStatus == RosterStatus.Shift ||
                m_roster.RosterStatus == RosterStatus.Template)
            {
                log.DebugFormat("Loading Shift/Template roster: {0}", m_roster.Description);

                m_container = m_preProcesser.Preprocess(
                    m_roster.Id,
                    m_roster.Weekending,
                    GroupId,
                    CostType.Scheduled);
            }
            else
            {
                log.DebugFormat("Loading standard roster: {0}", m_roster.Description);

                m_container = m_preProcesser.Preprocess(
                    m_user.Id,
                    RosterCycleWeekending,
                    GroupId,
                    m_roster.IsActivated ? CostType.Actuals : CostType.Scheduled);
            }
        }

        // We can only use the actuals for this weeks roster. The estimated weekly revenue is used
        // to calculate the target cost percentage for future, non-activated rosters.
        private bool UseActualRevenue
        {
            // False when no roster is loaded. Revenue sums use actual amounts only when this is
            // true and estimated amounts otherwise.
            get { return m_roster != null && m_roster.IsActivated; }
        }


        /// <summary>
        /// Fetches the revenue for the roster and caches it in m_revenue, which UpdateRosterCosts
        /// and SetTargetWageDescription reuse. This is why DisplayRoster calls it before those run.
        /// The week total is shown in the view. For example, actual amounts of 1000 and 1200 give
        /// 2200 for an activated roster.
        /// </summary>
        private void LoadRevenue()
        {
            m_revenue = m_revenueManager.RetrieveRosterRevenueList(m_roster);
            decimal weekAmount = 0;

            if (UseActualRevenue)
            {
                weekAmount = m_revenue.Sum(o => o.ActualRevenueAmount);
            }
            else
            {
                weekAmount = m_revenue.Sum(o => o.EstimatedRevenueAmount);
            }

            m_view.SetRevenueWeek(weekAmount);

            // The actual week total is copied onto the roster only when it is activated and its
            // weekending is not in the future. Save persists it with the other roster properties.
            if (UseActualRevenue && m_roster.Weekending <= DateTime.Now)
            {
                m_roster.RevenueAmount = weekAmount;
            }
        }

        /// <summary>
        /// Does nothing when the container is null, as after Reset. Otherwise the engine
        /// recalculates the whole container, not just the edited employee.
        /// </summary>
        private void CalculateRosterCosts()
        {
            if (m_container != null)
            {
                log.Debug("Recalculating roster costs");
                m_payrollEngine.Calculate(m_container);
            }
        }

        /// <summary>
        /// Reload the specified roster
        /// </summary>
        public void Reload()
        {
            // Flushes the preprocessor cache so data changed in the employee details, calendar or
            // availability editors is read again. It then rebuilds and recosts the container,
            // clears the rows without a full clear, and redisplays the current date.
            m_preProcesser.FlushCache();
            LoadContainer();
            CalculateRosterCosts();
            m_view.Clear(false);
            DisplayRosterDetail(m_currentDate);
        }

        /// <summary>
        /// Recosts the existing container and redisplays the current day without reloading from
        /// storage.
        /// </summary>
        public void Refresh()
        {
            CalculateRosterCosts();
            ChangeDate(m_currentDate);
        }

        /// <summary>
        /// Add a sundry for the payroll record
        /// </summary>
        /// <param name="payroll">the payroll record</param>
        /// <param name="penaltyId">the penalty or classification to be applied</param>
        public void AddRosterSundry(PayrollDetail payroll, Guid penaltyId)
        {
            // When no penalty is found for the id, the method changes nothing.
            var penalty = m_penaltyManager.Retrieve(penaltyId);

            if (penalty != null)
            {
                // Sundry penalties are written to storage straight away through the roster detail
                // manager rather than waiting for Save. They are also added to the container, and
                // the detail is recosted and refreshed.
                if (penalty.PenaltyType.Classification == PenaltyClassification.Sundry)
                {
                    m_rosterDetailManager.AddRosterSundry(payroll.RosterDetailId, penalty.Id);
                    payroll.PayrollDate.PayrollEmployee.HasChanged = true;
                    m_container.AddRosterSundry(payroll.RosterDetailId, penalty);
                    CalculateRosterCosts();
                    UpdateRosterCosts(m_currentDate);
                    m_view.UpdateDetail(payroll);
                }
                else
                {
                    // Any other penalty is treated as a change of classification. penalty.Field1,
                    // cast to int, is passed with the wage rate id of the current classification
                    // to look up a replacement wage classification.
                    Employee employee = payroll.PayrollDate.PayrollEmployee.Employee;

                    if (payroll.WageClassificationId != Guid.Empty)
                    {
                        var currentwageClassification = m_wageRateManager.RetrieveWageClassification(payroll.WageClassificationId);

                        if (currentwageClassification != null)
                        {
                            var wageClassification = m_wageRateManager.RetrieveWageClassification(currentwageClassification.WageRate.Id, (int)penalty.Field1);

                            if(wageClassification != null)
                            {
                                var classification = new EmployeeTypeClassification();
                                classification.WageClassification = wageClassification;
                                classification.EmployeeType = m_employeeTypeManager.Retrieve(payroll.EmployeeTypeId);

                                // The new classification is added to the employee only when no
                                // entry already has that wage classification id, so repeating the
                                // change adds no duplicates.
                                if(!employee.EmployeeTypeClassification.Any(o => o.WageClassification.Id == wageClassification.Id))
                                {
                                    employee.EmployeeTypeClassification.Add(classification);
                                }

                                // Switching the detail to the new classification and calling
                                // Update with costs tracks it for saving and recosts the
                                // container. When the detail has no classification, or either
                                // lookup returns null, nothing changes.
                                payroll.WageClassificationId = wageClassification.Id;

                                Update(payroll, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Approves automatically when the container holds actual costs. Because of this, edits on
        /// an activated roster count as approved time.
        /// </summary>
        private void Update(PayrollDetail payroll, bool processCosts)
        {
            Update(payroll, processCosts, m_container.CostType == CostType.Actuals);
        }

        /// <summary>
        /// Updates a payroll record when a user changes the values
        /// </summary>
        /// <param name="payroll">the changed payroll record</param>
        /// <param name="processCosts">True if this should recalculate employee costs; False to wait until later</param>
        private void Update(PayrollDetail payroll, bool processCosts, bool autoApprove)
        {
            // A detail with no PayrollDate is ignored: it is neither tracked, recosted nor
            // refreshed.
            if (payroll.PayrollDate != null)
            {
                log.DebugFormat(
                    "Update Payroll detail with processcosts {0}",
                    processCosts);

                // Both the detail and its Actual are approved, because ConvertToRosterDetail reads
                // the detail's flag when it saves.
                if (autoApprove)
                {
                    payroll.IsApproved = true;
                    payroll.Actual.IsApproved = true;
                }

                // Contains stops a detail from being queued twice. RequiresSave is set when the
                // detail is first queued, and again after Save has cleared m_updated.
                if (!m_updated.Contains(payroll))
                {
                    log.DebugFormat(
                        "Marking payroll RosterDetail:{0} Employee:{1} for updating", 
                        payroll.RosterDetailId,
                        payroll.PayrollDate.PayrollEmployee.Employee == null ? "Shift" : 
                        payroll.PayrollDate.PayrollEmployee.Employee.Id.ToString());

                    m_updated.Add(payroll);
                    m_view.RequiresSave = true;
                }

                // ProcessCosts clears the date's payroll lines, recalculates the whole container
                // and refreshes the cost figures. Callers that make several edits pass false and
                // recalculate once at the end.
                if (processCosts)
                {
                    ProcessCosts(payroll);
                }

                // The row is refreshed only when the detail belongs to the day on screen. The
                // day's approved hour total is recalculated in every case.
                if (payroll.PayrollDate.CalendarDate.Date == m_currentDate)
                {
                    m_view.UpdateDetail(payroll);
                }

                RecalculateTotalHoursForDay();
            }
        }

        /// <summary>
        /// Clears the computed payroll of every detail in the date's summary, iterating a copy
        /// taken with ToList, and flags the employee as changed before the next calculation.
        /// </summary>
        private static void ClearPayroll(PayrollDetail payroll)
        {
            if (payroll.PayrollDate != null)
            {
                log.DebugFormat(
                    "Processing costs for payroll detail Employee:{0} Date:{1}",
                    payroll.PayrollDate.PayrollEmployee.Employee == null ? 
                    string.Empty:
                    payroll.PayrollDate.PayrollEmployee.Employee.Id.ToString(),
                    payroll.PayrollDate.CalendarDate);

                foreach (PayrollDetail detail in payroll.PayrollDate.Summary.ToList())
                {
                    detail.ClearPayroll();
                }

                payroll.PayrollDate.PayrollEmployee.HasChanged = true;
            }
        }

        /// <summary>
        /// The date's lines are cleared before the engine runs, and the figures are pushed after it
        /// has run.
        /// </summary>
        private void ProcessCosts(PayrollDetail payroll)
        {
            ClearPayroll(payroll);
            CalculateRosterCosts();
            UpdateRosterCosts(m_currentDate);
        }

        /// <summary>
        /// Toggle the extra detail view
        /// </summary>
        public void ToggleExtraDetails()
        {
            // Goes through the property so that the view is told about the new state.
            DisplayingExtraDetails = !DisplayingExtraDetails;
        }

        /// <summary>
        /// True if the daily extra details are to be displayed; False otherwise
        /// </summary>
        public bool DisplayingExtraDetails
        {
            get
            {
                return m_showExtraDetails;
            }

            set
            {
                // ChangeDate sets this again after clearing the view, so the panel stays in the
                // state the user chose when switching days.
                m_showExtraDetails = value;
                m_view.ShowExtraDetails(value);
            }
        }

        /// <summary>
        /// Toggle the display of the extra detail information on the waiting area grids.
        /// </summary>
        public void ToggleOverlayLayer()
        {
            // ActivateRoster applies this flag to the view again after activating.
            m_showOverlayLayer = !m_showOverlayLayer;
            m_view.IsOverlayLayerEnabled = m_showOverlayLayer;
        }

        /// <summary>
        /// Removes a roster detail object from the main roster
        /// </summary>
        /// <param name="payroll">the payroll detail record to be removed</param>
        /// <remarks>If rosterdetailid is null, needs to remove from list</remarks>
        public void RemovePayroll(PayrollDetail payroll)
        {
            // A null detail is ignored.
            if (payroll != null)
            {
                StringBuilder stringBuilder = new StringBuilder();

                // Auctioned shifts need confirmation first. Declining returns before anything
                // changes.
                if (payroll.IsAuctioned)
                {
                    if (!m_view.DisplayPrompt(
                        "Shift is currently Auctioned, changing the times will cancel the auction.\nDo you wish to continue?",
                        "Auctioned Shift"))
                    {
                        return;
                    }
                }

                // For a line with no employee, the question is added only when its employee type
                // is found. For a line with an employee, it names the employee through ToString.
                if (payroll.PayrollDate.PayrollEmployee.Employee == null)
                {
                    EmployeeType employeeType = GetEmployeeType(payroll.EmployeeTypeId);
                    string description = string.Empty;

                    if (employeeType != null)
                    {
                        description = "New Employee Type";
                    }

                    if (employeeType != null)
                    {
                        stringBuilder.AppendFormat("Are you sure you want to delete \"{0}\" from the roster?", description);
                    }
                }
                else
                {
                    stringBuilder.AppendFormat(
                        "Are you sure you want to delete \"{0}\" from the roster?",
                        payroll.PayrollDate.PayrollEmployee.Employee.ToString());
                }

                // Scheduled and actual times are appended when they are valid, in the short time
                // format of the current culture, so the user sees which shift is being deleted.
                if (payroll.Scheduled.IsValid)
                {
                    stringBuilder.AppendLine();
                    stringBuilder.AppendFormat(
                        "Scheduled Hours: {0} - {1}",
                        payroll.Scheduled.Clock.Start.ToShortTimeString(), payroll.Scheduled.Clock.End.ToShortTimeString());
                }

                if (payroll.Actual.IsValid)
                {
                    stringBuilder.AppendLine();
                    stringBuilder.AppendFormat(
                        "Actual Hours: {0} - {1}",
                        payroll.Actual.Clock.Start.ToShortTimeString(), payroll.Actual.Clock.End.ToShortTimeString());
                }

                // On confirmation the auction is reset first, while the detail still has its
                // roster detail id. The detail is then removed, the view marked dirty, costs
                // recalculated and the day's hours refreshed.
                if (m_view.DisplayPrompt(stringBuilder.ToString(), "Please Choose"))
                {
                    ResetAuction(payroll);
                    ProcessRemoval(payroll);
                    m_view.RequiresSave = true;
                    ProcessCosts(payroll);
                    RecalculateTotalHoursForDay();
                }
            }
        }

        /// <summary>
        /// Opens a Delete adjustment with no reason. Details already stored (non-empty
        /// RosterDetailId) are queued in m_removed so that Save deletes them. Details never saved
        /// are just dropped. Taking the detail out of m_updated stops Save from writing it back.
        /// </summary>
        private void ProcessRemoval(PayrollDetail payroll)
        {
            m_adjustmentList.StartAdjustment(
                payroll, 
                TimeAttendanceAdjustmentType.Delete, 
                null,
                m_user.Id,
                TimeAttendanceAdjustmentSource.SmartRosterTimes);

            if (payroll.RosterDetailId != Guid.Empty)
            {
                m_removed.Add(payroll);
            }

            m_updated.Remove(payroll);
            m_view.RemoveDetail(payroll);
            m_container.RemovePayroll(payroll);
        }

        /// <summary>
        /// Adds leave for an employee
        /// </summary>
        public void AddLeave(PayrollDetail payrollDetail, Leave leave)
        {
            // The view is marked dirty before any prompt runs.
            m_view.RequiresSave = true;
            var removeOriginal = false;
            // Reads the stored detail again. The result is null for a detail that has never been
            // saved.
            var rosterDetail = m_rosterDetailManager.RetrieveRosterDetail(payrollDetail.RosterDetailId);

            if (rosterDetail != null)
            {
                // For a stored shift with valid clock times, the detail is kept and its actual,
                // start, end and break times are emptied. This happens only when a reason object
                // comes back. A null reason (when no prompt was needed or none was entered) or the
                // cancel marker ends the method without adding leave.
                if (rosterDetail.Clock.IsValid)
                {
                    var reason = RetrieveAdjustmentReason(payrollDetail, TimeAttendanceAdjustmentType.ModifyTime);

                    if (reason != null && reason != TimeAttendanceAdjustment.CancelAdjustment)
                    {
                        payrollDetail.Actual = new RosterDateTime();
                        payrollDetail.StartTime = new DateTime();
                        payrollDetail.EndTime = new DateTime();
                        payrollDetail.Break1 = new RosterTimeSpan();
                        payrollDetail.Break2 = new RosterTimeSpan();
                        payrollDetail.Break3 = new RosterTimeSpan();

                        Update(payrollDetail, false);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // A stored shift without clock times is removed once the leave has been
                    // handled.
                    removeOriginal = true;
                }
            }
            else
            {
                // A detail that has never been saved is removed once the leave has been handled.
                removeOriginal = true;
            }

            // The leave is costed into this roster only when it has no pay weekending (MinValue)
            // or is paid in this roster's weekending. Leave paid in another week is still saved
            // below.
            if (leave.IsPaidInWeekending == DateTime.MinValue ||
                leave.IsPaidInWeekending == m_roster.Weekending)
            {
                m_preProcesser.ProcessLeave(payrollDetail.PayrollDate, leave, m_roster.Id);

                payrollDetail.PayrollDate.PayrollEmployee.HasChanged = true;
                CalculateRosterCosts();
                UpdateRosterCosts(m_currentDate);
            }

            // Builds an approved calendar entry for the leave, stamped with the current user and
            // time. The leave is cloned so later edits to the caller's object do not change it.
            // The entry is queued in m_addedLeave, and Save writes it to the calendar.
            var leaveRequest = new CalendarEmployee();
            leaveRequest.ApprovedBy = m_user;
            leaveRequest.ApprovedDate = DateTime.Now;
            leaveRequest.Status = EmployeeLeaveRequestApprovalStatus.Approved;
            leaveRequest.NotAvailable = (Leave)leave.Clone();
            leaveRequest.Employee.Id = payrollDetail.PayrollDate.PayrollEmployee.Employee.Id;
            leaveRequest.CalendarDate = payrollDetail.PayrollDate.CalendarDate;
            leaveRequest.ProcessedInWeekending = leave.IsPaidInWeekending;

            // Leave with no pay weekending is recorded as processed in this roster's weekending.
            if (leaveRequest.ProcessedInWeekending == DateTime.MinValue)
            {
                leaveRequest.ProcessedInWeekending = m_roster.Weekending;
            }

            // For work types that need a standard working week, the date's standard day type is
            // cloned into the entry's category.
            if (payrollDetail.PayrollDate.PayrollEmployee.Employee.WorkType.RequiresStandardWorkingWeek)
            {
                leaveRequest.Category = (WorkingHoursCategory)payrollDetail.PayrollDate.StandardDayType.Clone();
            }

            // The duplicate check relies on how CalendarEmployee decides equality.
            if (!m_addedLeave.Contains(leaveRequest))
            {
                m_addedLeave.Add(leaveRequest);
            }

            // The original detail is removed only after the leave has been processed against its
            // PayrollDate.
            if (removeOriginal)
            {
                ProcessRemoval(payrollDetail);
            }

            // Costs are recalculated, then the date's computed lines are cleared and the employee
            // flagged as changed for the next calculation, and the day's hour total is refreshed.
            ProcessCosts(payrollDetail);
            ClearPayroll(payrollDetail);
            RecalculateTotalHoursForDay();
        }

        /// <summary>
        /// Replaces one employee payroll with another
        /// </summary>
        /// <param name="employeeId">The id of the new employee</param>
        /// <param name="replacedShift">The roster shift we are replacing</param>
        /// <returns>The new roster detail object</returns>
        public PayrollDetail ReplacePayroll(Guid employeeId, EmployeeTypeClassification classification, PayrollDetail replacedShift)
        {
            // With nothing to replace, this is a plain add on the current date.
            if (replacedShift == null)
            {
                return AddPayroll(employeeId, classification);
            }
            
            var addOriginalShift = true;

            // Stored shifts are read again. When any actual or clock time exists, the original is
            // kept as a record and a new detail is created. Otherwise the original is removed.
            if (replacedShift.RosterDetailId != Guid.Empty)
            {
                // Query the system to refresh the roster detail object
                RosterDetail rosterDetail = m_rosterDetailManager.RetrieveRosterDetail(replacedShift.RosterDetailId);

                // Do not override the setting of the times
                if (rosterDetail.Actual.Clock.Start != DateTime.MinValue ||
                    rosterDetail.Actual.Clock.End != DateTime.MinValue ||
                    rosterDetail.Clock.Clock.Start != DateTime.MinValue || 
                    rosterDetail.Clock.Clock.End != DateTime.MinValue)
                {
                    log.Debug("Shift has actual and or clock times, need to create a new record!");
                    addOriginalShift = false;
                }
            }

            // Whether or not the replaced shift has an employee, an unworked original is removed
            // and its times move to the new detail.
            if (addOriginalShift)
            {
                // Save the shift record on the new employee - in case it gets removed earlier
                if (replacedShift.PayrollDate.PayrollEmployee.Employee != null)
                {
                    return AddBasedUponExistingShift(
                        employeeId,
                        classification,
                        replacedShift,
                        true);
                }
                
                return AddBasedUponExistingShift(
                    employeeId,
                    classification,
                    replacedShift,
                    true);
            }

            // A worked original is kept. AddBasedUponExistingShift empties its scheduled times
            // instead of removing it.
            return AddBasedUponExistingShift(
                employeeId,
                classification,
                replacedShift,
                false);
        }

        /// <summary>
        /// Adds a payroll record based upon the details of an existing shift
        /// </summary>
        private PayrollDetail AddBasedUponExistingShift(Guid employeeId, EmployeeTypeClassification classification, PayrollDetail replacedShift, bool removeOriginal)
        {
            // Cache the date because the following line destroys the date
            DateTime date = replacedShift.PayrollDate.CalendarDate.Date;

            // Removal runs before AddPayroll, which creates, tracks and displays the new line on
            // the cached date.
            if (removeOriginal)
            {
                ProcessRemoval(replacedShift);
            }

            // The new line is created for the same day as the replaced shift, not for the current
            // date.
            PayrollDetail detail = AddPayroll(employeeId, classification, date);

            // Copy over the employee times
            // NOTE: We copy the scheduled and not the employee times incase it has already been
            // actually worked, this has two positive effects:
            //  a) The clock does not have to be reset like the actuals
            //  b) The clock is not allegedly 'already worked'
            detail.StartTime = replacedShift.StartTime;
            detail.EndTime = replacedShift.EndTime;
            // Breaks are cloned so the two details do not share RosterTimeSpan objects, since
            // later edits such as ScheduleBreak change those objects in place.
            detail.Break1 = replacedShift.Break1.Clone();
            detail.Break2 = replacedShift.Break2.Clone();
            detail.Break3 = replacedShift.Break3.Clone();
            detail.DutyCode = replacedShift.DutyCode;

            // Reset the clocks since we want the shift to be scheduled again
            if (!removeOriginal)
            {
                // The kept original loses its scheduled times, breaks and duty code. Update with
                // costs tracks it and recosts the container.
                replacedShift.StartTime = new DateTime();
                replacedShift.EndTime = new DateTime();
                replacedShift.Break1 = new RosterTimeSpan();
                replacedShift.Break2 = new RosterTimeSpan();
                replacedShift.Break3 = new RosterTimeSpan();
                replacedShift.DutyCode = new BaseCode();

                Update(replacedShift, true);
            }

            return detail;
        }

        /// <summary>
        /// Adds a new empty roster detail on the specified date
        /// </summary>
        /// <param name="employeeId">employee to assign to</param>
        /// <param name="date">date on which to be scheduled</param>
        /// <returns></returns>
        public PayrollDetail AddPayroll(Guid employeeId, EmployeeTypeClassification classification, DateTime date)
        {
            // Returns null and changes nothing when no classification is given.
            if (classification != null)
            {
                log.InfoFormat("Adding payroll for employee {0} classification  EmployeeType:{1} WageClassification {2} on date {3}", 
                    employeeId, 
                    classification.EmployeeType.Id,
                    classification.WageClassification.Id,
                    date);

                // The employee is loaded through the preprocessor and attached to the container's
                // payroll employee for the id, which is flagged as changed so the next calculation
                // includes it.
                var employee = m_preProcesser.RetrieveEmployee(employeeId);
                PayrollEmployee payrollEmployee = m_container.AddPayrollEmployee(employeeId);
                payrollEmployee.Employee = employee;
                payrollEmployee.HasChanged = true;
                PayrollDate payrollDate = payrollEmployee.AddPayrollDate(date);

                // The new detail belongs to this roster and its area, is marked as rostered, and
                // takes the container's current cost type.
                PayrollDetail detail = new PayrollDetail();
                detail.EmployeeTypeId = classification.EmployeeType.Id;
                detail.WageClassificationId = classification.WageClassification.Id;
                detail.RosterId = m_roster.Id;
                detail.Area = new SimpleArea(m_roster.Area);
                detail.IsRostered = true;
                detail.CostType = m_container.CostType;

                // Wage information and the workday are loaded before the detail joins the date's
                // summary, so the first cost calculation has its rates.
                m_preProcesser.LoadWageInformation(employee, detail);
                m_preProcesser.LoadWorkday(payrollDate);

                payrollDate.AddSummary(detail);
                // New details go straight into m_updated, so Save creates them in storage.
                m_updated.Add(detail);

                m_view.RequiresSave = true;

                // Only details on the displayed day are added to the view. Pasting to another day
                // adds the detail without showing it.
                if (detail.PayrollDate.CalendarDate.Date == m_currentDate)
                {
                    m_view.AddDetail(detail);
                }

                return detail;
            }

            return null;
        }

        /// <summary>
        /// Adds a new empty roster detail on the specified date
        /// </summary>
        /// <param name="employeeId">employee to assign to</param>
        /// <returns></returns>
        public PayrollDetail AddPayroll(Guid employeeId, EmployeeTypeClassification classification)
        {
            // Adds to the day currently on screen.
            return AddPayroll(employeeId, classification, m_currentDate);
        }

        private void UpdateRosterCosts(DateTime date)
        {
            // Does nothing unless both the container and the roster are loaded.
            if (m_container != null && m_roster != null)
            {
                // Also moves m_currentDate to the date part of the given date.
                m_currentDate = date.Date;
                decimal rosterWage = m_container.RosterPayrollAmount(m_roster.Id);
                decimal dayWage = m_container.RosterPayrollAmount(m_roster.Id, date.DayOfWeek);
                // Turns the configured on-cost percentage into a multiplier. For example, 12.5
                // gives 0.125 + 1 = 1.125, so a week wage of 2000 shows as 2250.
                decimal oncostPercent = ( m_configuration.GetDecimal(SiteSettingConfigSwitches.OnCostPercentage) / 100) + 1;
                
                //Update the default values.  If there is roster revenue the values will be updated below
                m_view.SetWageCostWeek(rosterWage * oncostPercent);
                m_view.SetWageCostDay(dayWage * oncostPercent);

                decimal totalRevenue = 0;
                decimal dayRevenue = 0;

                // Day revenue takes entries whose RevenueDate date part equals the date as given.
                // It uses the same actual or estimated source as the week total.
                if (UseActualRevenue)
                {
                    totalRevenue = m_revenue.Sum(o => o.ActualRevenueAmount);
                    dayRevenue = m_revenue.Where(o => o.RevenueDate.Date == date).Sum(o => o.ActualRevenueAmount);
                }
                else
                {
                    totalRevenue = m_revenue.Sum(o => o.EstimatedRevenueAmount);
                    dayRevenue = m_revenue.Where(o => o.RevenueDate.Date == date).Sum(o => o.EstimatedRevenueAmount);
                }

                m_view.SetRevenueDay(dayRevenue);

                // Cost percentages are fractions of revenue. For example, 2250 / 9000 = 0.25. Zero
                // revenue shows 0 instead of dividing by zero.
                if (totalRevenue != 0)
                {
                    m_view.SetWageCostPercentWeek((rosterWage * oncostPercent) / totalRevenue);
                }
                else
                {
                    m_view.SetWageCostPercentWeek(0);
                }

                if (dayRevenue != 0)
                {
                    m_view.SetWageCostPercentDay((dayWage * oncostPercent) / dayRevenue);
                }
                else
                {
                    m_view.SetWageCostPercentDay(0);
                }
            }
        }

        /// <summary>
        /// Sets the target wage description
        /// </summary>
        private void SetTargetWageDescription()
        {
            // Three cases: no target configured, a percentage target, or a fixed amount. The area
            // wording is passed as a format argument.
            if (!m_roster.IsTargetConfigured)
            {
                m_view.SetTargetWageDescription(String.Format("No Target 'Wage Cost Budget' for the {0}", "Area"));
            }
            else
            {
                // The {1:0.00%} format multiplies by 100, so a target of 0.25 shows as 25.00%.
                if (m_roster.TargetApplyTypeId == TargetType.Percent)
                {
                    m_view.SetTargetWagePercentDescription(
                        String.Format(
                            "Target Wage Cost % for the {0} : {1:0.00%}",
                            "Area",
                            m_roster.TargetWageCostPercent));

                    // The target amount is the revenue total times the target percentage. For
                    // example, 9000 × 0.25 gives 2250, formatted as currency in the current
                    // culture. A total of zero or less gives the "cannot determine" text instead.
                    decimal totalRevenue = 0;

                    if (UseActualRevenue)
                    {
                        totalRevenue = m_revenue.Sum(o => o.ActualRevenueAmount) * m_roster.TargetWageCostPercent;
                    }
                    else
                    {
                        totalRevenue = m_revenue.Sum(o => o.EstimatedRevenueAmount) * m_roster.TargetWageCostPercent;
                    }

                    if (totalRevenue <= 0)
                    {
                        m_view.SetTargetWageDescription("Cannot determine Target Wage Cost");
                    }
                    else if (m_roster.RosterStatus == RosterStatus.Shift)
                    {
                        m_view.SetTargetWageDescription(string.Format(
                            "Target Wage Cost for the shift: {0:c}",
                            totalRevenue));
                    }
                    else
                    {
                        m_view.SetTargetWageDescription(string.Format(
                            "Target Wage Cost for the roster: {0:c}",
                            totalRevenue));
                    }
                }
                else
                {
                    // Fixed targets show the roster's stored amount directly, whatever the
                    // revenue.
                    m_view.SetTargetWageDescription(String.Format(
                        "Target Wage Cost for the {0}: {1:c}",
                        "Area",
                        m_roster.TargetWageAmount));
                }
            }
        }

        /// <summary>
        /// Displays the roster details
        /// </summary>
        private void DisplayRoster()
        {
            // Does nothing without a roster. Revenue is loaded before the target description
            // because that description reads m_revenue.
            if (m_roster != null)
            {
                m_view.RosterDescription = m_roster.Description;
                m_view.RosterNotes = m_roster.Notes;
                LoadRevenue();
                SetTargetWageDescription();
                SetupRosterCommandButtons();
                m_view.SetRosterRange(
                    m_roster.Weekstarting,
                    m_roster.Weekstarting,
                    m_roster.AreaStartOfDay,
                    m_roster.OperationalMinutes);

                // Activation decides the overlay, not-available, wage adjustment and
                // scheduled-picture controls. The overlay is forced off for rosters that are not
                // activated.
                bool isOverlayEnabled = m_roster.IsActivated;

                if (!isOverlayEnabled)
                {
                    m_view.IsOverlayLayerEnabled = false;
                }

                m_view.IsNotAvailableVisible = isOverlayEnabled;
                m_view.IsOverlayButtonVisible = isOverlayEnabled;
                m_view.IsWageAdjustmentsVisible = isOverlayEnabled;
                m_view.IsScheduledPictureVisible = !isOverlayEnabled;

                // isRoster is false only for Shift rosters, and isShift is false only for Template
                // rosters. The calendar commands therefore appear only on standard rosters, and
                // only for users with the matching permission.
                bool isRoster = m_roster.RosterStatus != RosterStatus.Shift;
                bool isShift = m_roster.RosterStatus != RosterStatus.Template;

                // Activated rosters need the EditActuals permission to be edited. All others need
                // Edit.
                if (isOverlayEnabled)
                {
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityConfigSwitches.EditActuals);
                }
                else
                {
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityConfigSwitches.Edit);
                }

                m_view.IsReportsCommandVisible = isRoster;
                m_view.IsEmployeeCalendarCommandVisible =
                    m_securityManager.HasAccessTo(SecurityConfigSwitches.EmployeeCalendar) && isRoster && isShift;
                m_view.IsPublicCalendarCommandVisible =
                    m_securityManager.HasAccessTo(SecurityConfigSwitches.EditPublicCalendar) && isRoster && isShift;

                // Template and Shift titles resolve an area manager and read the parent area
                // through SuperAreaId to show "parent/area" names.
                if (m_roster.RosterStatus == RosterStatus.Template)
                {
                    m_view.SetRosterHeader("Template:");
                    m_view.SetRosterHeaderDescription(String.Format("For Standard Working Week: {0}", m_roster.StandardWorkingWeek));
                    var areaManager = IoC.Resolve<IAreaManager>();
                    var area = areaManager.Retrieve(m_roster.Area.SuperAreaId);
                    m_view.SetRosterTitle(String.Format("Template for {0}/{1}", area.Description, m_roster.Area.Description));
                }
                else if (m_roster.RosterStatus == RosterStatus.Shift)
                {
                    m_view.SetRosterHeader("Shift:");
                    m_view.SetRosterHeaderDescription(String.Empty);
                    var areaManager = IoC.Resolve<IAreaManager>();
                    var area = areaManager.Retrieve(m_roster.Area.SuperAreaId);
                    m_view.SetRosterTitle(String.Format("Shift for {0}/{1}", area.Description, m_roster.Area.Description));
                }
                else
                {
                    m_view.SetRosterHeader("Roster:");
                    // Standard rosters describe themselves as worked or scheduled according to
                    // their activation.
                    m_view.SetRosterHeaderDescription(isOverlayEnabled ? "is being worked" : "is being scheduled");
                    m_view.SetRosterTitle(String.Format("Week Roster for {0} For Week Ending: {1}", m_roster.Area.Description, m_roster.Weekending.ToLongDateString()));
                }

                m_view.SetRosterStatus(m_roster.RosterStatus);
            }
        }

        /// <summary>
        /// Sets the duty code on a detail
        /// </summary>
        /// <param name="rosterDetail">the detail to be changed</param>
        /// <param name="newDutyCode">the new duty code</param>
        /// <param name="classification">the selected classification</param>
        /// <remarks>
        /// We need to disable views and not do work around this method since it is the one
        /// which is pulled down for a merge execution
        /// </remarks>
        public void SetDutyCode(PayrollDetail rosterDetail, ICode newDutyCode, EmployeeTypeClassification classification)
        {
            if (rosterDetail != null)
            {
                // A null duty code becomes an empty BaseCode, so later reads of DutyCode.Id,
                // DutyCode.Description and DutyCode.Clone find an object.
                if (newDutyCode == null)
                {
                    rosterDetail.DutyCode = new BaseCode();
                }
                else
                {
                    // The cast throws InvalidCastException when the ICode is not a BaseCode.
                    rosterDetail.DutyCode = (BaseCode)newDutyCode;
                }

                // When no classification is supplied and the detail has an employee, the
                // employee's default classification is used.
                if (classification == null && 
                    rosterDetail.PayrollDate != null &&
                    rosterDetail.PayrollDate.PayrollEmployee != null && 
                    rosterDetail.PayrollDate.PayrollEmployee.Employee != null)
                {
                    classification = m_employeeManager.RetrieveDefaultClassification(rosterDetail.PayrollDate.PayrollEmployee.Employee.Id);
                }

                if (classification != null)
                {
                    rosterDetail.EmployeeTypeId = classification.EmployeeType.Id;
                    rosterDetail.WageClassificationId = classification.WageClassification.Id;
                }

                // Tracks the change without recosting. The row is then refreshed even when the
                // detail is not on the current day.
                Update(rosterDetail, false);
                m_view.UpdateDetail(rosterDetail);
            }
        }

        public PayrollDetail[] GetDayRosterDetails()
        {
            // Rostered records of this roster on the current day, sorted by the employee's last
            // name (or the employee type id text for shift lines), then by date and start time.
            // The sort flags and m_sortDesc do not apply here.
            var records = (from e in m_container.Employees
                           from pd in e.PayrollDates.Where(o => o.CalendarDate.Date == m_currentDate)
                           select new {e, pd} into a
                           from rd in a.pd.RosteredRecords.Where(o => o.RosterId == m_roster.Id) 
                           select rd).OrderBy(rd => rd.PayrollDate.PayrollEmployee.Employee == null ?
                                    rd.EmployeeTypeId.ToString() : rd.PayrollDate.PayrollEmployee.Employee.LastName)
                                    .ThenBy(rd => rd.PayrollDate.CalendarDate).ThenBy(rd => rd.StartTime);

            return records.ToArray();
        }

        private IEnumerable<PayrollDetail> RetrieveRosterDetail(DateTime date)
        {
            // Deferred query: it is evaluated each time it is enumerated, so it reflects the
            // container's state at that moment.
            var records = from e in m_container.Employees
                           from pd in e.PayrollDates.Where(o => o.CalendarDate.Date == date)
                           select new {e, pd} into a
                           from rd in a.pd.RosteredRecords.Where(o => o.RosterId == m_roster.Id) 
                           select rd;

            return records;
        }

        /// <summary>
        /// Displays the roster details
        /// </summary>
        /// <param name="date">the date for which to display roster details</param>
        private void DisplayRosterDetail(DateTime date)
        {
            // Switches m_currentDate to the date and then lists this roster's records for that
            // day.
            m_currentDate = date.Date;
            var records = RetrieveRosterDetail(date);

            // Three orderings. By employee uses last name, with shift lines keyed by employee type
            // id. By duty uses the duty description. The default uses date and start time, then
            // name.
            if (SortByEmployee)
            {
                records = records.OrderBy(rd => rd.PayrollDate.PayrollEmployee.Employee == null ?
                            rd.EmployeeTypeId.ToString() : rd.PayrollDate.PayrollEmployee.Employee.LastName)
                                            .ThenBy(rd => rd.PayrollDate.CalendarDate).ThenBy(rd => rd.StartTime);
            }
            else if (SortByDuty)
            {
                records = records.OrderBy(rd => rd.DutyCode.Description)
                                            .ThenBy(rd => rd.PayrollDate.CalendarDate).ThenBy(rd => rd.StartTime);
            }
            else
            {
                records = records.OrderBy(rd => rd.PayrollDate.CalendarDate).ThenBy(rd => rd.StartTime).ThenBy(rd => rd.PayrollDate.PayrollEmployee.Employee == null ?
                            rd.EmployeeTypeId.ToString() : rd.PayrollDate.PayrollEmployee.Employee.LastName);
            }

            // Reverse flips the whole chosen ordering, including the tie-breakers.
            if (m_sortDesc)
            {
                records = records.Reverse();
            }

            decimal total = 0;
            m_view.AddTotalHours(total);

            // The detail controls are enabled only when the day has at least one record.
            if (records.Any())
            {
                m_view.SetPayrollDetailControlState(true);

                foreach (PayrollDetail record in records)
                {
                    total += record.TotalHours;
                    m_view.AddDetail(record);
                }
            }

            // The day's hour figure comes from RecalculateTotalHoursForDay, which counts approved
            // records only.
            RecalculateTotalHoursForDay();
            // The caption step sets m_currentDate again from the weekday, and UpdateRosterCosts
            // then sets it to date.Date.
            SetDayOfWeekCaption(date.DayOfWeek);
            UpdateRosterCosts(date);
        }

        /// <summary>
        /// Check that sundry penalties exist for the current payroll
        /// </summary>
        public bool HasSundries()
        {
            // Asks the container about the current day within this roster.
            return m_container.HasSundries(m_currentDate, m_roster);
        }

        /// <summary>
        /// Reset the current state
        /// </summary>
        private void Reset()
        {
            // After this, methods that read m_roster or m_container without a null check throw
            // until a roster is displayed again. m_currentDate is kept.
            m_container = null;
            m_roster = null;
            m_rosterDetail.Clear();
            m_preProcesser.FlushCache();
        }

        /// <summary>
        /// Return the date which matches the weekday provided
        /// </summary>
        /// <param name="dayOfWeek">the day of the week for which to retrieve the date</param>
        /// <returns>date of the provided weekday</returns>
        private DateTime GetDate(DayOfWeek dayOfWeek)
        {
            // Walks back from the weekending for up to seven days, which covers each weekday once.
            // For example, a Sunday 14th weekending gives Wednesday the 10th. It returns MinValue
            // only when no roster is loaded.
            if (m_roster != null)
            {
                DateTime date = m_roster.Weekending;

                for (int i = 7; i > 0; i--)
                {
                    if (date.DayOfWeek == dayOfWeek)
                    {
                        return date;
                    }

                    date = date.AddDays(-1);
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Changes the currently displayed date
        /// </summary>
        /// <param name="date">the date to display</param>
        public void ChangeDate(DateTime date)
        {
            // BeginUpdate is paired with EndUpdate in a finally block, so redrawing resumes even
            // if loading the day throws.
            m_view.BeginUpdate();

            try
            {
                log.DebugFormat("Changing to day of week {0}", date.DayOfWeek);

                m_currentDate = date; 
                // The extra-details state is captured before the view is cleared and applied again
                // afterwards, so the view receives ShowExtraDetails with the user's choice.
                bool isExtraDetailDisplay = DisplayingExtraDetails;

                m_view.Clear(false);
                DisplayingExtraDetails = isExtraDetailDisplay;

                m_view.ChangeDayOfWeek(m_currentDate);
                DisplayRosterDetail(m_currentDate);
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Change the current date to the date provided
        /// </summary>
        /// <param name="dayOfWeek"></param>
        private void SetDayOfWeekCaption(DayOfWeek dayOfWeek)
        {
            if (m_roster != null)
            {
                // The date is worked out again from the weekday inside the roster week, so a date
                // outside the week maps to the matching weekday inside it.
                m_currentDate = GetDate(dayOfWeek);

                if (m_roster.RosterStatus == RosterStatus.Shift)
                {
                    m_view.SetRosterCaption(String.Format("Employee Types allocated in {0} on {1}", m_roster.Area.Description, dayOfWeek));
                    m_view.SetRosterCaptionForeColour(Color.Black.ToArgb());
                }
                else if (m_roster.RosterStatus == RosterStatus.Template)
                {
                    m_view.SetRosterCaption(String.Format("Employees in {0} on {1}", m_roster.Area.Description, dayOfWeek));
                    m_view.SetRosterCaptionForeColour(Color.Black.ToArgb());
                }
                else
                {
                    // Standard rosters list the public calendar entries for the day from each
                    // calendar in the container. Entries are deduplicated by description, so two
                    // calendars that both list the same holiday show it once, named with the first
                    // calendar.
                    List<string> holidayList = new List<string>();
                    IEnumerable<Guid> calendarIdList = m_container.Calendars;
                    List<string> description = new List<string>();

                    foreach (Guid calendarId in calendarIdList)
                    {
                        var calendar = m_calendarManager.RetrieveCalendar(calendarId);
                        var holiday = m_container.RetrievePublicCalendarRecord(calendarId, m_currentDate);

                        if (!string.IsNullOrEmpty(holiday.Description))
                        {
                            if (!description.Contains(holiday.Description))
                            {
                                description.Add(holiday.Description);
                                holidayList.Add(String.Format("{0} ({1})", holiday.Description, calendar.Description));
                            }
                        }
                    }

                    m_view.SetRosterCaptionForeColour(Color.Black.ToArgb());

                    // Listed entries are joined with ", " after the date. The caption turns blue
                    // only when the container reports a public holiday on the date.
                    if (holidayList.Any())
                    {
                        m_view.SetRosterCaption(String.Format(
                            "Employees in {0} on {1} *** {2}", m_roster.Area.Description, m_currentDate.ToLongDateString(), string.Join(", ", holidayList.ToArray())));

                        if (m_container.IsPublicHoliday(m_currentDate))
                        {
                            m_view.SetRosterCaptionForeColour(Color.Blue.ToArgb());
                        }
                    }
                    else
                    {
                        m_view.SetRosterCaption(String.Format("Employees in {0} on {1}", m_roster.Area.Description, m_currentDate.ToLongDateString()));
                    }
                }
            }
        }

        /// <summary>
        /// Changes the current roster to the roster specified only when saving all previous.
        /// </summary>
        /// <param name="rosterId">the roster to display</param>
        public void ChangeRoster(Guid rosterId)
        {
            log.DebugFormat("Changing roster to {0}", rosterId);

            // An unknown id throws before the current roster is unlocked.
            Roster roster = m_rosterManager.Retrieve(rosterId);
            
            if (roster == null)
            {
                throw new ArgumentException(String.Format("Invalid RosterId {0}", rosterId));
            }

            // The old roster is unlocked before the new one is locked, and DoDisplay then rebuilds
            // the view from the new roster's first day.
            m_rosterManager.UnlockRoster(m_roster);
            m_roster = roster;

            LockRoster();
            m_currentDate = m_roster.Weekstarting;
            DoDisplay();
        }

        public void LockRoster()
        {
            // Needs m_roster to be set.
            log.DebugFormat("Locking Roster {0}", m_roster.Id);
            m_rosterManager.LockRoster(m_roster);
        }

        public void UnlockRoster()
        {
            log.DebugFormat("Unlocking Roster {0}", m_roster.Id);
            m_rosterManager.UnlockRoster(m_roster);
        }

        /// <summary>
        /// Shows the Shift change wizard
        /// </summary>
        /// <param name="employee"></param>
        public void ChangeEmployeeShift(Guid employeeId)
        {
            log.DebugFormat("Changing shift for employee {0}", employeeId);

            // The wizard edits the container directly. Changes maps each original detail to its
            // replacement, where null means removal. Each replacement goes through ReplacePayroll
            // with the new employee and classification.
            using(var presenter = IoC.Resolve<EmployeeShiftChangeWizardPresenter>())
            {
                if (presenter.Display(m_container, m_roster.Id, employeeId))
                {
                    foreach (KeyValuePair<PayrollDetail, PayrollDetail> item in presenter.Changes)
                    {
                        if (item.Value == null)
                        {
                            ProcessRemoval(item.Key);
                        }
                        else
                        {
                            var classification = new EmployeeTypeClassification(item.Value.EmployeeTypeId, item.Value.WageClassificationId);
                            ReplacePayroll(item.Value.PayrollDate.PayrollEmployee.Employee.Id, classification, item.Key);
                        }
                    }

                    // The map is cleared before the presenter is disposed, and Refresh recosts
                    // once for all the changes.
                    presenter.Changes.Clear();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Toggle until required status
        /// </summary>
        /// <param name="selected"></param>
        public void ToggleUntilRequired(PayrollDetail selected)
        {
            log.DebugFormat("Setting {0} as until required",
                selected.PayrollDate.PayrollEmployee.Employee == null ? "Shift" :
                selected.PayrollDate.PayrollEmployee.Employee.Id.ToString());
            // Only flips the flag and tracks the detail. Costs are not recalculated here.
            selected.UntilRequired = !selected.UntilRequired;
            Update(selected, false);
        }

        private void SetupRosterCommandButtons()
        {
            // Shift and Template rosters show no lifecycle commands. Standard rosters show
            // Activate before activation, and Deactivate and Complete after.
            if (m_roster.RosterStatus == RosterStatus.Shift ||
                m_roster.RosterStatus == RosterStatus.Template)
            {
                m_view.IsActivateCommandVisible = false;
                m_view.IsDeactivateCommandVisible = false;
                m_view.IsCompleteCommandVisible = false;
            }
            else
            {
                if (m_roster.IsActivated)
                {
                    m_view.IsActivateCommandVisible = false;
                    m_view.IsDeactivateCommandVisible = true;
                    m_view.IsCompleteCommandVisible = true;
                }
                else
                {
                    m_view.IsActivateCommandVisible = true;
                    m_view.IsDeactivateCommandVisible = false;
                    m_view.IsCompleteCommandVisible = false;
                }
            }
        }

        /// <summary>
        /// Handles the display of all details
        /// </summary>
        private void DoDisplay()
        {
            // Full rebuild: status, clear, permissions, container, roster header, costs, rows and
            // warning count, in that order. Costs are calculated before the rows are displayed
            // because the rows and cost figures read them.
            m_view.BeginUpdate();
            m_view.WaitCursorOn();

            try
            {
                m_view.SetRosterStatus(m_roster.RosterStatus);
                m_view.Clear(true);
                // Paste is disabled on every rebuild.
                m_view.IsPasteEnabled = false;
                m_view.ViewRosterFinancials = m_securityManager.HasAccessTo(SecurityConfigSwitches.ViewFinancialData);

                LoadContainer();
                DisplayRoster();
                CalculateRosterCosts();
                m_view.ChangeDayOfWeek(m_currentDate);
                DisplayRosterDetail(m_currentDate);
                SetWarningCount();

                // The pending leave prompt appears only when the setting is on, the user has
                // pending requests, and the user can open the leave planner.
                if (m_configuration.GetBoolean(SiteSettingConfigSwitches.PromptForLeaveRequests) &&
                    m_calendarManager.IsPendingLeave(m_user.Id) && m_securityManager.HasAccessTo(SecurityConfigSwitches.LeavePlanner))
                {
                    if (m_view.Prompt("There are pending leave requests, would you like to view these now?", "Unapproved Leave Requests") ==
                        DialogResult.Yes)
                    {
                        DisplayLeaveRequests();
                    }
                }
            }
            finally
            {
                m_view.EndUpdate();
                m_view.WaitCursorOff();
            }
        }

        private void DisplayLeaveRequests()
        {
            // Shows the leave planner for the roster's site and disposes the presenter when it
            // closes.
            using (var presenter = IoC.Resolve<LeavePlannerPresenter>())
            {
                presenter.Display(m_roster.Area.SiteId);
            }
        }

        /// <summary>
        /// Sets the common colours from the view
        /// </summary>
        private void SetupViewColours()
        {
            // Colours are stored in configuration as ARGB integers and turned back into colours
            // with Color.FromArgb.
            m_view.WorkingColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.WorkingColour));
            m_view.BreakColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.BreakColour));
            m_view.PaidBreakColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.PaidBreakColour));
            m_view.UntilRequiredColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.UntilRequiredColour));
            m_view.AuctionedColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.AuctionedColour));
            m_view.UnapprovedColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.UnapprovedColour));
        }

        /// <summary>
        /// Display the specific roster in the view
        /// </summary>
        /// <param name="rosterId">the roster to display</param>
        public void Display(Guid rosterId)
        {
            // Opens the roster with a clean save state.
            Display(rosterId, false);
        }

        public void Display(Guid rosterId, bool requiresSave)
        {
            // When the roster is not found, nothing is shown, but the outer finally block still
            // detaches and resets.
            m_roster = m_rosterManager.Retrieve(rosterId);
            Guid siteId = Guid.Empty;

            // Attached before the try block so that RemovePresenter in the finally block always
            // has a matching attach.
            m_view.AttachPresenter(this);

            try
            {
                if(m_roster != null)
                {
                    siteId = m_roster.Area.SiteId;

                    // A roster locked by a user is not opened and not locked again.
                    if (m_roster.IsUserLocked)
                    {
                        m_view.DisplayWarning("Roster is currently locked and cannot be opened for editing", "Roster Locked");
                    }
                    else
                    {
                        // The lock is released in the inner finally block even if building or
                        // showing the view throws. requiresSave lets a caller open the editor
                        // already marked dirty.
                        LockRoster();

                        try
                        {
                            m_view.RequiresSave = requiresSave;
                            m_currentDate = m_roster.Weekstarting;
                            DoDisplay();
                            m_view.Show();
                        }
                        finally
                        {
                            UnlockRoster();
                        }
                    }
                }
            }
            finally
            {
                // Runs however the display ended: the rows are cleared, the view detached and the
                // state reset.
                m_view.Clear(false);
                m_view.RemovePresenter();
                Reset();
            }

            // Set by OpenTAGrid while the view was open. The time and attendance grid opens for
            // the site on the last displayed date. The site id stays empty if the roster was not
            // found.
            if (m_showTAGrid)
            {
                using (TimeAttendanceRosterPresenter presenter = IoC.Resolve<TimeAttendanceRosterPresenter>())
                {
                    presenter.Display(new Area(siteId), m_currentDate);
                }
            }
        }

        /// <summary>
        /// Displays a modal message indicating invalid modications to breaks
        /// </summary>
        private void SendExceedsMaximumBreaksWarning()
        {
            // Shown when an edit would need a fourth break.
            m_view.DisplayWarning("Cannot have more than 3 breaks specified", "Attention");
        }

        /// <summary>
        /// Displays a modal message indicating invalid modications to breaks
        /// </summary>
        private void SendBreakExceedsThresholdWarning()
        {
            m_view.DisplayWarning("Break exceeds threshold. Break must be adjusted or the shift needs to be split", "Attention!");
        }
        
        /// <summary>
        /// Clears the selected rosterDetail, removing breaks and shift entirely without deleting the employee rosterdetai object
        /// </summary>
        /// <param name="payroll">the payroll detail rosterDetail to clear off</param>
        public bool ClearDay(PayrollDetail payroll)
        {
            // Returns false for a null detail or a declined auction prompt. Otherwise it clears
            // the shift and its breaks through ResetTime, cancels any auction, tracks and recosts
            // the detail, and returns true.
            if (payroll != null)
            {
                if (payroll.IsAuctioned)
                {
                    if (!m_view.DisplayPrompt(
                        "Shift is currently Auctioned, changing the times will cancel the auction.\nDo you wish to continue?",
                        "Auctioned Shift"))
                    {
                        return false;
                    }
                }

                payroll.ResetTime();
                ResetAuction(payroll);
                Update(payroll, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the start and end times on a detail
        /// </summary>
        public bool ScheduleAsNotWorked(PayrollDetail rosterDetail, DateTime startTime, DateTime endTime)
        {
            // Only the cancel marker stops the edit here. A null reason, given when no adjustment
            // was needed, lets it continue.
            var reason = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

            if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
            {
                return false;
            }

            var timeSpan = new RosterTimeSpan(startTime, endTime);
            var detailsTimeSpan = new RosterTimeSpan(rosterDetail.StartTime, rosterDetail.EndTime);

            // Two outcomes. A selection that Between accepts against the shift clears the whole
            // shift. A selection that overlaps the shift or any break trims it.
            if (timeSpan.Between(detailsTimeSpan))
            {
                rosterDetail.ResetTime();
                Update(rosterDetail, true);
                return true;
            }
            else if (detailsTimeSpan.Overlaps(timeSpan) ||
                rosterDetail.Break1.Overlaps(timeSpan) ||
                rosterDetail.Break2.Overlaps(timeSpan) ||
                rosterDetail.Break3.Overlaps(timeSpan))
            {
                // A selection starting at or before the shift start moves the start to the
                // selection's end. Any other selection moves the end to the selection's start. For
                // a 9:00–17:00 shift, 8:00–10:00 gives 10:00–17:00, and 12:00–13:00 gives
                // 9:00–12:00.
                if (startTime <= rosterDetail.StartTime)
                {
                    rosterDetail.StartTime = endTime;
                }
                else
                {
                    rosterDetail.EndTime = startTime;
                }

                // The span is rebuilt so the breaks are checked against the trimmed shift.
                detailsTimeSpan = new RosterTimeSpan(rosterDetail.StartTime, rosterDetail.EndTime);

                // A break outside the trimmed shift is dropped. A break that overlaps the
                // selection has its end pulled to the selection's start. For example, break
                // 12:00–12:30 with selection 12:15–18:00 becomes 12:00–12:15. If its end is then
                // before the shift start, the break is dropped.
                if (rosterDetail.Break1.IsValid)
                {
                    if (!rosterDetail.Break1.Overlaps(detailsTimeSpan))
                    {
                        rosterDetail.Break1 = new RosterTimeSpan();
                    }
                    else if (rosterDetail.Break1.Overlaps(timeSpan))
                    {
                        rosterDetail.Break1.End = startTime;

                        if (rosterDetail.Break1.End < rosterDetail.StartTime)
                        {
                            rosterDetail.Break1 = new RosterTimeSpan();
                        }
                    }
                }

                if (rosterDetail.Break2.IsValid)
                {
                    if (!rosterDetail.Break2.Overlaps(detailsTimeSpan))
                    {
                        rosterDetail.Break2 = new RosterTimeSpan();
                    }
                    else if (rosterDetail.Break2.Overlaps(timeSpan))
                    {
                        rosterDetail.Break2.End = startTime;

                        if (rosterDetail.Break2.End < rosterDetail.StartTime)
                        {
                            rosterDetail.Break2 = new RosterTimeSpan();
                        }
                    }
                }

                if (rosterDetail.Break3.IsValid)
                {
                    if (!rosterDetail.Break3.Overlaps(detailsTimeSpan))
                    {
                        rosterDetail.Break3 = new RosterTimeSpan();
                    }
                    else if (rosterDetail.Break3.Overlaps(timeSpan))
                    {
                        rosterDetail.Break3.End = startTime;

                        if (rosterDetail.Break3.End < rosterDetail.StartTime)
                        {
                            rosterDetail.Break3 = new RosterTimeSpan();
                        }
                    }
                }

                // An empty or reversed shift is reset completely. Otherwise the first break with
                // no positive length is cleared, and only that one because the checks form an
                // else-if chain.
                if (rosterDetail.StartTime >= rosterDetail.EndTime)
                {
                    rosterDetail.ResetTime();
                }
                else if (rosterDetail.Break1.Start >= rosterDetail.Break1.End)
                {
                    rosterDetail.Break1 = new RosterTimeSpan();
                }
                else if (rosterDetail.Break2.Start >= rosterDetail.Break2.End)
                {
                    rosterDetail.Break2 = new RosterTimeSpan();
                }
                else if (rosterDetail.Break3.Start >= rosterDetail.Break3.End)
                {
                    rosterDetail.Break3 = new RosterTimeSpan();
                }

                // Breaks are ordered and truncated, the detail is recosted, and the audit entry
                // opened by RetrieveAdjustmentReason is closed.
                rosterDetail.OrderBreaks();
                rosterDetail.TruncateBreaks();
                Update(rosterDetail, true);
                m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
                return true;
            }

            // A selection that touches neither the shift nor a break changes nothing and returns
            // false.
            return false;
        }

        private TimeAttendanceAdjustment RetrieveAdjustmentReason(PayrollDetail detail, TimeAttendanceAdjustmentType adjustmentType)
        {
            TimeAttendanceAdjustment result = null;

            // Reasons are asked for only on Actuals rosters, and only when the log says this
            // detail needs one. The dialog opens at the current row's position.
            if (m_roster.RosterStatus == RosterStatus.Actuals)
            {
                if (m_adjustmentList.RequiresAdjustment(detail))
                {
                    BaseCode reason = null;

                    using(var presenter = IoC.Resolve<AdjustmentReasonPresenter>())
                    {
                        reason = presenter.Display(m_view.CurrentRowX, m_view.CurrentRowY);
                    }

                    // With no reason entered, the user is warned and null is returned. Most
                    // callers treat null as permission to go ahead, while AddLeave treats it as a
                    // stop.
                    if (reason == null)
                    {
                        m_view.DisplayWarning("A reason must be entered for this adjustment.", "Warning!");
                        return result;
                    }
                    else if (reason.Id == TimeAttendanceAdjustment.CancelAdjustmentReason.Id)
                    {
                        // Returns the shared cancel marker, which callers compare by reference.
                        return TimeAttendanceAdjustment.CancelAdjustment;
                    }

                    // The started adjustment is returned so the caller can pass it to
                    // FinaliseAdjustment after the edit.
                    result = m_adjustmentList.StartAdjustment(detail, adjustmentType, reason, m_user.Id, TimeAttendanceAdjustmentSource.SmartRosterTimes);
                }
            }

            return result;
        }

        private bool ValidateHoursScheduled(PayrollDetail rosterDetail, RosterTimeSpan newShift)
        {
            // Applies only to Scheduled rosters. A maximum of 0 means no limit.
            if (m_roster.RosterStatus == RosterStatus.Scheduled && rosterDetail.PayrollDate.PayrollEmployee != null)
            {
                int maxiumumHoursPerWeek = rosterDetail.PayrollDate.PayrollEmployee.Employee.Visa.MaximumHoursPerWeek;

                if (maxiumumHoursPerWeek != 0)
                {
                    decimal scheduledHours = m_container.ScheduldHoursExcludingLeave(
                        rosterDetail.PayrollDate.PayrollEmployee.Employee.Id,
                        m_roster.Weekending);

                    // Fails when the week's scheduled hours, excluding leave, plus the new span
                    // exceed the limit. For example, a limit of 20 with 16 hours scheduled rejects
                    // a 5-hour span, since 21 > 20.
                    if ((scheduledHours + (decimal)newShift.Duration.TotalHours) > maxiumumHoursPerWeek)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the start and end times on a detail
        /// </summary>
        public bool ScheduledAsWorked(PayrollDetail rosterDetail, DateTime startTime, DateTime endTime)
        {
            // The reason is asked for before the hour limit is checked, so a rejected span can
            // still have opened an adjustment.
            TimeAttendanceAdjustment reason = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

            if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
                return false;

            RosterTimeSpan newShift = new RosterTimeSpan(startTime, endTime);

            if (!ValidateHoursScheduled(rosterDetail, newShift))
            {
                Employee worker = rosterDetail.PayrollDate.PayrollEmployee.Employee;
                m_view.DisplayWarning(string.Format("Cannot schedule {0} for more than {1} hours a week", worker,
                    worker.Visa.MaximumHoursPerWeek), "Exceeds Maximum Weekly Hours");
                return false;
            }

            // A detail that already has times merges the new span into them. An empty detail
            // simply takes the span.
            if (rosterDetail.IsValid)
            {
                if (rosterDetail.IsAuctioned)
                {
                    if (
                        !m_view.DisplayPrompt(
                            "Shift is currently Auctioned, changing the times will cancel the auction.\nDo you wish to continue?",
                            "Auctioned Shift"))
                    {
                        return false;
                    }
                }

                RosterTimeSpan shiftTimes = new RosterTimeSpan(rosterDetail.StartTime, rosterDetail.EndTime);

                bool break1Overlaps = newShift.Overlaps(rosterDetail.Break1);
                bool break2Overlaps = newShift.Overlaps(rosterDetail.Break2);
                bool break3Overlaps = newShift.Overlaps(rosterDetail.Break3);

                // The new span must touch the shift or a break, otherwise the user is warned that
                // shifts must be contiguous. On success the shift grows to the union, so
                // 9:00–13:00 painted with 12:00–17:00 becomes 9:00–17:00.
                if (newShift.Overlaps(shiftTimes) || break1Overlaps || break2Overlaps || break3Overlaps)
                {
                    rosterDetail.StartTime = DateUtilities.Minimum(rosterDetail.StartTime, startTime);
                    rosterDetail.EndTime = DateUtilities.Maximum(rosterDetail.EndTime, endTime);

                    // Each valid break is compared with its intersection with the new work span.
                    // If the intersection is Between the break, the break is removed. If the break
                    // Contains the intersection, it is split around it. Otherwise the overlapping
                    // side is trimmed.
                    RosterTimeSpan intersection;

                    if (rosterDetail.Break1.IsValid)
                    {
                        intersection = rosterDetail.Break1.Intersection(newShift);

                        if (intersection != null)
                        {
                            if (intersection.Between(rosterDetail.Break1))
                            {
                                rosterDetail.Break1 = new RosterTimeSpan();
                            }
                            else if (rosterDetail.Break1.Contains(intersection))
                            {
                                // A split needs a free slot. With Break2 and Break3 both used, the
                                // user is warned and the break is left as it is.
                                if (rosterDetail.Break2.IsValid && rosterDetail.Break3.IsValid)
                                {
                                    SendExceedsMaximumBreaksWarning();
                                }
                                else
                                {
                                    if (!rosterDetail.Break2.IsValid)
                                    {
                                        // Split into the next slot. Break 12:00–13:00 with
                                        // intersection 12:20–12:40 becomes Break1 12:00–12:20 and
                                        // Break2 12:40–13:00.
                                        rosterDetail.Break2.Start = intersection.End;
                                        rosterDetail.Break2.End = rosterDetail.Break1.End;
                                        rosterDetail.Break1.End = intersection.Start;
                                    }
                                    else
                                    {
                                        // When Break2 is used, it first moves to Break3, so the
                                        // second half of the split can take Break2.
                                        rosterDetail.Break3 = rosterDetail.Break2.Clone();
                                        rosterDetail.Break2.Start = intersection.End;
                                        rosterDetail.Break2.End = rosterDetail.Break1.End;
                                        rosterDetail.Break1.End = intersection.Start;
                                    }
                                }
                            }
                            else
                            {
                                // Offsets only
                                if (rosterDetail.Break1.Start >= intersection.Start)
                                {
                                    // A break starting at or after the intersection start begins
                                    // after the work. Otherwise it ends where the work starts, so
                                    // 12:00–13:00 with 12:45–13:00 becomes 12:00–12:45.
                                    rosterDetail.Break1.Start = intersection.End;
                                }
                                else
                                {
                                    rosterDetail.Break1.End = intersection.Start;
                                }
                            }
                        }
                    }

                    if (rosterDetail.Break2.IsValid)
                    {
                        intersection = rosterDetail.Break2.Intersection(newShift);

                        if (intersection != null)
                        {
                            if (intersection.Between(rosterDetail.Break2))
                            {
                                rosterDetail.Break2 = new RosterTimeSpan();
                            }
                            else if (rosterDetail.Break2.Contains(intersection))
                            {
                                if (rosterDetail.Break3.IsValid)
                                {
                                    SendExceedsMaximumBreaksWarning();
                                }
                                else
                                {
                                    // A split of Break2 puts its second half into Break3.
                                    rosterDetail.Break3.Start = intersection.End;
                                    rosterDetail.Break3.End = rosterDetail.Break2.End;
                                    rosterDetail.Break2.End = intersection.Start;
                                }
                            }
                            else
                            {
                                // Offsets only
                                if (rosterDetail.Break2.Start >= intersection.Start)
                                {
                                    rosterDetail.Break2.Start = intersection.End;
                                }
                                else
                                {
                                    rosterDetail.Break2.End = intersection.Start;
                                }
                            }
                        }
                    }

                    if (rosterDetail.Break3.IsValid)
                    {
                        intersection = rosterDetail.Break3.Intersection(newShift);

                        if (intersection != null)
                        {
                            if (intersection.Between(rosterDetail.Break3))
                            {
                                rosterDetail.Break3 = new RosterTimeSpan();
                            }
                            else if (rosterDetail.Break3.Contains(intersection))
                            {
                                // Break3 has no free slot to split into, so only the warning is
                                // shown.
                                SendExceedsMaximumBreaksWarning();
                            }
                            else
                            {
                                // Offsets only
                                if (rosterDetail.Break3.Start >= intersection.Start)
                                {
                                    rosterDetail.Break3.Start = intersection.End;
                                }
                                else
                                {
                                    rosterDetail.Break3.End = intersection.Start;
                                }
                            }
                        }
                    }
                }
                else
                {
                    m_view.DisplayWarning(
                        "The shift must be contiguous. Please specify multiple blocks of times for an employee as split shifts",
                        "Attention");
                    return false;
                }
            }
            else
            {
                rosterDetail.StartTime = newShift.Start;
                rosterDetail.EndTime = newShift.End;
            }

            // Breaks are normalised, any auction is cancelled, and the detail is recosted and its
            // audit closed. This returns true even when a too-many-breaks warning was shown above.
            rosterDetail.OrderBreaks();
            rosterDetail.TruncateBreaks();
            ResetAuction(rosterDetail);
            Update(rosterDetail, true);
            m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
            return true;
        }

        /// <summary>
        /// Toggle of break type between paid and unpaid
        /// </summary>
        /// <param name="detail">detail on which to toggle</param>
        /// <param name="startTime">start time within break period</param>
        /// <param name="endTime">end time within break period</param>
        public void TogglePaidBreak(PayrollDetail rosterDetail, DateTime startTime, DateTime endTime)
        {
            // Only the first break in order 1, 2, 3 that overlaps the selection is toggled.
            // Invalid details are ignored.
            if (rosterDetail.IsValid)
            {
                var span = new RosterTimeSpan(startTime, endTime);

                if (span.Overlaps(rosterDetail.Break1))
                {
                    rosterDetail.Break1.IsPaid = !rosterDetail.Break1.IsPaid;
                }
                else if (span.Overlaps(rosterDetail.Break2))
                {
                    rosterDetail.Break2.IsPaid = !rosterDetail.Break2.IsPaid;
                }
                else if (span.Overlaps(rosterDetail.Break3))
                {
                    rosterDetail.Break3.IsPaid = !rosterDetail.Break3.IsPaid;
                }

                rosterDetail.OrderBreaks();
                rosterDetail.TruncateBreaks();
                Update(rosterDetail, true);
            }
        }

        /// <summary>
        /// Creates or sets a new break
        /// </summary>
        /// <param name="breakTime">the break span in which to set the timing</param>
        /// <param name="startTime">the break start time</param>
        /// <param name="endTime">the break end time</param>
        /// <param name="isPaid">paid flag</param>
        /// <returns>true of sucess, false otherwise</returns>
        private bool ScheduleBreak(RosterTimeSpan breakTime, DateTime startTime, DateTime endTime, bool isPaid)
        {
            // Merges the selection into an existing break to cover both. Unpaid results longer
            // than MaximumBreakMinutes are refused with a warning and the break is left unchanged.
            // For example, 12:00–12:30 merged with 12:15–13:45 gives 105 minutes, which is over
            // the 90 minute default. Paid breaks have no limit here.
            DateTime start = DateUtilities.Minimum(breakTime.Start, startTime);
            DateTime end = DateUtilities.Maximum(breakTime.End, endTime);

            // Check to see if the time is within bounds
            if (!isPaid && (int)(end - start).TotalMinutes > MaximumBreakMinutes)
            {
                m_view.DisplayWarning("Break exceeds threshold. Break must be adjusted or the shift needs to be split", "Attention!");
                return false;
            }

            breakTime.Start = start;
            breakTime.End = end;
            breakTime.IsPaid = isPaid;
            return true;
        }

        /// <summary>
        /// Sets the specified start and end time as a break on a detail
        /// </summary>
        /// <param name="rosterDetail">the detail object on which to set breaks</param>
        /// <param name="startTime">the begining of the break</param>
        /// <param name="endTime">the end of the break</param>
        /// <returns>True of the operation was successfull; False otherwise</returns>
        public bool ScheduleAsBreak(PayrollDetail rosterDetail, DateTime startTime, DateTime endTime, bool isPaid)
        {
            // A break may not begin exactly at the shift start. This is checked before any reason
            // is asked for.
            if (startTime == rosterDetail.StartTime)
            {
                return false;
            }

            TimeAttendanceAdjustment reason = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

            if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
            {
                return false;
            }

            RosterTimeSpan newBreak = new RosterTimeSpan(startTime, endTime);

            if (rosterDetail.IsValid)
            {
                var timeRange = new RosterTimeSpan(rosterDetail.StartTime, rosterDetail.EndTime);

                // The break must touch the shift or an existing break. Otherwise the user is
                // warned that shifts must be contiguous, and false is returned.
                if (newBreak.Overlaps(timeRange) || 
                    newBreak.Overlaps(rosterDetail.Break1) ||
                    newBreak.Overlaps(rosterDetail.Break2) ||
                    newBreak.Overlaps(rosterDetail.Break3))
                {
                    // An overlapping existing break, taken in order 1, 2, 3, is widened through
                    // ScheduleBreak.
                    if (newBreak.Overlaps(rosterDetail.Break1))
                    {
                        if (!ScheduleBreak(rosterDetail.Break1, startTime, endTime, isPaid))
                        {
                            return false;
                        }
                    }
                    else if (newBreak.Overlaps(rosterDetail.Break2))
                    {
                        if (!ScheduleBreak(rosterDetail.Break2, startTime, endTime, isPaid))
                        {
                            return false;
                        }
                    }
                    else if (newBreak.Overlaps(rosterDetail.Break3))
                    {
                        if (!ScheduleBreak(rosterDetail.Break3, startTime, endTime, isPaid))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Check to see if the time is within bounds
                        if ((int)(endTime - startTime).TotalMinutes > MaximumBreakMinutes)
                        {
                            return false;
                        }

                        // The new break takes the next free slot. When all three are used, the
                        // user is warned and nothing changes.
                        var br = GetNextBreak(rosterDetail);

                        if (br == null)
                        {
                            SendExceedsMaximumBreaksWarning();
                            return false;
                        }

                        br.Start = startTime;
                        br.End = endTime;
                        br.IsPaid = isPaid;
                    }
                }
                else
                {
                    m_view.DisplayWarning("The shift must be contiguous. Please specify multiple blocks of times for an employee as split shifts", "Attention");
                    return false;
                }

                rosterDetail.OrderBreaks();
                rosterDetail.TruncateBreaks();
                Update(rosterDetail, true);
                m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
                return true;
            }

            // A detail without valid times cannot take a break.
            return false;
        }

        /// <summary>
        /// Retrieve the next available break slot
        /// </summary>
        /// <param name="detail">detail for which to retrieve a break time slot</param>
        /// <returns>a new break</returns>
        private static RosterTimeSpan GetNextBreak(PayrollDetail detail)
        {
            // Expects breaks to fill in order: Break3 when 1 and 2 are used, Break2 when only 1 is
            // used, Break1 when it is empty. Returns null when all three are used.
            if (detail.Break1.IsValid && detail.Break2.IsValid && !detail.Break3.IsValid)
            {
                return detail.Break3;
            }
            else if (detail.Break1.IsValid && !detail.Break2.IsValid)
            {
                return detail.Break2;
            }
            else if (!detail.Break1.IsValid)
            {
                return detail.Break1;
            }

            return null;
        }

        /// <summary>
        /// Move a break out
        /// </summary>
        /// <param name="endTime"></param>
        /// <param name="breakTime"></param>
        /// <param name="numberOfMinutes"></param>
        private static void MoveBreakOut(DateTime endTime, RosterTimeSpan breakTime, int numberOfMinutes)
        {
            // Moves a valid break later, keeping its length, with its end clamped to the shift
            // end. For example, shift end 17:00, break 16:30–16:50 and 15 minutes: the end would
            // be 17:05, so the move shrinks to 10 and the break becomes 16:40–17:00.
            if (breakTime.IsValid)
            {
                DateTime newEndTime = breakTime.End.AddMinutes(numberOfMinutes);

                if (newEndTime > endTime)
                {
                    numberOfMinutes = (int)(endTime - breakTime.End).TotalMinutes;
                    breakTime.End = endTime;
                }
                else
                {
                    breakTime.End = newEndTime;
                }

                breakTime.Start = breakTime.Start.AddMinutes(numberOfMinutes);
            }
        }

        /// <summary>
        /// Sets an amount the break times outwards
        /// </summary>
        /// <param name="rosterDetail">the detail on which to set breaks</param>
        /// <param name="numberOfMinutes">the number of minutes the break should out</param>
        public void MoveBreakTimeOut(PayrollDetail rosterDetail, int numberOfMinutes)
        {
            if (rosterDetail == null)
            {
                return;
            }

            // Skipped when the detail is invalid, has no break, or already has a break ending at
            // the shift end.
            if (rosterDetail.IsValid && rosterDetail.HasBreak && 
                rosterDetail.Break1.End != rosterDetail.EndTime &&
                rosterDetail.Break2.End != rosterDetail.EndTime &&
                rosterDetail.Break3.End != rosterDetail.EndTime)
            {
                TimeAttendanceAdjustment reason = RetrieveAdjustmentReason(
                    rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

                if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
                {
                    return;
                }

                // The last break moves first. Each call clamps its own copy of the minutes, so one
                // break's clamp does not shorten the others' moves.
                MoveBreakOut(rosterDetail.EndTime, rosterDetail.Break3, numberOfMinutes);
                MoveBreakOut(rosterDetail.EndTime, rosterDetail.Break2, numberOfMinutes);
                MoveBreakOut(rosterDetail.EndTime, rosterDetail.Break1, numberOfMinutes);
                Update(rosterDetail, true);
                m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
            }
        }

        /// <summary>
        /// Move the break towards the start
        /// </summary>
        /// <param name="startTime">the start of the roster detail</param>
        /// <param name="breakTime">the break object to move</param>
        /// <param name="numberOfMinutes">number of minutes to move towards the start</param>
        private static void MoveBreakIn(DateTime startTime, RosterTimeSpan breakTime, int numberOfMinutes)
        {
            // Moves a valid break earlier, keeping its length, with its start clamped to the shift
            // start. For example, start 9:00, break 9:10–9:30 and 15 minutes: the move shrinks to
            // 10 and the break becomes 9:00–9:20.
            if (breakTime.IsValid)
            {
                DateTime newStartTime = breakTime.Start.AddMinutes(-numberOfMinutes);

                if (newStartTime < startTime)
                {
                    numberOfMinutes = (int)(breakTime.Start - startTime).TotalMinutes;
                    breakTime.Start = startTime;
                }
                else
                {
                    breakTime.Start = newStartTime;
                }

                breakTime.End = breakTime.End.AddMinutes(-numberOfMinutes);
            }
        }

        /// <summary>
        /// Move break inwards
        /// </summary>
        /// <param name="rosterDetail"></param>
        /// <param name="incrementMinutes"></param>
        public void MoveBreakTimeIn(PayrollDetail rosterDetail, int incrementMinutes)
        {
            if (rosterDetail == null)
            {
                return;
            }
            else if (rosterDetail.IsValid && rosterDetail.Break1.IsValid && 
                rosterDetail.Break1.Start.AddMinutes(-incrementMinutes) != rosterDetail.StartTime)
            {
                TimeAttendanceAdjustment reason = RetrieveAdjustmentReason(
                    rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

                if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
                {
                    return;
                }

                // The first break moves first, and each break is clamped on its own.
                MoveBreakIn(rosterDetail.StartTime, rosterDetail.Break1, incrementMinutes);
                MoveBreakIn(rosterDetail.StartTime, rosterDetail.Break2, incrementMinutes);
                MoveBreakIn(rosterDetail.StartTime, rosterDetail.Break3, incrementMinutes);
                Update(rosterDetail, true);
                m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
            }
        }

        /// <summary>
        /// Move timings forward
        /// </summary>
        /// <param name="detail">detail for which to move the times</param>
        public bool MoveWorkedTimeOut(PayrollDetail rosterDetail, int numberOfMinutes)
        {
            // A null detail returns false, while a missing roster throws.
            if (rosterDetail == null)
                return false;

            if (m_roster == null)
            {
                throw new InvalidOperationException("Roster record is not currently defined");
            }

            if (rosterDetail.IsValid)
            {
                if (rosterDetail.IsAuctioned)
                {
                    if (
                        !m_view.DisplayPrompt(
                            "Shift is currently Auctioned, changing the times will cancel the auction.\nDo you wish to continue?",
                            "Auctioned Shift"))
                    {
                        return false;
                    }
                }

                TimeAttendanceAdjustment reason = RetrieveAdjustmentReason(
                    rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

                if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
                {
                    return false;
                }

                // The operating day runs from the roster's start-of-day time on the detail's date
                // for OperationalMinutes. For example, a 06:00 start with 1080 minutes ends at
                // midnight.
                DateTime startOfDay = DateUtilities.EncodeTime(rosterDetail.RosterDetailDate,
                    DateUtilities.DecodeTime(m_roster.AreaStartOfDay));
                DateTime endOfDay = startOfDay.AddMinutes(m_roster.OperationalMinutes);

                // No move when the shift or any break already ends at the end of the day.
                if (rosterDetail.EndTime != endOfDay && rosterDetail.Break1.End != endOfDay &&
                    rosterDetail.Break2.End != endOfDay && rosterDetail.Break3.End != endOfDay)
                {
                    // The whole shift slides later by the same amount as its end, clamped to the
                    // day. A 16:00–23:30 shift moved 60 minutes with a midnight end becomes
                    // 16:30–00:00, and its breaks move 30 minutes.
                    int actualMinutes = numberOfMinutes;
                    DateTime newEnd = rosterDetail.EndTime.AddMinutes(numberOfMinutes);

                    if (newEnd > endOfDay)
                    {
                        actualMinutes = (int)(endOfDay - rosterDetail.EndTime).TotalMinutes;
                        rosterDetail.EndTime = endOfDay;
                    }
                    else
                    {
                        rosterDetail.EndTime = newEnd;
                    }

                    rosterDetail.StartTime = rosterDetail.StartTime.AddMinutes(actualMinutes);

                    if (rosterDetail.Break1.IsValid)
                    {
                        rosterDetail.Break1.Start = rosterDetail.Break1.Start.AddMinutes(actualMinutes);
                        rosterDetail.Break1.End = rosterDetail.Break1.End.AddMinutes(actualMinutes);
                    }

                    if (rosterDetail.Break2.IsValid)
                    {
                        rosterDetail.Break2.Start = rosterDetail.Break2.Start.AddMinutes(actualMinutes);
                        rosterDetail.Break2.End = rosterDetail.Break2.End.AddMinutes(actualMinutes);
                    }

                    if (rosterDetail.Break3.IsValid)
                    {
                        rosterDetail.Break3.Start = rosterDetail.Break3.Start.AddMinutes(actualMinutes);
                        rosterDetail.Break3.End = rosterDetail.Break3.End.AddMinutes(actualMinutes);
                    }

                    ResetAuction(rosterDetail);
                    Update(rosterDetail, true);
                    m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
                    return true;
                }
            }

            return false;
        }

        private void ResetAuction(PayrollDetail detail)
        {
            // Only positive auction ids are closed. If CloseAuction fails, it shows a message and
            // returns, and the lines below still clear the stored and in-memory auction id.
            if (detail.AuctionId > 0)
            {
                CloseAuction(detail);
                m_rosterDetailManager.SetAuctionId(detail.RosterDetailId, 0);
                detail.AuctionId = 0;
            }
        }

        /// <summary>
        /// Move timings backward
        /// </summary>
        /// <param name="detail">detail for which to move the times</param>
        public void MoveWorkedTimeIn(PayrollDetail rosterDetail, int numberOfMinutes)
        {
            // Same guards as MoveWorkedTimeOut, without a return value.
            if (rosterDetail == null)
                return;

            if (m_roster == null)
                throw new InvalidOperationException("Roster record is not currently defined");

            if (rosterDetail.IsValid)
            {
                if (rosterDetail.IsAuctioned)
                {
                    if (
                        !m_view.DisplayPrompt(
                            "Shift is currently Auctioned, changing the times will cancel the auction.\nDo you wish to continue?",
                            "Auctioned Shift"))
                    {
                        return;
                    }
                }

                TimeAttendanceAdjustment reason = RetrieveAdjustmentReason(
                    rosterDetail, TimeAttendanceAdjustmentType.ModifyTime);

                if (reason != null && reason == TimeAttendanceAdjustment.CancelAdjustment)
                {
                    return;
                }

                DateTime startOfDay = DateUtilities.EncodeTime(rosterDetail.RosterDetailDate,
                    DateUtilities.DecodeTime(m_roster.AreaStartOfDay));
                DateTime endOfDay = startOfDay.AddMinutes(m_roster.OperationalMinutes);

                // No move when the shift or Break1 already starts at the start of the day.
                if (rosterDetail.StartTime != startOfDay && rosterDetail.Break1.Start != startOfDay)
                {
                    // The shift slides earlier with its start clamped to the day. A 06:20 start
                    // moved 30 minutes with a 06:00 day start moves only 20, and the end and
                    // breaks move 20 as well.
                    DateTime newStart = rosterDetail.StartTime.AddMinutes(-numberOfMinutes);
                    int actualMinutes = numberOfMinutes;

                    if (newStart < startOfDay)
                    {
                        actualMinutes = (int)(rosterDetail.StartTime - startOfDay).TotalMinutes;
                        rosterDetail.StartTime = startOfDay;
                    }
                    else
                    {
                        rosterDetail.StartTime = newStart;
                    }

                    rosterDetail.EndTime = rosterDetail.EndTime.AddMinutes(-actualMinutes);

                    if (rosterDetail.Break1.IsValid)
                    {
                        rosterDetail.Break1.Start = rosterDetail.Break1.Start.AddMinutes(-actualMinutes);
                        rosterDetail.Break1.End = rosterDetail.Break1.End.AddMinutes(-actualMinutes);
                    }

                    if (rosterDetail.Break2.IsValid)
                    {
                        rosterDetail.Break2.Start = rosterDetail.Break2.Start.AddMinutes(-actualMinutes);
                        rosterDetail.Break2.End = rosterDetail.Break2.End.AddMinutes(-actualMinutes);
                    }

                    if (rosterDetail.Break3.IsValid)
                    {
                        rosterDetail.Break3.Start = rosterDetail.Break3.Start.AddMinutes(-actualMinutes);
                        rosterDetail.Break3.End = rosterDetail.Break3.End.AddMinutes(-actualMinutes);
                    }

                    ResetAuction(rosterDetail);
                    Update(rosterDetail, true);
                    m_adjustmentList.FinaliseAdjustment(rosterDetail, reason);
                }
            }
        }

        /// <summary>
        /// Sets the roster note
        /// </summary>
        /// <param name="newNote">the note to be added /updated</param>
        public void SetRosterNote(string newNote)
        {
            // Marks the view dirty, and Save writes the note with the roster.
            m_roster.Notes = newNote;
            m_view.RequiresSave = true;
        }

        /// <summary>
        /// Set the roster description
        /// </summary>
        /// <param name="newDescription">the new roster description</param>
        public void SetRosterDescription(string newDescription)
        {
            // Marks the view dirty, and Save writes the description with the roster.
            m_roster.Description = newDescription;
            m_view.RequiresSave = true;
        }

        /// <summary>
        /// Retrieve
        /// </summary>
        /// <param name="detail">the detail for which to ascertain status</param>
        /// <returns>True if penalty or classifiction has been payed for the current day</returns>
        public bool HasPenaltyBeenPaid(PayrollDetail detail)
        {
            // Checks every rostered record on the same payroll date, not just this detail, for a
            // payroll line of this roster whose classification is not Ordinary. Returns false for
            // a null detail or when no roster is loaded.
            if (detail != null && m_roster != null)
            {
                foreach (PayrollDetail payroll in detail.PayrollDate.RosteredRecords)
                {
                    if (payroll.Payroll.Where(
                        o => o.RosterId == m_roster.Id &&
                            o.Classification != PenaltyClassification.Ordinary).Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Converts a payroll detail to a roster detail object
        /// </summary>
        /// <param name="payrollDetail">the payroll detail object to convert</param>
        /// <param name="costType">the cost type of the payroll detail object</param>
        /// <returns>a roster detail object</returns>
        private static RosterDetail ConvertToRosterDetail(PayrollDetail payrollDetail, SecurityUser approvingUser, CostType costType, RosterStatus status)
        {
            // Builds the stored form of a detail. Shift rosters and lines without an employee are
            // stored with an empty employee id.
            RosterDetail rosterDetail = new RosterDetail();
            rosterDetail.RosterId = payrollDetail.RosterId;

            if (status == RosterStatus.Shift || payrollDetail.PayrollDate.PayrollEmployee.Employee == null)
                rosterDetail.Employee.Id = Guid.Empty;
            else
                rosterDetail.Employee.Id = payrollDetail.PayrollDate.PayrollEmployee.Employee.Id;

            rosterDetail.RosterDetailDate = payrollDetail.PayrollDate.CalendarDate;
            rosterDetail.Id = payrollDetail.RosterDetailId;
            rosterDetail.Area.Id = payrollDetail.Area.Id;
            rosterDetail.UntilRequired = payrollDetail.UntilRequired;
            rosterDetail.AuctionId = payrollDetail.AuctionId;

            // Scheduled saves write the scheduled clock and cloned breaks with status Scheduled,
            // and also mark the in-memory detail approved.
            if (costType == CostType.Scheduled)
            {
                rosterDetail.Scheduled.Clock.Start = payrollDetail.StartTime;
                rosterDetail.Scheduled.Clock.End = payrollDetail.EndTime;
                rosterDetail.Scheduled.Break1 = payrollDetail.Break1.Clone();
                rosterDetail.Scheduled.Break2 = payrollDetail.Break2.Clone();
                rosterDetail.Scheduled.Break3 = payrollDetail.Break3.Clone();
                rosterDetail.Status = TimeAttendanceRosterDetailStatus.Scheduled;
                payrollDetail.IsApproved = true;
            }
            else
            {
                // Actual saves write the actual clock and breaks. An invalid actual forces the
                // detail to unapproved, and the detail's approval is copied across.
                rosterDetail.Actual.Clock.Start = payrollDetail.StartTime;
                rosterDetail.Actual.Clock.End = payrollDetail.EndTime;
                rosterDetail.Actual.Break1 = payrollDetail.Break1.Clone();
                rosterDetail.Actual.Break2 = payrollDetail.Break2.Clone();
                rosterDetail.Actual.Break3 = payrollDetail.Break3.Clone();

                if (!rosterDetail.Actual.IsValid)
                    payrollDetail.IsApproved = false;

                rosterDetail.IsApproved = payrollDetail.IsApproved;
            }

            // A valid actual clock on an approved detail gets Approved status, stamped with the
            // current time and the approving user.
            if (rosterDetail.Actual.Clock.IsValid && payrollDetail.IsApproved)
            {
                rosterDetail.Status = TimeAttendanceRosterDetailStatus.Approved;
                rosterDetail.Approve(DateTime.Now, approvingUser);
            }

            // The same classification, employee type and duty go to both the actual and the
            // scheduled fields.
            rosterDetail.ActualClassificationCodeId = payrollDetail.WageClassificationId;
            rosterDetail.ActualEmployeeTypeId = payrollDetail.EmployeeTypeId;
            rosterDetail.ActualDutyCode.Id = payrollDetail.DutyCode.Id;
            rosterDetail.ScheduledClassificationCodeId = payrollDetail.WageClassificationId;
            rosterDetail.ScheduledEmployeeTypeId = payrollDetail.EmployeeTypeId;
            rosterDetail.ScheduledDutyCode.Id = payrollDetail.DutyCode.Id;

            return rosterDetail;
        }

        /// <summary>
        /// Update the public holiday
        /// </summary>
        /// <remarks>This can occur if the holiday changes after the user has selected the shows for employee availability</remarks>
        public void UpdatePublicHoliday()
        {
            // Reloads holidays for the roster week into the container and redraws the caption.
            // When the current day is a holiday, every payroll employee with an employee is
            // flagged as changed and the roster is recosted. Shift lines are skipped.
            this.m_preProcesser.RetrievePublicHolidays(this.m_container, this.m_roster.Weekending);

            this.SetDayOfWeekCaption(this.m_currentDate.DayOfWeek);

            if (this.m_container.IsPublicHoliday(this.m_currentDate))
            {
                foreach (PayrollEmployee employee in m_container.Employees.Where(
                    o => o.Employee != null))
                {
                    employee.HasChanged = true;
                }

                CalculateRosterCosts();
                UpdateRosterCosts(m_currentDate);
            }
        }

        /// <summary>
        /// Check to see if a shift time adjustment causes a merge conflict
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        private static bool CheckPayrollDetail(PayrollDetail detail)
        {
            // Called by Save before each detail is stored. Break1 is dropped if it overlaps the
            // shift's start instant, and any unpaid break is dropped if it overlaps the end
            // instant. Returns true when something was dropped, so Save can recost.
            RosterTimeSpan end = new RosterTimeSpan(detail.EndTime, detail.EndTime);
            bool changed = false;

            if (detail.Break1.Overlaps(new RosterTimeSpan(detail.StartTime, detail.StartTime)))
            {
                changed = true;
                detail.Break1 = new RosterTimeSpan();
            }

            if (!detail.Break1.IsPaid && detail.Break1.Overlaps(end))
            {
                changed = true;
                detail.Break1 = new RosterTimeSpan();
            }

            if (!detail.Break2.IsPaid && detail.Break2.Overlaps(end))
            {
                changed = true;
                detail.Break2 = new RosterTimeSpan();
            }

            if (!detail.Break3.IsPaid && detail.Break3.Overlaps(end))
            {
                changed = true;
                detail.Break3 = new RosterTimeSpan();
            }

            return changed;
        }

        /// <summary>
        /// Cancel updates occuring to the roster
        /// </summary>
        public void Cancel()
        {
            // Empties both the time buffer and the cut or copy list, and disables paste. Save
            // calls this after committing.
            m_copyBuffer = null;
            m_toCopy.Clear();
            m_view.IsPasteEnabled = false;
        }

        /// <summary>
        /// Copies the specified list of payroll details to the copy buffer
        /// </summary>
        /// <param name="payrollDetail">the list of payroll records to copy</param>
        public void Copy(IEnumerable<PayrollDetail> payrollDetail)
        {
            // Replaces the earlier copy list. It does not change the paste command's state.
            log.Debug("Copy full payroll detail records");
            m_toCopy.Clear();
            m_toCopy.AddRange(payrollDetail);
        }

        /// <summary>
        /// Cuts the specified list of payroll records
        /// </summary>
        /// <param name="payrollDetail">the list of payroll details records to cut</param>
        public void Cut(IEnumerable<PayrollDetail> payrollDetail)
        {
            // Cut only removes the rows from the view. The records stay in the container and are
            // not queued for deletion, and Paste creates new copies of them.
            log.Debug("Cutting full payroll detail records");
            m_toCopy.Clear();
            m_toCopy.AddRange(payrollDetail);

            foreach (PayrollDetail detail in payrollDetail)
            {
                m_view.RemoveDetail(detail);
            }
        }

        /// <summary>
        /// Paste the payroll detail payroll record to the specified date
        /// </summary>
        /// <param name="toDay">the day you want to paste the details into</param>
        public void Paste(DateTime toDay)
        {
            // Each record is copied through CopyPayroll, then the list is emptied, so a cut or
            // copy can be pasted once.
            log.DebugFormat("Pasting payroll detail records to day {0}", toDay);

            foreach (PayrollDetail detail in m_toCopy)
            {
                CopyPayroll(detail, toDay);
            }

            m_toCopy.Clear();
        }

        /// <summary>
        /// Copies the specified payroll detail record to the buffer
        /// </summary>
        /// <param name="payrollDetail">the payroll detail record</param>
        public void CopyTime(PayrollDetail payrollDetail)
        {
            // Captures only the time pattern. Breaks are cloned so later edits to the source do
            // not change the buffer. Enables PasteTimeInto.
            m_copyBuffer = new CopyBuffer();
            m_copyBuffer.RosterDetailDate = payrollDetail.RosterDetailDate;
            m_copyBuffer.Clock = new RosterTimeSpan(payrollDetail.StartTime, payrollDetail.EndTime);
            m_copyBuffer.Break1 = payrollDetail.Break1.Clone();
            m_copyBuffer.Break2 = payrollDetail.Break2.Clone();
            m_copyBuffer.Break3 = payrollDetail.Break3.Clone();
            m_view.IsPasteEnabled = true;
        }

        /// <summary>
        /// Check for day of year change 
        /// </summary>
        /// <param name="originalTime"></param>
        /// <param name="rosterDetailDate"></param>
        /// <param name="timeSpan"></param>
        private static void CheckDayOfYear(DateTime originalTime, DateTime rosterDetailDate, RosterTimeSpan timeSpan)
        {
            // When the original time's day of year differs from the source date, both ends move a
            // day later. For example, a break at 00:15–00:45 after a shift that started the day
            // before lands on the day after the target date.
            if (originalTime.DayOfYear != rosterDetailDate.DayOfYear)
            {
                timeSpan.Start = timeSpan.Start.AddDays(1);
            }

            if (originalTime.DayOfYear != rosterDetailDate.DayOfYear)
            {
                timeSpan.End = timeSpan.End.AddDays(1);
            }
        }

        /// <summary>
        /// Past the previously copied time to the payroll detail record
        /// </summary>
        /// <param name="payrollDetail">the payroll detail record to which to paste the time span</param>
        public void PasteTimeInto(PayrollDetail payrollDetail)
        {
            // Times are reduced to time of day and rebuilt on the current date, not on the
            // detail's own date. A span whose start fell on the next day moves both ends forward a
            // day. When only the end fell on the next day, only the end moves, so 22:00–02:00
            // copied from Monday onto Wednesday becomes Wednesday 22:00 to Thursday 02:00.
            if (m_copyBuffer != null && payrollDetail != null)
            {
                int startTime = DateUtilities.DecodeTime(m_copyBuffer.Clock.Start);
                int endTime = DateUtilities.DecodeTime(m_copyBuffer.Clock.End);

                payrollDetail.StartTime = DateUtilities.EncodeTime(m_currentDate, startTime);
                payrollDetail.EndTime = DateUtilities.EncodeTime(m_currentDate, endTime);

                if (m_copyBuffer.Clock.Start.DayOfYear != m_copyBuffer.RosterDetailDate.DayOfYear)
                {
                    payrollDetail.StartTime = payrollDetail.StartTime.AddDays(1);
                    payrollDetail.EndTime = payrollDetail.EndTime.AddDays(1);
                }
                else if (m_copyBuffer.Clock.End.DayOfYear != m_copyBuffer.RosterDetailDate.DayOfYear)
                    payrollDetail.EndTime = payrollDetail.EndTime.AddDays(1);

                // Valid buffered breaks are rebuilt the same way, and invalid ones clear the
                // target's break. No reason is asked for, and no adjustment is recorded before
                // Update recosts.
                if (m_copyBuffer.Break1.IsValid)
                {
                    startTime = DateUtilities.DecodeTime(m_copyBuffer.Break1.Start);
                    endTime = DateUtilities.DecodeTime(m_copyBuffer.Break1.End);
                    payrollDetail.Break1.Start = DateUtilities.EncodeTime(m_currentDate, startTime);
                    payrollDetail.Break1.End = DateUtilities.EncodeTime(m_currentDate, endTime);
                    CheckDayOfYear(m_copyBuffer.Break1.Start, m_copyBuffer.RosterDetailDate, payrollDetail.Break1);
                }
                else
                {
                    payrollDetail.Break1 = new RosterTimeSpan();
                }

                if (m_copyBuffer.Break2.IsValid)
                {
                    startTime = DateUtilities.DecodeTime(m_copyBuffer.Break2.Start);
                    endTime = DateUtilities.DecodeTime(m_copyBuffer.Break2.End);
                    payrollDetail.Break2.Start = DateUtilities.EncodeTime(m_currentDate, startTime);
                    payrollDetail.Break2.End = DateUtilities.EncodeTime(m_currentDate, endTime);
                    CheckDayOfYear(m_copyBuffer.Break2.Start, m_copyBuffer.RosterDetailDate, payrollDetail.Break2);
                }
                else
                {
                    payrollDetail.Break2 = new RosterTimeSpan();
                }

                if (m_copyBuffer.Break3.IsValid)
                {
                    startTime = DateUtilities.DecodeTime(m_copyBuffer.Break3.Start);
                    endTime = DateUtilities.DecodeTime(m_copyBuffer.Break3.End);
                    payrollDetail.Break3.Start = DateUtilities.EncodeTime(m_currentDate, startTime);
                    payrollDetail.Break3.End = DateUtilities.EncodeTime(m_currentDate, endTime);
                    CheckDayOfYear(m_copyBuffer.Break3.Start, m_copyBuffer.RosterDetailDate, payrollDetail.Break3);
                }
                else
                {
                    payrollDetail.Break3 = new RosterTimeSpan();
                }

                Update(payrollDetail, true);
            }
        }

        /// <summary>
        /// Checks and deactivates the roster
        /// </summary>
        public void DeactivateRoster()
        {
            // Saves pending changes, deactivates through the roster manager, and rebuilds the
            // whole display with DoDisplay.
            Save();
            m_rosterManager.DeActivate(m_roster);
            DoDisplay();
        }

        /// <summary>
        /// Checks and activates the roster
        /// </summary>
        public void ActivateRoster()
        {
            var warnings = new List<PayrollWarning>();

            // Activation is attempted only after Save succeeds. Checking and activating share one
            // transaction, which completes whether or not warnings were found, and the warnings
            // are shown after the transaction closes.
            if (Save())
            {
                using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
                {
                    warnings.AddRange(PayrollWarningGenerator.VerifyRosterForActivation(m_roster, m_container));

                    if (!warnings.Any())
                    {
                        // Activation runs only when the checks found nothing. The overlay layer is
                        // then set back to the user's last toggle.
                        m_rosterCalculator.ActivateRoster(m_roster, m_container);
                        m_view.IsOverlayLayerEnabled = m_showOverlayLayer;
                    }

                    scope.Complete();
                }

                DisplayWarnings(warnings);

                // Although the user can no longer edit SCHEDULED rosters 
                // they may still be required to create and edit other Rosters after activation
                if (m_securityManager.HasAccessTo(SecurityConfigSwitches.CreateShifts))
                {
                    // Users who can create shifts stay in the rebuilt editor, and others have it
                    // closed.
                    DoDisplay();
                }
                else
                {
                    m_view.CloseView();
                }
            }
        }

        private void DisplayWarnings(IEnumerable<PayrollWarning> warnings)
        {
            // An empty warning list shows nothing. Otherwise the previous list is cleared before
            // the new warnings are shown.
            if (warnings.Any())
            {
                m_warningsPresenter.Clear();
                m_warningsPresenter.AddWarningRange(warnings);
                m_warningsPresenter.Display();
            }
        }

        private void SaveContainer()
        {
            // Hands the roster and container to the calculator to recalculate costs.
            m_rosterCalculator.RecalculateCosts(m_roster, m_container);
        }

        /// <summary>
        /// Check to see if any of the rosters have been altered and require cost recalcultion
        /// </summary>
        public void CalculateCosts()
        {
            // Save queues roster cycle weekendings without duplicates. Both lists go to the
            // recalculation presenter in one call and are cleared afterwards, so the same cycles
            // are not recalculated twice.
            if (mSchedulesToRecalculate.Any() || mActualsToRecalculate.Any())
            {
                using (var presenter = IoC.Resolve<RecalculateCostsPresenter>())
                {
                    presenter.CalculateCosts(m_user, m_groupId, mSchedulesToRecalculate, mActualsToRecalculate);
                }

                mSchedulesToRecalculate.Clear();
                mActualsToRecalculate.Clear();
            }
        }

        private bool Validate()
        {
            // Only unresolved break warnings block a save.
            if (HasBreakWarnings())
                return false;

            return true;
        }

        private bool HasEmployeeWarnings()
        {
            // Returns on the first employee with a standard-week or too-much-leave warning, after
            // showing the matching message.
            foreach (var employee in m_container.Employees)
            {
                if (employee.HasWarning(PayrollWarningType.StandardWorkingWeek))
                {
                    m_view.DisplayWarning("Standard Working Week not specified in Employee Calendar for some FT or PT Employess. Please amend and retry", "Please note...");
                    return true;
                }

                if (employee.HasWarning(PayrollWarningType.TooMuchLeave))
                {
                    m_view.DisplayWarning("Paid Leave hours exceeds standard working hours for the week.", "Too much leave");
                    return true;
                }
            }

            return false;
        }

        private bool HasBreakWarnings()
        {
            // Collects details of this roster with a break variation warning that is not ignored.
            // The inner break stops after the first such detail on each payroll date.
            var payrollDetails = new List<PayrollDetail>();

            foreach (var employee in m_container.Employees.ToList())
            {
                foreach (var date in employee.PayrollDates.ToList())
                {
                    var pd = date.RosteredRecords.Where(o => o.RosterId == m_roster.Id).ToList();

                    foreach (var detail in pd)
                    {
                        if (detail.Warnings.Any(
                            o => o.WarningType == PayrollWarningType.BreakExceedsVariationThreshold &&
                                !o.IsIgnored))
                        {
                            payrollDetails.Add(detail);
                            break;
                        }
                    }
                }
            }

            if (payrollDetails.Count != 0)
            {
                m_breakWarningPresenter.Clear();

                foreach (var payrollDetail in payrollDetails)
                {
                    // The presenter is given every break variation warning on those details,
                    // including ignored ones.
                    foreach (var warning in payrollDetail.Warnings.Where(
                        o => o.WarningType == PayrollWarningType.BreakExceedsVariationThreshold))
                    {
                        m_breakWarningPresenter.AddWarning(payrollDetail, warning);
                    }
                }

                var result = m_breakWarningPresenter.Display();

                // Ignore marks these warnings ignored in the container and lets the save go ahead.
                if (result == BreakWarningResult.Ignore)
                {
                    m_container.IgnoreWarnings(m_roster.Id, PayrollWarningType.BreakExceedsVariationThreshold);
                    payrollDetails.Clear();
                }
                else if (result == BreakWarningResult.Force)
                {
                    // Force inserts breaks automatically for each affected date, tracks the
                    // details without recosting, and then checks again. This repeats until no
                    // warnings remain or the user picks another option. Any other answer blocks
                    // the save.
                    var warning = IoC.Resolve<BreakWarningProcesser>();

                    foreach (var payrollDetail in payrollDetails)
                    {
                        warning.AutoBreak(payrollDetail.PayrollDate);
                        Update(payrollDetail, false);
                    }

                    return HasBreakWarnings();
                }
            }

            return payrollDetails.Count > 0;
        }

        private void SetWarningCount()
        {
            // The badge counts active warnings for the whole group, not just this roster.
            int warnings = m_noteEngine.CountActiveWarnings(m_groupId);
            m_view.SetWarningCount(warnings);
        }

        public void CheckWarnings()
        {
            // Notes are generated only for standard rosters, and the badge is refreshed
            // afterwards.
            if (m_roster.RosterStatus != RosterStatus.Template
                && m_roster.RosterStatus != RosterStatus.Shift)
            {
                log.Debug("Generating payroll notes/warnings");
                m_noteEngine.GenerateNotes(m_container);
                SetWarningCount();
            }
        }

        /// <summary>
        /// Saves the current state of the roster, tagging things which are new, as new
        /// </summary>
        public bool Save()
        {
            // Validation runs first and may show the break warning dialog. When nothing is dirty,
            // Save returns true without writing anything.
            if (!Validate())
            {
                return false;
            }

            if (m_view.RequiresSave)
            {
                using (TransactionScope scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
                {
                    // The cycle weekending is computed once and serves both as the recalculation
                    // key and as the export removal key. The cost type follows activation, as
                    // LoadContainer does for standard rosters.
                    var cycleWeekending = RosterCycleWeekending;
                    var costType = m_roster.IsActivated ? CostType.Actuals : CostType.Scheduled;

                    // Add the cycle to be recalculated
                    if (costType == CostType.Actuals)
                    {
                        // Each cycle is queued once, in the list that matches the cost type.
                        if (!mActualsToRecalculate.Any(o => o == cycleWeekending))
                        {
                            mActualsToRecalculate.Add(cycleWeekending);
                        }
                    }
                    else if (costType == CostType.Scheduled)
                    {
                        if (!mSchedulesToRecalculate.Any(o => o == cycleWeekending))
                        {
                            mSchedulesToRecalculate.Add(cycleWeekending);
                        }
                    }

                    // Save the modified roster properties
                    m_rosterManager.Update(m_roster.Id, m_roster);

                    // Save leave
                    foreach (CalendarEmployee leave in m_addedLeave)
                    {
                        // For each queued leave entry, the employee's export entries for the cycle
                        // are removed before the calendar entry is inserted or updated.
                        m_rosterExportManager.Remove(leave.Employee.Id, cycleWeekending, m_groupId);
                        m_calendarManager.UpdateInsertEmployeeCalendar(leave);
                    }

                    // Save the updated records
                    foreach (PayrollDetail detail in m_updated)
                    {
                        // When breaks were dropped, Update recosts the detail. It finds the detail
                        // already in m_updated, so the collection being enumerated is not changed.
                        if (CheckPayrollDetail(detail))
                        {
                            Update(detail, true);
                        }

                        RosterDetail rosterDetail = ConvertToRosterDetail(detail, m_user, costType, m_roster.RosterStatus);

                        // Stored details are updated as actuals or as scheduled, and scheduled
                        // updates also clear the employee's export entries for the cycle. New
                        // details are created, and scheduled ones clear export entries too.
                        if (rosterDetail.Id != Guid.Empty)
                        {
                            if (costType == CostType.Actuals)
                            {
                                m_rosterDetailManager.UpdateActuals(rosterDetail.Id, rosterDetail);
                            }
                            else
                            {
                                m_rosterExportManager.Remove(rosterDetail.Employee.Id, cycleWeekending, m_groupId, m_roster.Area.SiteId);
                                m_rosterDetailManager.UpdateScheduled(rosterDetail.Id, rosterDetail);
                            }
                        }
                        else
                        {
                            m_rosterDetailManager.Create(m_roster, rosterDetail);

                            if (costType == CostType.Scheduled)
                            {
                                m_rosterExportManager.Remove(rosterDetail.Employee.Id, cycleWeekending, m_groupId, m_roster.Area.SiteId);
                            }
                        }

                        // The stored id is copied back to the detail so that later saves use the
                        // id rather than an empty one.
                        detail.RosterDetailId = rosterDetail.Id;
                    }

                    // Remove and records which need to be removed
                    foreach (PayrollDetail detail in m_removed)
                    {
                        // For scheduled rosters, the stored detail is read again so its employee's
                        // export entries can be removed before it is deleted. The detail's id is
                        // then cleared.
                        if (costType == CostType.Scheduled)
                        {
                            var rosterDetail = m_rosterDetailManager.RetrieveRosterDetail(detail.RosterDetailId);

                            if (rosterDetail != null)
                            {
                                m_rosterExportManager.Remove(rosterDetail.Employee.Id, cycleWeekending, m_groupId, m_roster.Area.SiteId);
                            }
                        }

                        m_rosterDetailManager.Delete(detail.RosterDetailId);
                        detail.RosterDetailId = Guid.Empty;
                    }

                    // Save the auditing
                    foreach (var adjustment in m_adjustmentList.RetrieveAdjustments().ToList())
                    {
                        // Adjustments are written from a snapshot taken with ToList.
                        m_adjustmentManager.WriteAdjustment(adjustment);
                    }

                    // Notes are regenerated inside the transaction, after the details are written.
                    CheckWarnings();

                    // Now clear the tracked items
                    m_adjustmentList.Clear();
                    // Tracking is cleared only after every write. If anything throws before
                    // Complete, the TransactionScope rolls back on disposal and the tracked lists
                    // remain for another attempt.
                    m_updated.Clear();
                    m_removed.Clear();
                    m_addedLeave.Clear();
                    m_view.RequiresSave = false;

                    scope.Complete();
                }

                // After the commit the copy buffers are emptied and the day is redrawn.
                Cancel();
                ChangeDate(m_currentDate);
            }

            return true;
        }

        public void EditEmployeeDetails(Employee employee)
        {
            // Only a Yes answer saves. Any other answer carries on with the changes still held in
            // memory.
            if (m_view.RequiresSave)
            {
                DialogResult result = m_view.Prompt("Roster changes must be saved before opening an employee's details. Save roster changes?", "Please choose...");

                if (result == DialogResult.Yes)
                    Save();
            }

            using (EmployeeDetailsPresenter edp = IoC.Resolve<EmployeeDetailsPresenter>())
            {
                if (edp != null)
                {
                    // The roster is unlocked while the employee editor is open and locked again in
                    // a finally block. Reload then reads any changes made there.
                    UnlockRoster();

                    try
                    {
                        edp.Display(employee);
                    }
                    finally
                    {
                        LockRoster();
                    }

                    Reload();
                }
            }
        }

        public void EditEmployeeCalendar(Employee employee)
        {
            // Same save prompt as the other employee editors. Only Yes saves.
            if (m_view.RequiresSave)
            {
                DialogResult result = m_view.Prompt("Roster changes must be saved before opening an employee's calendar. Save roster changes?", "Please choose...");

                if (result == DialogResult.Yes)
                {
                    Save();
                }
            }

            using (EmployeeCalendarPresenter ecp = IoC.Resolve<EmployeeCalendarPresenter>())
            {
                if (ecp != null)
                {
                    // Unlocked while the calendar is open and locked again in a finally block,
                    // then reloaded so leave changes are costed.
                    UnlockRoster();

                    try
                    {
                        // Disable the unlocking of south pane PPBFs when the calendar is run from Roster edit.
                        // Use of unlock here causes conflict with the Locks at Roster level.
                        ecp.MasterEmployeeSelectionFlag = false;
                        // Send weekending instead of Cal Date to force the display of the week rather than single day grid
                        ecp.Display(employee.Id, Weekending);
                    }
                    finally
                    {
                        LockRoster();
                    }

                    Reload();
                }
            }
        }

        public void EditEmployeeAvailability(Employee employee)
        {
            // Same save prompt as the other employee editors. Only Yes saves.
            if (m_view.RequiresSave)
            {
                DialogResult result = m_view.Prompt("Roster changes must be saved before opening an employee's availability grid. Save roster changes?", "Please choose...");

                if (result == DialogResult.Yes)
                    Save();
            }

            using (EmployeeAvailabilityPresenter eap = IoC.Resolve<EmployeeAvailabilityPresenter>())
            {
                if (eap != null)
                {
                    // Unlocked while the availability grid is open and locked again in a finally
                    // block, then reloaded.
                    UnlockRoster();

                    try
                    {
                        eap.Display(employee);
                    }
                    finally
                    {
                        LockRoster();
                    }

                    Reload();
                }
            }
        }

        public void ScheduledToActuals(PayrollDetail[] schedules)
        {
            // Does nothing on a container that holds scheduled costs.
            if (Container.CostType == CostType.Scheduled)
            {
                return;
            }

            m_view.BeginUpdate();

            try
            {
                foreach (PayrollDetail detail in schedules)
                {
                    // Details already worked are skipped. The warning appears only when a single
                    // detail was selected, so a batch skips them without a message.
                    if (detail.Actual.IsValid)
                    {
                        if (schedules.Length == 1)
                        {
                            m_view.DisplayWarning(string.Format("{0} has worked this shift - cannot set actual work times", detail.PayrollDate.PayrollEmployee.Employee), "Already Worked");
                        }

                        continue;
                    }

                    // Scheduled times are copied into the actuals. Update without costs, on an
                    // actuals container, auto-approves the detail. The date's lines are cleared so
                    // a single recalculation after the loop covers the whole batch.
                    detail.Actual = detail.Scheduled.Clone();
                    detail.CostType = CostType.Actuals;
                    Update(detail, false);
                    ClearPayroll(detail);
                }

                CalculateRosterCosts();

                // Rows are refreshed after the one recalculation, and only for details on the
                // current day.
                foreach (PayrollDetail detail in schedules)
                {
                    if (detail.PayrollDate.CalendarDate.Date == m_currentDate)
                    {
                        m_view.UpdateDetail(detail);
                    }
                }

                UpdateRosterCosts(m_currentDate);
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void CompleteRoster()
        {
            var anyWeekDaysMissingEntries = false;

            // Checks Sunday to Saturday. The first day the roster covers that has no rostered
            // records triggers one prompt. Declining stops, and accepting skips the second
            // confirmation.
            for (var i = 0; i < 7; i++)
            {
                var dayOfWeek = (DayOfWeek)i;

                if (m_roster.IsValidForDayOfWeek(dayOfWeek) &&
                    m_container.RosteredCount(m_roster.Id, dayOfWeek) == 0)
                {
                    if (!m_view.DisplayPrompt("Some days in this roster have been left blank. Do you want to complete this roster?","Choose Activate Roster"))
                    {
                        return;
                    }

                    anyWeekDaysMissingEntries = true;
                    break;
                }
            }

            if (anyWeekDaysMissingEntries || m_view.DisplayPrompt("Are you sure you want to complete this roster?", "Check Activate Roster"))
            {
                log.InfoFormat("Starting to complete roster {0}", m_roster.Id);
                
                var warnings = new List<PayrollWarning>();

                // Save, the completion checks and completion share one transaction. The view
                // closes only when completion succeeds, and warnings are shown after the
                // transaction.
                using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
                {
                    Save();

                    warnings.AddRange(PayrollWarningGenerator.VerifyRosterForCompletion(m_roster, m_container));

                    if (!warnings.Any())
                    {
                        if (m_rosterCalculator.CompleteRoster(m_roster, m_container))
                        {
                            m_view.CloseView();
                        }
                    }

                    scope.Complete();
                }

                DisplayWarnings(warnings);

                log.InfoFormat("roster {0} completed.", m_roster.Id);
            }
        }

        public PayrollDetail CopyPayroll(PayrollDetail payrollDetail, DateTime toDay)
        {
            // Shift lines are copied with an empty employee id, and their classification is
            // rebuilt from the source ids.
            if (payrollDetail == null)
            {
                throw new ArgumentNullException("payrollDetail");
            }

            Guid employeeId = Guid.Empty;

            if (payrollDetail.PayrollDate.PayrollEmployee.Employee != null)
            {
                employeeId = payrollDetail.PayrollDate.PayrollEmployee.Employee.Id;
            }

            PayrollDetail newDetail = AddPayroll(employeeId, 
                new EmployeeTypeClassification(payrollDetail.EmployeeTypeId, payrollDetail.WageClassificationId), toDay);
            // The duty code is cloned so the copy does not share it with the source.
            newDetail.DutyCode = (BaseCode)payrollDetail.DutyCode.Clone();

            // Times are turned into minute offsets from the source's calendar date and applied to
            // the target date, so times past midnight keep their next-day position. For example,
            // Monday 22:00 to Tuesday 02:00 gives 1320 and 1560 minutes, which on Thursday become
            // Thursday 22:00 to Friday 02:00.
            if (payrollDetail.IsValid)
            {
                int numberOfMinutes = (int)(payrollDetail.StartTime - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                int forMinutes = (int)(payrollDetail.EndTime - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                DateTime calendarDate = newDetail.PayrollDate.CalendarDate;
                // Times go through ScheduledAsWorked and ScheduleAsBreak, so the hour limits,
                // contiguity checks and reason prompts of manual edits apply. A refused call
                // leaves the copy without those times.
                ScheduledAsWorked(newDetail, calendarDate.AddMinutes(numberOfMinutes), calendarDate.AddMinutes(forMinutes));

                if (payrollDetail.Break1.IsValid)
                {
                    numberOfMinutes = (int)(payrollDetail.Break1.Start - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                    forMinutes = (int)(payrollDetail.Break1.End - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                    ScheduleAsBreak(newDetail, calendarDate.AddMinutes(numberOfMinutes),
                        calendarDate.AddMinutes(forMinutes), payrollDetail.Break1.IsPaid);
                }

                if (payrollDetail.Break2.IsValid)
                {
                    numberOfMinutes = (int)(payrollDetail.Break2.Start - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                    forMinutes = (int)(payrollDetail.Break2.End - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                    ScheduleAsBreak(newDetail, calendarDate.AddMinutes(numberOfMinutes),
                        calendarDate.AddMinutes(forMinutes), payrollDetail.Break2.IsPaid);
                }

                if (payrollDetail.Break3.IsValid)
                {
                    numberOfMinutes = (int)(payrollDetail.Break3.Start - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                    forMinutes = (int)(payrollDetail.Break3.End - payrollDetail.PayrollDate.CalendarDate).TotalMinutes;
                    ScheduleAsBreak(newDetail, calendarDate.AddMinutes(numberOfMinutes),
                        calendarDate.AddMinutes(forMinutes), payrollDetail.Break3.IsPaid);
                    newDetail.Break3.IsPaid = payrollDetail.Break3.IsPaid;
                }

                // Until-required is copied only when the source has valid times.
                newDetail.UntilRequired = payrollDetail.UntilRequired;
            }

            return newDetail;
        }

        public IEnumerable<EmployeeType> EmployeeTypes
        {
            get
            {
                // Loads the active list on first use and reuses it for the presenter's lifetime.
                if (m_employeeTypes == null)
                {
                    m_employeeTypes = m_employeeTypeManager.RetrieveActiveList();
                }

                return m_employeeTypes;
            }
        }

        public IEnumerable<WageClassification> GetClassifications(EmployeeType type)
        {
            // Returns an empty list for a missing type or an empty id, and for business work
            // types. Otherwise it lists the classifications of the type's actual wage rate.
            if (type == null || type.Id == Guid.Empty)
            {
                return new List<WageClassification>();
            }

            if (type.WorkType.Id == (int)WorkType.WorkTypeClassification.Business)
                return new List<WageClassification>(); // Will get populated from duties

            return m_wageRateManager.RetrieveWageClassificationList(type.WageRate.ActualWageRate.Id);
        }

        /// <summary>
        /// Change the employee type on the detail
        /// </summary>
        /// <param name="detail">the detail to change the details on</param>
        /// <param name="type">the new employee type to set on the detail</param>
        public void SelectEmployeeType(PayrollDetail detail, EmployeeType type)
        {
            // Applies only to Shift rosters and is ignored for others. It tracks the detail
            // without recosting or refreshing its row.
            if (m_roster.RosterStatus == RosterStatus.Shift)
            {
                detail.EmployeeTypeId = type.Id;

                if (!m_updated.Contains(detail))
                {
                    m_updated.Add(detail);
                    m_view.RequiresSave = true;
                }
            }
        }

        public PayrollDetail AddShiftPayroll()
        {
            // A payroll employee with an empty id and no employee marks a shift line.
            // ConvertToRosterDetail stores such lines with an empty employee id. The line is added
            // to the current day with no employee type, which SelectEmployeeType sets later.
            var employee = m_container.AddPayrollEmployee(Guid.Empty);
            employee.Employee = null;
            employee.HasChanged = true;
            var payrollDate = employee.AddPayrollDate(m_currentDate);
            var payrollDetail = new PayrollDetail();
            payrollDetail.RosterId = m_roster.Id;
            payrollDetail.Area.Id = m_roster.Area.Id;
            payrollDetail.IsRostered = true;
            payrollDate.AddSummary(payrollDetail);
            m_updated.Add(payrollDetail);
            m_view.RequiresSave = true;
            m_view.AddDetail(payrollDetail);

            return payrollDetail;
        }

        public EmployeeType GetEmployeeType(Guid id)
        {
            // Goes through the EmployeeTypes property, so the list is loaded if needed. Returns
            // null when no type matches.
            return EmployeeTypes.FirstOrDefault(o => o.Id == id);
        }

        /// <summary>
        /// Change the Pay Rate (Classification) on the current employee
        /// </summary>
        /// <param name="payrollDetail">the detail to change the details on</param>
        /// <param name="wageClassification">the wage classification to set on the detail</param>
        public void SelectClassification(PayrollDetail payrollDetail, WageClassification wageClassification)
        {
            // Applies only to Shift rosters. It tracks the detail without recosting or refreshing.
            if (m_roster.RosterStatus == RosterStatus.Shift)
            {
                payrollDetail.WageClassificationId = wageClassification.Id;

                if (!m_updated.Contains(payrollDetail))
                {
                    m_updated.Add(payrollDetail);
                    m_view.RequiresSave = true;
                }
            }
        }

        public WageClassification GetClassification(EmployeeType type, Guid id)
        {
            // Searches the classifications GetClassifications returns for the type, so business
            // types give null.
            if (type == null)
            {
                return null;
            }

            IEnumerable<WageClassification> classificationList = GetClassifications(type);
            return classificationList.FirstOrDefault(o => o.Id == id);
        }

        public EmployeeType GetEmployeeType(string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                return null;
            }

            // Matches on the exact description. Returns null for an empty description or when
            // nothing matches.
            return m_employeeTypes.FirstOrDefault(o => o.Description == description);
        }

        public bool SortByEmployee
        {
            // Setting this true clears SortByDuty. The view is not redrawn, and the next
            // DisplayRosterDetail uses the new order.
            get { return mSortByEmployee; }
            set
            {
                mSortByEmployee = value;

                if (value == true)
                {
                    mSortByDuty = false;
                }
            }
        }

        public bool SortByDuty
        {
            // Setting this true clears SortByEmployee. The view is not redrawn, and the next
            // DisplayRosterDetail uses the new order.
            get { return mSortByDuty; }
            set
            {
                mSortByDuty = value;

                if (value == true)
                {
                    mSortByEmployee = false;
                }
            }
        }

        /// <summary>
        /// Toggles the sort order
        /// </summary>
        public void ToggleSortOrder()
        {
            // Takes effect on the next DisplayRosterDetail.
            m_sortDesc = !m_sortDesc;
        }

        public void ToggleDetailRecordApproval(PayrollDetail detail)
        {
            // The detail and its Actual are flipped together.
            detail.IsApproved = !detail.IsApproved;
            detail.Actual.IsApproved = detail.IsApproved;

            if (detail.IsApproved)
            {
                // If the actual record does not define break times, remove them
                // from the schedule record so that break payroll records are
                // not generated during the re-score process.
                if (!detail.Break1.IsValid ||
                    !new RosterTimeSpan(detail.Actual.Clock.Start, detail.Actual.Clock.End).Between(
                         detail.Break1))
                {
                    detail.Break1 = new RosterTimeSpan();
                }

                if (!detail.Break2.IsValid ||
                    !new RosterTimeSpan(detail.Actual.Clock.Start, detail.Actual.Clock.End).Between(
                         detail.Break2))
                {
                    detail.Break2 = new RosterTimeSpan();
                }

                if (!detail.Break3.IsValid ||
                    !new RosterTimeSpan(detail.Actual.Clock.Start, detail.Actual.Clock.End).Between(
                         detail.Break3))
                {
                    detail.Break3 = new RosterTimeSpan();
                }
            }

            // Records an ApprovalYes or ApprovalNo adjustment with no reason. Update is called
            // with autoApprove false so an actuals container does not re-approve a detail the user
            // just unapproved.
            m_adjustmentList.StartAdjustment(
                detail,
                detail.IsApproved ? TimeAttendanceAdjustmentType.ApprovalYes : TimeAttendanceAdjustmentType.ApprovalNo,
                null,
                m_user.Id,
                TimeAttendanceAdjustmentSource.SmartRosterTimes);
            Update(detail, true, false);
        }

        private void RecalculateTotalHoursForDay()
        {
            // Starts from a zero decimal with a scale of 1 and adds the TotalHours of approved
            // records of this roster on the current day. TimeFromDecimal formats the sum for
            // display.
            decimal total = new decimal(0, 0, 0, false, 1);

            var records = from e in m_container.Employees
                           from pd in e.PayrollDates.Where(o => o.CalendarDate.Date == m_currentDate)
                           select new {e, pd} into a
                           from rd in a.pd.RosteredRecords.Where(o => o.RosterId == m_roster.Id && o.IsApproved) 
                           select rd;

            foreach (PayrollDetail detail in records)
            {
                total += detail.TotalHours;
            }

            m_view.SetTotalHoursForDay(total.TimeFromDecimal());
        }

        private IEnumerable<EmployeeAvailabilityRecord> GenerateAvailability(PayrollDetail detail)
        {
            // Needs a stored detail, so an unsaved one returns an empty list.
            var rosterDetail = m_rosterDetailManager.RetrieveRosterDetail(detail.RosterDetailId);

            if (rosterDetail != null)
            {
                var user = m_user;
                var roster = m_roster;

                if (roster != null)
                {
                    // Areas limited to specific employee types have those types loaded onto the
                    // roster's area before availability is generated.
                    if (roster.Area.IsSpecificEmployeeType)
                    {
                        roster.Area.AddEmployeeType(
                            IoC.Resolve<IAreaManager>().RetrieveEmployeeTypes(roster.Area.Id));
                    }

                    // Builds a separate scheduled container for the roster week and the area's
                    // group, apart from m_container, so candidates are judged on stored data.
                    var container = m_rosterCalculator.CalculateContainer(
                        user.Id, roster.Weekending, roster.Area.GroupId, CostType.Scheduled);

                    var generator = IoC.Resolve<EmployeeAvailabilityGenerator>();
                    generator.IsEmployeeAreasEnforced = true;
                    generator.IsRoster = false;

                    // The probe uses the stored scheduled times and employee type, not unsaved
                    // edits to the detail.
                    var payrollDetail = new PayrollDetail();
                    payrollDetail.PayrollDate = new PayrollDate(rosterDetail.RosterDetailDate);
                    payrollDetail.StartTime = rosterDetail.Scheduled.Clock.Start;
                    payrollDetail.EndTime = rosterDetail.Scheduled.Clock.End;
                    payrollDetail.EmployeeTypeId = rosterDetail.ScheduledEmployeeTypeId;

                    var availability = generator.GenerateAvailability(
                        container, 
                        rosterDetail.RosterDetailDate, 
                        roster,
                        payrollDetail, 
                        user);

                    return availability;
                }
            }

            return new List<EmployeeAvailabilityRecord>();
        }

        public void CloseAuction(PayrollDetail detail)
        {
            // Closes the auction through the REST service, then zeroes the id in memory and in
            // storage and tracks the detail. Failures are logged and shown in a message box, and
            // the auction id is left as it was.
            if (detail != null)
            {
                // Should this have an ID then an auction was created for the detail at some time
                if (detail.AuctionId != 0)
                {
                    AuctionRESTManager auctionManager = new AuctionRESTManager();

                    try
                    {
                        // close the auction
                        auctionManager.CloseAuction(detail.AuctionId);
                        detail.AuctionId = 0;

                        // Update the roster record with a value of zero
                        m_rosterDetailManager.SetAuctionId(detail.RosterDetailId, 0);

                        Update(detail, false);
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex.Message, ex);
                        MessageBox.Show("Error closing auction:\n" + ex.Message, "Error", MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        public void AuctionShift(PayrollDetail detail)
        {
            // Candidates are drawn from the generated availability, excluding the detail's own
            // employee.
            if (detail != null)
            {
                var employeeId = Guid.Empty;

                if (detail.PayrollDate.PayrollEmployee.Employee != null)
                {
                    employeeId = detail.PayrollDate.PayrollEmployee.Employee.Id;
                }

                var availability = GenerateAvailability(detail).Where(o => o.Employee.Id != employeeId).ToList();

                if (availability.Any())
                {
                    var manager = IoC.Resolve<IEmployeeManager>();
                    var employees = new List<Employee>();
                    
                    foreach (var record in availability)
                    {
                        // Keeps qualified and partially qualified candidates that can be retrieved
                        // and accept auction notices, deduplicated by employee id. With no
                        // candidates, no auction is created.
                        if (record.Suitability == EmployeeSuitability.Qualified ||
                            record.Suitability == EmployeeSuitability.PartiallyQualified)
                        {
                            var emp = manager.Retrieve(record.Employee.Id);

                            if (emp != null && emp.CanNotifiyAboutShiftAuction())
                            {
                                if (!employees.Any(o => o.Id == emp.Id))
                                {
                                    employees.Add(emp);
                                }
                            }
                        }
                    }

                    if (employees.Any())
                    {
                        var areaManager = IoC.Resolve<IAreaManager>();

                        // The auction carries the stored scheduled times, a clone of the area, the
                        // site and messaging settings from configuration.
                        var auction = new Auction();
                        auction.RosterDetailId = detail.RosterDetailId;
                        auction.GroupId = detail.Area.GroupId;
                        auction.Area = (Area)new Area(detail.Area).Clone();
                        auction.Site = areaManager.Retrieve(detail.Area.SiteId);
                        auction.StartTime = detail.Scheduled.Clock.Start;
                        auction.EndTime = detail.Scheduled.Clock.End;
                        auction.ZenGlobalSerialNumber = m_configuration.GetString(SiteSettingConfigSwitches.ZenGlobalSerialNumber);
                        auction.ZenGlobalSiteNumber = m_configuration.GetInt(SiteSettingConfigSwitches.ZenGlobalSiteNumber);
                        auction.ZenSmsUrl = m_configuration.GetString(SiteSettingConfigSwitches.ZenSmsUrl);
                        auction.IsSmsEnabled = m_configuration.GetBoolean(SiteSettingConfigSwitches.SmsShiftAuctions);
                        auction.SmsProvider = m_configuration.GetInt(SiteSettingConfigSwitches.SmsProvider);
                        auction.SmsDomain = m_configuration.GetString(SiteSettingConfigSwitches.SmsDomain);
                        auction.SmsPassword = m_configuration.GetString(SiteSettingConfigSwitches.SmsPassword);
                        auction.SmsUsername = m_configuration.GetString(SiteSettingConfigSwitches.SmsEmailAddress);

                        foreach (var employee in employees)
                        {
                            var recipient = new AuctionRecipient();
                            recipient.EmployeeId = employee.Id;
                            recipient.RecipientName = employee.ToString();
                            recipient.RecipientAddress = employee.Email;
                            recipient.IsAuctionOwner = false;
                            recipient.MobileNumber = employee.MobilePhone;
                            recipient.CanReceiveEmail = employee.CanReceiveEmail;
                            recipient.CanReceiveSms = employee.CanReceiveSms;

                            auction.AddRecipient(recipient);
                        }

                        // The current user is added as auction owner only when they have an email
                        // address.
                        if (!string.IsNullOrEmpty(m_user.Email))
                        {
                            var user = new AuctionRecipient();
                            user.RecipientName = m_user.UserName;
                            user.RecipientAddress = m_user.Email;
                            user.CanReceiveEmail = true;
                            user.IsAuctionOwner = true;
                            auction.AddRecipient(user);
                        }

                        var auctionManager = new AuctionRESTManager();

                        try
                        {
                            // The remote auction is created first. Its local record and the
                            // detail's auction id are then saved in one transaction, and the
                            // detail is tracked for saving. Any exception is logged and shown
                            // instead of being thrown.
                            auctionManager.CreateAuction(auction);

                            using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
                            {
                                IoC.Resolve<AuctionDbManager>().Create(auction);
                                detail.AuctionId = auction.Id;
                                m_rosterDetailManager.SetAuctionId(detail.RosterDetailId, detail.AuctionId);

                                scope.Complete();
                            }

                            Update(detail, false);
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex.Message, ex);
                            MessageBox.Show("Error creating auction:\n" + ex.Message, "Error", MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                    }
                }
            }
        }

        public void OpenTAGrid()
        {
            // Closes the editor and sets the flag that Display checks after the view returns, so
            // the time and attendance grid opens next.
            m_view.CloseView();
            m_showTAGrid = true;
        }

        public IEnumerable<EmployeeClassificationDefault> RetrieveEmployeeClassificationDefaultDuties(Guid employeeId)
        {
            // Lists the employee's classification defaults of the duty-group reference type.
            return m_employeeTypeManager.RetrieveClassificationDefaults(
                employeeId, EmployeeClassificationDefaultReferenceType.EmployeeDutyGroup);
        }

        /// <summary>
        /// Dispose of the view
        /// </summary>
        public void Dispose()
        {
            // Disposes only the view and clears the reference, so a second call does nothing. The
            // other collaborators are not disposed here.
            if (m_view != null)
            {
                m_view.Dispose();
                m_view = null;
            }
        }
    }
}

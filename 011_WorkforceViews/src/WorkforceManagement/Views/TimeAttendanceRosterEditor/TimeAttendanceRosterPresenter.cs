/*
 * Drives the time-and-attendance roster editor screen. It loads roster details for a site into the
 * view, by day or by week, and records edits in separate modified and deleted lists. It checks
 * clock and break times against rule engines and grace periods, and writes creates, updates,
 * deletions and audit adjustments in one transaction on Save. Navigation, Refresh and the SiteId
 * setter all go through Edit, which drops pending edits, reloads locked-roster ids and rebuilds
 * the view. Each time edit follows the same order: get an adjustment reason, place the typed time
 * on the roster date, unapprove, round by grace period, verify, redraw, queue for saving, and
 * finalise the audit entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Transactions;
using log4net;
using Workforce.Alvoto.FaceID;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Rules;
using Workforce.LorlaTor.Core.Validators;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Google;
using Workforce.Views.BreakWarnings;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.TimeAttendanceRosterEditor;
using RENDALOR.Database.Core;
using RENDALOR.Security;
using RENDALOR.Configuration;

namespace WorkforceManagement.Views.TimeAttendanceRosterEditor
{
    /// <summary>
    /// Implementation for the RosterPresenter
    /// </summary>
    public class TimeAttendanceRosterPresenter : IDisposable
    {
        #region Roster Services
        /// <summary>
        /// Used only when leave is written to the employee calendar, to remove that employee's
        /// export entries for the roster cycle before the calendar row is saved.
        /// </summary>
        private readonly IRosterExportManager m_rosterExportManager;
        #endregion

        #region Member Variables
        private ITimeAttendanceRosterEditorView m_view;
        private readonly ITimeAttendanceRosterManager m_mngr;
        private readonly IEmployeeManager e_mngr;
        private readonly IEmployeeTypeManager et_mngr;
        private readonly IAreaManager a_mngr;
        private readonly IPenaltyManager p_mngr;
        private readonly ITimeAttendanceAdjustmentManager t_mngr;
        private readonly ICalendarManager cal_mngr;
        private readonly IKioskManager k_mngr;
        private readonly IWageRateManager w_mngr;
        private readonly IWeeklyStatusManager ws_mngr;
        private readonly IRosterManager m_rosterManager;
        private readonly BreakWarningPresenter m_breakWarningPresenter;
        /// <summary>
        /// Roster-cycle end dates touched by Save, held without duplicates. RecalculateCosts hands
        /// them to the costs presenter and then empties the list. Edit does not clear it, so dates
        /// build up across navigation until costs are recalculated.
        /// </summary>
        private List<DateTime> m_recalculatedWeekendings = new List<DateTime>();
        private SecurityManager m_securityManager;
        private SecurityUser m_user;
        private IConfiguration m_configuration;

        /// <summary>
        /// Ids of roster details that have sundries in the loaded date range. Edit fills it and
        /// HasSundries reads it. Adding a sundry through SetEmployeeAllowance does not update it.
        /// </summary>
        private List<Guid> m_rosterSundries = new List<Guid>();

        /// <summary>
        /// Pending creates and updates. Save treats entries with an empty Id as new and updates the
        /// rest. AddUpdatedRosterDetail's Contains check keeps each instance here once.
        /// </summary>
        private Collection<RosterDetail> modifiedRosterDetailList = new Collection<RosterDetail>();

        /// <summary>
        /// Pending deletions, matched by reference. IsDeleted hides them, IsOverlapping ignores
        /// them, and Save either hard-deletes or cancels each one that exists in the store.
        /// </summary>
        private Collection<RosterDetail> deletedRosterDetailList = new Collection<RosterDetail>();

        /// <summary>
        /// Details loaded by Edit. Save appends newly created details and removes hard-deleted
        /// ones, so the list follows the store until the next Edit replaces it.
        /// </summary>
        private Collection<RosterDetail> rosterDetailList = new Collection<RosterDetail>();

        /// <summary>
        /// Audit log of adjustments. The constructor sets its switches from site settings, the edit
        /// methods start and finalise entries, and Save writes whatever it holds inside the save
        /// transaction.
        /// </summary>
        private TimeAttendanceAdjustmentLog adjustmentList = new TimeAttendanceAdjustmentLog();

        /// <summary>
        /// Mirrors the area filter list shown in the view. FindArea searches it, so area start and
        /// end of day are applied during verification only for areas listed for the current site.
        /// </summary>
        private readonly Collection<Area> areaList = new Collection<Area>();

        /// <summary>
        /// All employee classifications, loaded by Init. IsOnHigherDuties matches against it, so it
        /// must be loaded before higher-duties checks are meaningful.
        /// </summary>
        Collection<EmployeeTypeClassification> classifications = new Collection<EmployeeTypeClassification>();

        /// <summary>
        /// Date last passed to Edit, kept as given and not snapped to a weekending. NewRecord dates
        /// new rows with it, and Weekending and Save derive the pay week from it. It stays MinValue
        /// until the first Edit.
        /// </summary>
        private DateTime m_rosterDate = DateTime.MinValue;

        /// <summary>
        /// Lets SetupView fill the employee and site filter lists on the first Edit only. Later
        /// reloads keep the lists already in the view.
        /// </summary>
        private bool m_requireFilterData = true;

        private bool m_areaFilterEnabled = false;

        private bool m_employeeFilterEnabled = false;

        /// <summary>
        /// When false, IsLockedVisible hides rows that are locked, either on the record itself or
        /// through a locked roster.
        /// </summary>
        private bool m_showProcessed = false;

        /// <summary>
        /// Set by OpenRosterEditor. Display checks it after the view closes and opens a roster
        /// editor for it when it is not empty.
        /// </summary>
        private Guid m_rosterId = Guid.Empty;

        private Guid m_filterAreaId = Guid.Empty;

        private Guid m_filterEmployeeId = Guid.Empty;

        /// <summary>
        /// Read once from configuration in the constructor. It scopes sundry lookups, site lists,
        /// employee areas, export removal and cost recalculation.
        /// </summary>
        private Guid m_groupId = Guid.Empty;

        /// <summary>
        /// Empty until Display or the SiteId setter assigns it. SetSiteFilterItems takes the first
        /// listed site when it is still empty.
        /// </summary>
        private Guid m_siteId = Guid.Empty;

        /// <summary>
        /// Available Employees
        /// </summary>
        private readonly List<Employee> m_availableEmployees = new List<Employee>();

        private static readonly log4net.ILog log = LogManager.GetLogger(typeof(TimeAttendanceRosterPresenter));

        /// <summary>
        /// Date the view is positioned on. In weekending mode Edit moves it to the weekending of
        /// the requested date, so it may differ from m_rosterDate.
        /// </summary>
        private DateTime m_navigationDate = DateTime.Today;
        private RosterNavigationMode m_navigationMode = RosterNavigationMode.Date;

        /// <summary>
        /// Roster ids that the manager reports as locked. Edit, approval, deletion and
        /// auto-approval reload it through ProcessLockedRosters. The lock checks read whatever was
        /// loaded last.
        /// </summary>
        private List<Guid> m_lockedRosters = new List<Guid>();
        #endregion

        #region Constructor
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "4", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "5", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "6", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "7", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "8", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "9", Justification = "Validation Used")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "10", Justification = "Validation Used")]
        public TimeAttendanceRosterPresenter(ITimeAttendanceRosterEditorView view,  
                                     SecurityUser user,
                                     IConfiguration configuration,
									 ITimeAttendanceRosterManager manager,
                                     IEmployeeManager employeeManager,
                                     IAreaManager areaManager,
                                     IPenaltyManager penaltyManager,
                                     IKioskManager kioskManager,
                                     ITimeAttendanceAdjustmentManager adjustmentManager,										 
                                     IWageRateManager wageRateManager,
                                     ICalendarManager calendarManager,
                                     IWeeklyStatusManager weeklyStatusManager,
                                     BreakWarningPresenter breakWarningPresenter,
                                     IRosterExportManager rosterExportManager,
                                     IRosterManager rosterManager,
                                     SecurityManager securityManager,
                                     IEmployeeTypeManager employeeTypeManager
        )
        {
            // Each dependency is checked before it is stored, so a missing one fails when the
            // presenter is built rather than at its first use.
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (manager == null) throw new ArgumentNullException("manager");
            m_mngr = manager;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            e_mngr = employeeManager;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            a_mngr = areaManager;

            if (penaltyManager == null) throw new ArgumentNullException("penaltyManager");
            p_mngr = penaltyManager;

            if (adjustmentManager == null) throw new ArgumentNullException("adjustmentManager");
            t_mngr = adjustmentManager;

            if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
            w_mngr = wageRateManager;

            if (weeklyStatusManager == null) throw new ArgumentNullException("weeklyStatusManager");
            ws_mngr = weeklyStatusManager;

            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
            cal_mngr = calendarManager;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (user == null) throw new ArgumentNullException("user");
            m_user = user;

            if (breakWarningPresenter == null) throw new ArgumentNullException("breakWarningPresenter");
            m_breakWarningPresenter = breakWarningPresenter;

            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            m_rosterManager = rosterManager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;

            if (employeeTypeManager == null) throw new ArgumentNullException("employeeTypeManager");
            et_mngr = employeeTypeManager;

            // Configuration has already been checked here, so reading the group id cannot meet a
            // null configuration. Init reads the same setting again when it loads employees.
            m_groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            if (kioskManager == null) throw new ArgumentNullException("kioskManager");
            k_mngr = kioskManager;

            if (rosterExportManager == null) throw new ArgumentNullException("rosterExportManager");
            m_rosterExportManager = rosterExportManager;

            // Both audit switches default to false when the setting is absent. That leaves the
            // adjustment log disabled and not splitting entries per reason unless the site turns
            // them on.
            adjustmentList.IsEnabled = m_configuration.GetBoolean(SiteSettingConfigSwitches.ActualAuditEnabled, false);
            adjustmentList.IsNewForEachReason = m_configuration.GetBoolean(SiteSettingConfigSwitches.ActualAuditResetReason, false);
        }
        #endregion

        #region Properties
        public DayOfWeek StartDayOfWeek
        {
            get
            {
                // Read from configuration on every access rather than cached, so a changed setting
                // takes effect at the next navigation.
                return m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
            }
        }

        public DateTime Weekending
        {
            get
            {
                // Based on m_rosterDate, the date last loaded, not on m_navigationDate.
                return DateUtilities.Weekending(m_rosterDate, m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
            }
        }

        public Guid SiteId
        {
            get
            {
                return m_siteId;
            }
            set
            {
                // The field is set before the lookups below, because Edit and FilterBySite both
                // read SiteId.
                m_siteId = value;
                Collection<Kiosk> kiosks = k_mngr.RetrieveList(m_siteId);
                // The kiosk poll command is shown only when at least one of the site's kiosks has
                // device type id 5.
                m_view.IsKioskPollCommandVisible = kiosks.Count(o => o.DeviceType.Id == 5) > 0;
                // Reloads the roster at the current navigation date, which discards unsaved edits,
                // and then rebuilds the area filter for the new site.
                Edit(m_navigationDate);
                FilterBySite();
            }
        }

        public RosterNavigationMode NavigationMode
        {
            get
            {
                return m_navigationMode;
            }

            set
            {
                // Assigning the same mode does nothing. A change re-navigates the current date, so
                // entering weekending mode snaps the view to that date's weekending.
                if (m_navigationMode != value)
                {
                    m_navigationMode = value;
                    NavigateToDate(m_navigationDate);
                }
            }
        }
        #endregion

        #region Navigate Date
        private void SetDate(DateTime toDate)
        {
            // Edit may adjust m_navigationDate again, for example by snapping it to a weekending
            // in weekending mode.
            m_navigationDate = toDate;
            Edit(m_navigationDate);
        }

        public void NavigateNextDate()
        {
            // In date mode the view moves one day. In weekending mode it moves seven days, and the
            // result passes through DateUtilities.Weekending with the configured start day so it
            // lands on a weekending.
            if (m_navigationMode == RosterNavigationMode.Date)
            {
                SetDate(m_navigationDate.AddDays(1));
            }
            else
            {
                SetDate(DateUtilities.Weekending(m_navigationDate.AddDays(7d), StartDayOfWeek));
            }
        }

        public void NavigatePreviousDate()
        {
            // Mirrors NavigateNextDate backwards: one day back in date mode, and seven days back
            // snapped to a weekending in weekending mode.
            if (m_navigationMode == RosterNavigationMode.Date)
            {
                SetDate(m_navigationDate.AddDays(-1));
            }
            else
            {
                SetDate(DateUtilities.Weekending(m_navigationDate.AddDays(-7d), StartDayOfWeek));
            }
        }

        public void NavigateToDate(DateTime toDate)
        {
            // A date picked in weekending mode is snapped to its weekending before loading. Edit
            // snaps it again, which gives the same date.
            if (m_navigationMode == RosterNavigationMode.Date)
            {
                SetDate(toDate);
            }
            else
            {
                SetDate(DateUtilities.Weekending(toDate, StartDayOfWeek));
            }
        }
        #endregion

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            // Reloads from the store at the current position. Edit clears the pending lists, so
            // unsaved changes are lost.
            Edit(m_navigationDate);
        }

        #region Roster Detail Editing
        /// <summary>
        /// Finds the area.
        /// </summary>
        /// <param name="areaId">The area id.</param>
        private Area FindArea(Guid areaId)
        {
            // Callers treat a null result as an area that is not in the current site's area list.
            return CollectionUtilities.Find(areaList, o => o.Id == areaId);
        }

        /// <summary>
        /// Verifies the clock on clock off.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Validated Not Null")]
        private Collection<string> VerifyClockOnClockOff(RosterDetail rosterDetail)
        {
            // The result holds the descriptions of failed rules. An empty collection means the
            // clock times passed.
            Collection<string> result = new Collection<string>();
            RuleEngine clockClockRule = new RuleEngine();
            // This ordering rule is added whether or not the area is known, so clock on and clock
            // off are always compared.
            clockClockRule.AddRule(new DateGreaterRule("Clock off before Clock On", rosterDetail.Actual.Clock.Start, rosterDetail.Actual.Clock.End));
            Area area = FindArea(rosterDetail.Area.Id);
            if (area != null)
            {
                // The area's current start and end of day are copied onto the detail's area first,
                // so the EndOfDay and StartOfDay bounds below use the listed site values.
                rosterDetail.Area.AreaStartOfDay = area.AreaStartOfDay;
                rosterDetail.Area.AreaEndOfDay = area.AreaEndOfDay;
                clockClockRule.AddRule(new DateLessThanEqualRule(String.Format("Clock off {0} after area ending date {1}", rosterDetail.Actual.Clock.End, rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate)), rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate), rosterDetail.Actual.Clock.End));
                clockClockRule.AddRule(new DateGreaterEqualThanRule(String.Format("Clock on {0} before area start of day {1}", rosterDetail.Actual.Clock.Start, rosterDetail.Area.StartOfDay(rosterDetail.RosterDetailDate)), rosterDetail.Area.StartOfDay(rosterDetail.RosterDetailDate), rosterDetail.Actual.Clock.Start));
            }
            // Verify runs every added rule, and FailedRules then lists the ones that did not hold.
            // Their descriptions are collected below.
            Boolean isClockTimeValid = clockClockRule.Verify();
            foreach (Rule rule in clockClockRule.FailedRules)
            {
                result.Add(rule.Description);
            }
            // Both shift ends receive the same flag, so a single failing clock rule marks clock on
            // and clock off invalid together.
            rosterDetail.AddClockType(ClockType.StartShift, isClockTimeValid);
            rosterDetail.AddClockType(ClockType.EndShift, isClockTimeValid);
            return result;
        }

        /// <summary>
        /// Verifies the break.
        /// </summary>
        /// <param name="breakTime">The break time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Validated Not Null")]
        private Collection<string> VerifyBreakStart(RosterDetail rosterDetail, RosterTimeSpan breakTime, ClockType clockType)
        {
            // Break 2 and 3 clock types are mapped to their break number for the messages. Any
            // other clock type keeps "1".
            String breakNumber = "1";
            switch (clockType)
            {
                case ClockType.BreakStart2:
                case ClockType.BreakEnd2:
                    breakNumber = "2";
                    break;
                case ClockType.BreakStart3:
                case ClockType.BreakEnd3:
                    breakNumber = "3";
                    break;
            }
            Collection<string> result = new Collection<string>();
            RuleEngine intervalRule = new RuleEngine();
            intervalRule.AddRule(new DateGreaterRule(String.Format("Break {0} ending time occurs before before break {0} start", breakNumber), breakTime.Start, breakTime.End));
            // The range rules apply only to a break that has a start. An unset break, whose start
            // is MinValue, is checked only by the ordering rule above.
            if (breakTime.Start != DateTime.MinValue)
            {
                if (breakTime.Start != DateTime.MinValue)
                {
                    // Three checks apply: the break start must fall inside the actual shift, come
                    // after the shift start, and not pass the area's end of day for the roster
                    // date.
                    intervalRule.AddRule(new DateBetweenRule(String.Format("Break {0} start not in start/end time range", breakNumber), rosterDetail.Actual.Clock.Start, rosterDetail.Actual.Clock.End, breakTime.Start));
                    intervalRule.AddRule(new DateGreaterRule(string.Format("Break {0} start must be after the start of the shift", breakNumber), rosterDetail.Actual.Clock.Start, breakTime.Start));
                    intervalRule.AddRule(new DateLessThanEqualRule(String.Format("Break {0} start {1} after area ending date {2}", breakNumber, breakTime.Start, rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate)), rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate), breakTime.Start));
                }
            }
            Boolean isBreakOK = intervalRule.Verify();
            foreach (Rule rule in intervalRule.FailedRules)
            {
                result.Add(rule.Description);
            }

            // Records a validity flag for this break's own clock type, separate from the shift
            // flags set by VerifyClockOnClockOff.
            rosterDetail.AddClockType(clockType, isBreakOK);
            return result;
        }

        /// <summary>
        /// Verifies the break.
        /// </summary>
        /// <param name="breakTime">The break time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Validated Not Null")]
        private Collection<string> VerifyBreakEnd(RosterDetail rosterDetail, RosterTimeSpan breakTime, ClockType clockType)
        {
            // Builds the same message numbering and ordering rule as VerifyBreakStart, but the
            // range rules are applied to the break end.
            Collection<string> result = new Collection<string>();
            RuleEngine intervalRule = new RuleEngine();
            string breakNumber = "1";
            switch (clockType)
            {
                case ClockType.BreakStart2:
                case ClockType.BreakEnd2:
                    breakNumber = "2";
                    break;
                case ClockType.BreakStart3:
                case ClockType.BreakEnd3:
                    breakNumber = "3";
                    break;
            }
            intervalRule.AddRule(new DateGreaterRule(String.Format("Break {0} ending time occurs before before break {0} start", breakNumber),breakTime.Start, breakTime.End));
            // The range rules are gated on the break start being set, not on the end.
            if (breakTime.Start != DateTime.MinValue)
            {
                intervalRule.AddRule(new DateBetweenRule(String.Format("Break {0} end not in start/end time range", breakNumber), rosterDetail.Actual.Clock.Start, rosterDetail.Actual.Clock.End, breakTime.End));
                intervalRule.AddRule(new DateLessThanEqualRule(String.Format("Break {0} end {1} after area ending date {2}", breakNumber, breakTime.End, rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate)), rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate), breakTime.End));
            }
            // Stores the result under the end clock type passed in, so each break start and end
            // carries its own flag on the detail.
            Boolean isBreakOK = intervalRule.Verify();
            foreach (Rule rule in intervalRule.FailedRules)
            {
                result.Add(rule.Description);
            }

            rosterDetail.AddClockType(clockType, isBreakOK);
            return result;
        }

        /// <summary>
        /// Determines whether this instance is overlapping the specified roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool IsOverlapping(RosterDetail rosterDetail)
        {
            // Gathers this employee's other approved shifts from both the loaded and the pending
            // lists. The detail is excluded by Id in the loaded list and by reference in the
            // pending list. A detail present in both lists appears twice, which does not change
            // the Any result.
            List<RosterDetail> verifyRosterDetailList = new List<RosterDetail>();
            verifyRosterDetailList.AddRange(rosterDetailList.Where(o => o.Id != rosterDetail.Id && o.IsApproved && o.Employee.Id == rosterDetail.Employee.Id ));
            verifyRosterDetailList.AddRange(modifiedRosterDetailList.Where(o => o != rosterDetail && o.IsApproved && o.Employee.Id == rosterDetail.Employee.Id));
            // Pending deletions are removed, so a shift marked for deletion cannot block approval
            // of the one replacing it.
            verifyRosterDetailList.RemoveAll(o => deletedRosterDetailList.Contains(o));
            // Only approved entries count. Overlap with unapproved shifts does not stop approval.
            return verifyRosterDetailList.Any(o => o.Actual.Clock.Intersects(rosterDetail.Actual.Clock));
        }

        /// <summary>
        /// Determines whether this instance is overlapping leave the specified roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool IsOverlappingLeave(RosterDetail rosterDetail)
        {
            // Without valid actual times no leave lookup is made, and the result is false.
            if (rosterDetail.Actual.IsValid)
            {
                log.Debug("Checking for overlapping leave");
                CalendarEmployee ce = cal_mngr.RetrieveEmployeeCalendar(rosterDetail.Employee.Id, rosterDetail.RosterDetailDate);
                // Applies only when the employee's calendar day exists, has a not-available entry,
                // and that entry's day type is leave.
                if (ce != null && ce.NotAvailable != null && ce.NotAvailable.DayType.IsLeave)
                {
                    // The leave span is placed on the calendar date. A full-day leave blocks the
                    // shift whatever its times.
                    RosterTimeSpan leaveSpan = new RosterTimeSpan(ce.NotAvailable.StartTime, ce.NotAvailable.EndTime, ce.CalendarDate);
                    RosterTimeSpan rosteredSpan = new RosterTimeSpan(rosterDetail.Actual.Clock.Start, rosterDetail.Actual.Clock.End);
                    if (ce.NotAvailable.IsFullDay || leaveSpan.Overlaps(rosteredSpan))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Verifies the unlocked rosters
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        private Collection<string> VerifyIsUnlockedRoster(RosterDetail rosterDetail)
        {
            // Relies on m_lockedRosters as last loaded. It does not reload the lock list itself.
            Collection<string> result = new Collection<string>();
            
            if (IsRosterLocked(rosterDetail))
            {
                result.Add("Record cannot be deleted while another user has the roster locked");
            }

            return result;
        }

        /// <summary>
        /// Has the warnings.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="detail">The detail.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validated Not Null")]
        private bool HasWarnings(RosterDetail rosterDetail, PayrollDetail detail)
        {
            // Holds at most this one detail, and only when it carries break-time warnings. An
            // empty list means the method returns false straight away.
            List<PayrollDetail> details = new List<PayrollDetail>();
            if (detail.Warnings.Any(o => o.WarningType == PayrollWarningType.BreakTime))
            {
                details.Add(detail);
            }

            if (details.Count > 0)
            {
                // this step is required in case CalculateAppliedTimes was called
                // We need to update the break warnings display that was from a previous
                // evaluate by leaning on PayrollDetail which is a child of PayrollDate
                m_breakWarningPresenter.Clear();
                // Only break-time warnings go to the dialog. Other warning types stay on the
                // detail and do not affect the result.
                foreach (PayrollDetail payrollDetail in details)
                {
                    PayrollDetail d = payrollDetail;
                    foreach (PayrollWarning warning in d.Warnings.Where(o=> o.WarningType == PayrollWarningType.BreakTime))
                    {
                        m_breakWarningPresenter.AddWarning(d, warning);
                    }
                }

                // Ignore clears the break warnings and counts as none. Force runs auto-break on
                // the payroll date, copies the resulting breaks onto the roster detail's actual
                // times, redraws the row and re-checks. Any other choice leaves the warnings, so
                // the method returns true.
                BreakWarningResult result = m_breakWarningPresenter.Display();
                if (result == BreakWarningResult.Ignore)
                {
                    detail.ClearWarnings(PayrollWarningType.BreakTime);
                    details.Clear();
                }
                else
                {
                    if (result == BreakWarningResult.Force)
                    {
                        BreakWarningProcesser bwp = IoC.Resolve<BreakWarningProcesser>();
                        foreach (PayrollDetail payrollDetail in details)
                        {
                            PayrollDetail d = payrollDetail;
                            bwp.AutoBreak(d.PayrollDate);
                            rosterDetail.Actual.Break1 = d.Break1.Clone();
                            rosterDetail.Actual.Break2 = d.Break2.Clone();
                            rosterDetail.Actual.Break3 = d.Break3.Clone();
                            m_view.UpdateActualTimes(rosterDetail);
                        }
                        // If break-time warnings are still on the detail after auto-break, this
                        // recursive call shows the dialog again.
                        return HasWarnings(rosterDetail, detail);
                    }
                }
            }

            return details.Count > 0;
        }

        /// <summary>
        /// Verifies the length of the break.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool VerifyBreakLength(RosterDetail rosterDetail)
        {
            // Builds a one-shift payroll date from the actual times, marked rostered and approved.
            // The employee and their classifications are loaded from the employee manager so the
            // break processor has the employee's details.
            PayrollDate payrollDate = new PayrollDate(rosterDetail.RosterDetailDate);
            payrollDate.PayrollEmployee = new PayrollEmployee(rosterDetail.Employee.Id);
            payrollDate.PayrollEmployee.Employee = e_mngr.Retrieve(rosterDetail.Employee.Id);
            payrollDate.PayrollEmployee.Employee.EmployeeTypeClassification.AddRange(e_mngr.RetrieveEmployeeClassifications(rosterDetail.Employee.Id));
            PayrollDetail detail = new PayrollDetail();
            detail.StartTime = rosterDetail.Actual.Clock.Start;
            detail.EndTime = rosterDetail.Actual.Clock.End;
            // The breaks are cloned, so break checking cannot change the roster detail's breaks.
            // Only a Force choice in HasWarnings copies breaks back.
            detail.Break1 = rosterDetail.Actual.Break1.Clone();
            detail.Break2 = rosterDetail.Actual.Break2.Clone();
            detail.Break3 = rosterDetail.Actual.Break3.Clone();
            detail.IsRostered = true;
            detail.IsApproved = true;
            payrollDate.AddSummary(detail);
            // Returns false when the payroll detail's actual times are not valid. Otherwise it
            // returns true only if no break warning remains after the dialog.
            if (detail.Actual.IsValid)
            {
                log.Debug("Checking Break Warnings");
                BreakWarningProcesser bwp = IoC.Resolve<BreakWarningProcesser>();
                bwp.CheckBreaks(detail.PayrollDate);
                return !HasWarnings(rosterDetail, detail);
            }
            return false;
        }

        /// <summary>
        /// Does the verify.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        private Collection<string> DoVerify(RosterDetail rosterDetail)
        {
            // A null detail yields an empty list. Each check also records clock-type validity
            // flags on the detail through AddClockType. That is why Edit calls this on load and
            // discards the messages.
            Collection<string> result = new Collection<string>();
            if (rosterDetail != null)
            {
                // The lock message comes first, then the shift clock rules, then break 1, 2 and 3
                // start and end, in that order.
                result.AddRange(VerifyIsUnlockedRoster(rosterDetail));
                result.AddRange(VerifyClockOnClockOff(rosterDetail));
                result.AddRange(VerifyBreakStart(rosterDetail, rosterDetail.Actual.Break1, ClockType.BreakStart1));
                result.AddRange(VerifyBreakEnd(rosterDetail, rosterDetail.Actual.Break1, ClockType.BreakEnd1));
                result.AddRange(VerifyBreakStart(rosterDetail, rosterDetail.Actual.Break2, ClockType.BreakStart2));
                result.AddRange(VerifyBreakEnd(rosterDetail, rosterDetail.Actual.Break2, ClockType.BreakEnd2));
                result.AddRange(VerifyBreakStart(rosterDetail, rosterDetail.Actual.Break3, ClockType.BreakStart3));
                result.AddRange(VerifyBreakEnd(rosterDetail, rosterDetail.Actual.Break3, ClockType.BreakEnd3));
            }
            return result;
        }

        /// <summary>
        /// Verifies the specified roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        public Collection<string> Verify(RosterDetail rosterDetail)
        {
            return DoVerify(rosterDetail);
        }

        public bool RequiresSave
        {
            // The getter counts pending changes. The setter stores nothing: it only turns the save
            // button on or off.
            get { return (modifiedRosterDetailList.Count + deletedRosterDetailList.Count) != 0; }
            set { m_view.SetSaveButtonEnabled(value); }
        }

        public ITimeAttendanceRosterEditorView View
        {
            get { return m_view; }
        }

        /// <summary>
        /// Approves the roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail ot approve.</param>
        /// <returns>true if rosterdetail is valid otherwise false</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public bool ApproveRosterDetail(RosterDetail rosterDetail)
        {
            // Reloads locked-roster ids first, so the lock check sees other users' current locks.
            ProcessLockedRosters();
            // Checks run in order: overlap, leave, roster lock, break length, then rule
            // verification. The first failing check shows its warning and skips the rest. The
            // break dialog can rewrite breaks before the rules in CanApproveRosterDetail are
            // verified.
            if (IsOverlapping(rosterDetail))
            {
                m_view.DisplayWarning("Roster record is overlapping an existing entry", "Overlapping Rosterdetail");
            }
            else
            {
                if (IsOverlappingLeave(rosterDetail))
                {
                    m_view.DisplayWarning("Roster record is overlapping with leave", "Overlapping Leave");
                }
                else
                {
                    if (IsRosterLocked(rosterDetail))
                    {
                        m_view.DisplayWarning("Record cannot be approved while another user has the roster locked", "cannot approve");
                    }
                    else
                    {
                        if (VerifyBreakLength(rosterDetail) && CanApproveRosterDetail(rosterDetail))
                        {
                            DoApproval(rosterDetail);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault", Justification = "IL generated by compiler")]
        private void DoApproval(RosterDetail rosterDetail)
        {
            // Leave rows are left untouched here: they are not approved, not queued and given no
            // audit entry.
            if (!rosterDetail.IsLeave)
            {
                rosterDetail.Approve(DateTime.Now, m_user);
                rosterDetail.Status = TimeAttendanceRosterDetailStatus.Modified;
                AddUpdatedRosterDetail(rosterDetail);
                m_view.UpdateEmployeeInformation(rosterDetail);
                // The Approved adjustment is started after the row is queued and redrawn, with no
                // reason attached.
                adjustmentList.StartAdjustment(rosterDetail, TimeAttendanceAdjustmentType.Approved, null, m_user.Id, TimeAttendanceAdjustmentSource.RosterEdit);
            }
        }

        /// <summary>
        /// Unapproves the roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="ignoreAdjustmentReason">ignore the change reason adjust</param>
        /// <returns>true if the roster was unapproved</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool UnapproveRosterDetail(RosterDetail rosterDetail, bool ignoreAdjustmentReason)
        {
            // Leave rows cannot be unapproved and return false. Other rows are unapproved, queued
            // and redrawn.
            if (!rosterDetail.IsLeave)
            {
                rosterDetail.UnApprove();
                rosterDetail.Status = TimeAttendanceRosterDetailStatus.Modified;
                AddUpdatedRosterDetail(rosterDetail);
                // The time and break setters pass true because they handle their own Clock
                // adjustment, so no separate Unapproved entry is started for them.
                if ( !ignoreAdjustmentReason )
                {
                    adjustmentList.StartAdjustment(rosterDetail, TimeAttendanceAdjustmentType.Unapproved, null, m_user.Id, TimeAttendanceAdjustmentSource.RosterEdit);
                }
                m_view.UpdateEmployeeInformation(rosterDetail);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Unapproves the roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>true if the record was unapproved</returns>
        public bool UnapproveRosterDetail(RosterDetail rosterDetail)
        {
            return UnapproveRosterDetail(rosterDetail, false);
        }

        /// <summary>
        /// Determines whether this instance can approve roster detail the specified roster detail.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can approve roster detail the specified roster detail; otherwise, <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public bool CanApproveRosterDetail(RosterDetail rosterDetail)
        {
            // Null is never approvable. Leave rows pass without checks. Other rows need valid
            // actual times, no failed rule and no lock on the record or its roster.
            if (rosterDetail != null)
            {
                if (!rosterDetail.IsLeave)
                {
                    // DoVerify also refreshes the detail's clock-type flags as a side effect.
                    Int32 count = DoVerify(rosterDetail).Count;
                    if (!rosterDetail.Actual.IsValid || count != 0 || IsLocked(rosterDetail)) return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the notification.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        public void SendNotification(String msg)
        {
            m_view.UpdateStatus(msg);
        }

        /// <summary>
        /// Determines whether [is area visible] [the specified roster detail].
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>
        /// 	<c>true</c> if [is area visible] [the specified roster detail]; otherwise, <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool IsAreaVisible(RosterDetail rosterDetail)
        {
            // An enabled area filter with a chosen area takes precedence over the site. Otherwise
            // rows outside the current site are hidden, and with no site every row passes.
            if (m_areaFilterEnabled && m_filterAreaId != Guid.Empty)
                return rosterDetail.Area.Id == m_filterAreaId;
            else if (SiteId != Guid.Empty)
                return rosterDetail.Area.SiteId == SiteId;
            else
                return true;
        }

        /// <summary>
        /// Determines whether [is employee visible] [the specified roster detail].
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>
        /// 	<c>true</c> if [is employee visible] [the specified roster detail]; otherwise, <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool IsEmployeeVisible(RosterDetail rosterDetail)
        {
            // With the filter off, or no employee chosen, every employee passes.
            if (m_employeeFilterEnabled && m_filterEmployeeId != Guid.Empty)
            {
                return rosterDetail.Employee.Id == m_filterEmployeeId;
            }
            return true;
        }

        /// <summary>
        /// Determines whether [is locked visible] [the specified roster detail].
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>
        /// 	<c>true</c> if [is locked visible] [the specified roster detail]; otherwise, <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked in IsLocked")]
        private bool IsLockedVisible(RosterDetail rosterDetail)
        {
            // Showing processed rows overrides the lock test. Otherwise locked rows, by record or
            // by roster, are hidden.
            if (m_showProcessed)
            {
                return true;
            }
            else
            {
                return !IsLocked(rosterDetail);
            }
        }

        /// <summary>
        /// Determines whether [is deleted] [the specified roster detail].
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>
        /// 	<c>true</c> if [is deleted] [the specified roster detail]; otherwise, <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private bool IsDeleted(RosterDetail rosterDetail)
        {
            // Matches by reference, the same way DeleteRecord adds rows to the deletion list.
            return CollectionUtilities.Find(deletedRosterDetailList, o => o == rosterDetail) != null;
        }

        /// <summary>
        /// Determines whether the specified roster detail is visible.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <returns>
        /// 	<c>true</c> if the specified roster detail is visible; otherwise, <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Used in called methods")]
        public bool IsVisible(RosterDetail rosterDetail)
        {
            // All four tests must pass. Edit uses this to set each row's initial visibility, and
            // LockApprovedRecords uses it to limit which rows it changes.
            return IsAreaVisible(rosterDetail) && IsEmployeeVisible(rosterDetail) && IsLockedVisible(rosterDetail) && !IsDeleted(rosterDetail);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [area filter active].
        /// </summary>
        /// <value><c>true</c> if [area filter active]; otherwise, <c>false</c>.</value>
        public Boolean IsAreaFilterEnabled
        {
            get { return m_areaFilterEnabled; }
            set
            {
                // Turning the filter on changes nothing until FilterByArea picks an area. Turning
                // it off forgets the chosen area and refilters the view at once.
                m_areaFilterEnabled = value;
                m_view.IsAreaFilterEnabled = value;
                if (!m_areaFilterEnabled)
                {
                    m_filterAreaId = Guid.Empty;
                    m_view.IsDeleteButtonEnabled = false;
                    m_view.Filter();
                }
            }
        }

        /// <summary>
        /// Adds the updated roster detail for saving
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void AddUpdatedRosterDetail(RosterDetail rosterDetail)
        {
            // Adding a detail already in the list does nothing. Assigning RequiresSave only
            // enables the button, and the getter then reads true because the list is not empty.
            if (!modifiedRosterDetailList.Contains(rosterDetail))
            {
                modifiedRosterDetailList.Add(rosterDetail);
                RequiresSave = true;
            }
            m_view.SetSaveButtonEnabled(RequiresSave);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [employee filter active].
        /// </summary>
        /// <value><c>true</c> if [employee filter active]; otherwise, <c>false</c>.</value>
        public Boolean IsEmployeeFilterEnabled
        {
            get { return m_employeeFilterEnabled; }
            set
            {
                m_employeeFilterEnabled = value;
                m_view.IsEmployeeFilterEnabled = value;
                if (!m_employeeFilterEnabled)
                {
                    // Turning the filter off clears the chosen employee and refilters the view. In
                    // both directions the employee list is refilled from the employees Init
                    // loaded.
                    m_filterEmployeeId = Guid.Empty;
                    m_view.IsDeleteButtonEnabled = false;
                    m_view.Filter();
                }
                SetEmployeeFilterItems(AvailableEmployees());
            }
        }

        private IEnumerable<Employee> AvailableEmployees()
        {
            // Returns the list that Init fills, without copying it. Reloading employees means
            // calling Init again.
            return m_availableEmployees;
        }

        public Boolean IsShowProcessedEnabled
        {
            get { return m_showProcessed; }
            set
            {
                // Any change refilters the view and turns off delete, because the selected row may
                // now be hidden.
                m_showProcessed = value;
                m_view.IsDeleteButtonEnabled = false;
                m_view.Filter();
            }
        }

        private void FilterBySite()
        {
            // With no site chosen, the area list and the view are left as they are.
            if (SiteId == Guid.Empty) return;
            // Keeps active areas whose parent area is set and is not the site itself, so areas
            // with no parent or directly under the site are excluded. The same list feeds
            // areaList, which FindArea searches.
            SetAreaFilterItems(a_mngr.RetrieveFilteredAreaList(SiteId, (Area o) => { return o.IsActive && o.SuperAreaId != Guid.Empty && o.SuperAreaId != SiteId; }));
            m_view.Filter();
            m_view.IsDeleteButtonEnabled = false;
        }

        /// <summary>
        /// Filters the by area.
        /// </summary>
        /// <param name="areaId">The area id.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void FilterByArea(Guid areaId)
        {
            // Ignored while the area filter is off, so the chosen area is only stored when
            // filtering applies.
            if (IsAreaFilterEnabled)
            {
                m_view.IsDeleteButtonEnabled = false;
                m_filterAreaId = areaId;
                m_view.Filter();
            }
        }

        /// <summary>
        /// Filters the by employee.
        /// </summary>
        /// <param name="employeeId">The employee id.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void FilterByEmployee(Guid employeeId)
        {
            // Ignored while the employee filter is off. Otherwise the employee is stored and the
            // view refilters.
            if (IsEmployeeFilterEnabled)
            {
                m_view.IsDeleteButtonEnabled = false;
                m_filterEmployeeId = employeeId;
                m_view.Filter();
            }
        }

        /// <summary>
        /// Displays the employee allowances.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        public void DisplayEmployeeAllowances(RosterDetail rosterDetail)
        {
            // A null row does nothing. An unsaved row, with an empty Id, gets a warning instead of
            // a list, because sundries are stored against the detail's Id.
            if (rosterDetail != null)
            {
                m_view.ClearEmployeeAllowances();
                if (rosterDetail.Id == Guid.Empty)
                {
                    m_view.DisplayWarning("Requires a save before allowances can be added to this record", "Save");
                }
                else
                {
                    // Lists the general allowances for the row's actual employee type, not its
                    // scheduled type.
                    IEnumerable<Penalty> penalties = p_mngr.RetrieveEmployeeTypeGeneralAllowances(rosterDetail.ActualEmployeeTypeId);
                    foreach (Penalty p in penalties)
                    {
                        m_view.AddEmployeeAllowance(p);
                    }
                    // The clear command is enabled when the row has sundries, or when its
                    // classification is one the employee does not hold for that type.
                    m_view.AddEmployeeAllowanceClearCommand(HasSundries(rosterDetail) || IsOnHigherDuties(rosterDetail));
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void ViewSundries(RosterDetail rosterDetail)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated By Called Function")]
        public bool ResetActuals(RosterDetail detail)
        {
            // Clearing actual times asks for a reason when the audit log needs one. A null
            // adjustment or a cancelled one leaves the times unchanged and returns false.
            TimeAttendanceAdjustment adjustment = RetrieveAdjustmentReason(detail, TimeAttendanceAdjustmentType.Clock);
            if (adjustment != null && adjustment != TimeAttendanceAdjustment.CancelAdjustment)
            {
                detail.Actual = new RosterDateTime();
                return true;
            }
            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private TimeAttendanceAdjustment RetrieveAdjustmentReason(RosterDetail detail, TimeAttendanceAdjustmentType adjustmentType)
        {
            TimeAttendanceAdjustment adjustment = null;
            // When a reason is needed, the reason dialog opens at the current row's screen
            // position. Closing it without a choice warns and cancels, and picking the cancel
            // reason also cancels. Any other reason starts a new adjustment of the given type.
            if (adjustmentList.RequiresAdjustment(detail))
            {
                BaseCode reason = null;
                using (AdjustmentReasonPresenter pres = IoC.Resolve<AdjustmentReasonPresenter>())
                {
                    reason = pres.Display(m_view.CurrentRowX, m_view.CurrentRowY);
                }
                if (reason == null)
                {
                    m_view.DisplayWarning("A reason must be entered for this adjustment.", "Warning!");
                    return TimeAttendanceAdjustment.CancelAdjustment;
                }
                else
                {
                    if (reason.Id == TimeAttendanceAdjustment.CancelAdjustmentReason.Id) adjustment = TimeAttendanceAdjustment.CancelAdjustment;
                    else adjustment = adjustmentList.StartAdjustment(detail, adjustmentType, reason, m_user.Id, TimeAttendanceAdjustmentSource.RosterEdit);
                }
            }
            else adjustment = adjustmentList.RetrieveCurrentAdjustment(detail, adjustmentType);
            return adjustment;
        }

        /// <summary>
        /// Sets the start time.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="newStartTime">The new start time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Usage", "CA2207:InitializeValueTypeStaticFieldsInline", Justification = "Reset is in the middle of a method as it may ask for user input")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public void SetStartTime(RosterDetail rosterDetail, DateTime newStartTime)
        {
            TimeAttendanceAdjustment adjustment = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.Clock);
            // On cancel the row is redrawn from its unchanged times, so the typed value is
            // discarded in the view.
            if (adjustment == TimeAttendanceAdjustment.CancelAdjustment)
            {
                m_view.UpdateActualTimes(rosterDetail);
            }
            else
            {
                if (newStartTime == DateTime.MinValue)
                {
                    // MinValue clears the start, and NextUp and NextDown leave a cleared time
                    // unrounded.
                    rosterDetail.Actual.Clock.Start = DateTime.MinValue;
                }
                else
                {
                    DateTime rosterDate = rosterDetail.RosterDetailDate;
                    // Only the time of day is taken from the input. It is placed on the roster
                    // date, because ConvertToDateTime dates parsed times with today.
                    rosterDetail.Actual.Clock.Start = new DateTime(rosterDate.Year, rosterDate.Month, rosterDate.Day, newStartTime.Hour, newStartTime.Minute, newStartTime.Second);
                    // A start before both the area's start and end of day moves to the next day.
                    // For example, if StartOfDay gives 18:00 on the 3rd and EndOfDay gives 06:00
                    // on the 4th, a typed 02:00 first becomes the 3rd at 02:00 and then the 4th at
                    // 02:00.
                    if (rosterDetail.Actual.Clock.Start < rosterDetail.Area.StartOfDay(rosterDetail.RosterDetailDate) && rosterDetail.Actual.Clock.Start < rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate)) rosterDetail.Actual.Clock.Start = rosterDetail.Actual.Clock.Start.AddDays(1);
                }
                // Rounding runs before Verify, so the rules and the redrawn row see the rounded
                // times. The adjustment is finalised last, after the new values are in place.
                UnapproveRosterDetail(rosterDetail, true);
                CalculateAppliedTimes(rosterDetail);
                Verify(rosterDetail);
                m_view.UpdateActualTimes(rosterDetail);
                AddUpdatedRosterDetail(rosterDetail);
                adjustmentList.FinaliseAdjustment(rosterDetail, adjustment);
            }
        }

        /// <summary>
        /// Sets the end time.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="newEndTime">The new end time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Usage", "CA2207:InitializeValueTypeStaticFieldsInline", Justification = "Reset is in the middle of a method as it may ask for user input")]
        public void SetEndTime(RosterDetail rosterDetail, DateTime newEndTime)
        {
            TimeAttendanceAdjustment adjustment = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.Clock);
            if (adjustment == TimeAttendanceAdjustment.CancelAdjustment)
            {
                m_view.UpdateActualTimes(rosterDetail);
            }
            else
            {
                if (newEndTime == DateTime.MinValue)
                {
                    rosterDetail.Actual.Clock.End = DateTime.MinValue;
                }
                else
                {
                    DateTime rosterDate = rosterDetail.RosterDetailDate;
                    rosterDetail.Actual.Clock.End = new DateTime(rosterDate.Year, rosterDate.Month, rosterDate.Day, newEndTime.Hour, newEndTime.Minute, newEndTime.Second);
                    // An end earlier than the start is taken as an overnight shift. With start
                    // 22:00 and a typed 06:00, the end becomes 06:00 on the following day. With a
                    // cleared start no shift happens.
                    if (rosterDetail.Actual.Clock.End < rosterDetail.Actual.Clock.Start)
                    {
                        rosterDetail.Actual.Clock.End = rosterDetail.Actual.Clock.End.AddDays(1);
                    }
                }
                // Same sequence as SetStartTime: unapprove silently, round, verify, redraw, queue
                // the row, then finalise the Clock adjustment.
                UnapproveRosterDetail(rosterDetail, true);
                CalculateAppliedTimes(rosterDetail);
                Verify(rosterDetail);
                m_view.UpdateActualTimes(rosterDetail);
                AddUpdatedRosterDetail(rosterDetail);
                adjustmentList.FinaliseAdjustment(rosterDetail, adjustment);
            }
        }

        /// <summary>
        /// Sets the break start time.
        /// </summary>
        /// <param name="breakTime">The break time.</param>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="newStartTime">The new start time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validated Not Null")]
        private static void SetBreakStartTime(RosterTimeSpan breakTime, RosterDetail rosterDetail, DateTime newStartTime)
        {
            if (newStartTime == DateTime.MinValue)
            {
                breakTime.Start = DateTime.MinValue;
            }
            else
            {
                DateTime rosterDate = rosterDetail.RosterDetailDate;
                breakTime.Start = new DateTime(rosterDate.Year, rosterDate.Month, rosterDate.Day, newStartTime.Hour, newStartTime.Minute, newStartTime.Second);
                // A break placed before the shift start moves to the next day. For example, shift
                // start 20:00 and a typed break of 01:00 gives 01:00 the next day.
                if (breakTime.Start < rosterDetail.Actual.Clock.Start)
                {
                    breakTime.Start = breakTime.Start.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Sets the break start time.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="breakNumber">The break number.</param>
        /// <param name="newStartTime">The new start time.</param>
        [SuppressMessage("Microsoft.Usage", "CA2207:InitializeValueTypeStaticFieldsInline", Justification = "Reset is in the middle of a method as it may ask for user input")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void SetBreakStartTime(RosterDetail rosterDetail, int breakNumber, DateTime newStartTime)
        {
            TimeAttendanceAdjustment adjustment = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.Clock);
            if (adjustment == TimeAttendanceAdjustment.CancelAdjustment)
            {
                m_view.UpdateActualTimes(rosterDetail);
            }
            else
            {
                // Any break number other than 1 or 2 edits break 3.
                if (breakNumber == 1)
                {
                    SetBreakStartTime(rosterDetail.Actual.Break1, rosterDetail, newStartTime);
                }
                else if (breakNumber == 2)
                {
                    SetBreakStartTime(rosterDetail.Actual.Break2, rosterDetail, newStartTime);
                }
                else
                {
                    SetBreakStartTime(rosterDetail.Actual.Break3, rosterDetail, newStartTime);
                }
                UnapproveRosterDetail(rosterDetail, true);
                CalculateAppliedTimes(rosterDetail);
                Verify(rosterDetail);
                m_view.UpdateActualTimes(rosterDetail);
                AddUpdatedRosterDetail(rosterDetail);
                adjustmentList.FinaliseAdjustment(rosterDetail, adjustment);
            }
        }

        /// <summary>
        /// Sets the break end time.
        /// </summary>
        /// <param name="breakTime">The break time.</param>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="newEndTime">The new end time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validated Not Null")]
        private static void SetBreakEndTime(RosterTimeSpan breakTime, RosterDetail rosterDetail, DateTime newEndTime)
        {

            if (newEndTime == DateTime.MinValue)
            {
                breakTime.End = DateTime.MinValue;
            }
            else
            {
                DateTime rosterDate = rosterDetail.RosterDetailDate;
                breakTime.End = new DateTime(rosterDate.Year, rosterDate.Month, rosterDate.Day, newEndTime.Hour, newEndTime.Minute, newEndTime.Second);
                // The end is compared with this break's start, not the shift's. A break from 23:50
                // to a typed 00:10 ends just after midnight on the next day.
                if (breakTime.End < breakTime.Start)
                {
                    breakTime.End = breakTime.End.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Sets the break end time.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="breakNumber">The break number.</param>
        /// <param name="newEndTime">The new end time.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        [SuppressMessage("Microsoft.Usage", "CA2207:InitializeValueTypeStaticFieldsInline", Justification = "Reset is in the middle of a method as it may ask for user input")]
        public void SetBreakEndTime(RosterDetail rosterDetail, int breakNumber, DateTime newEndTime)
        {
            TimeAttendanceAdjustment adjustment = RetrieveAdjustmentReason(rosterDetail, TimeAttendanceAdjustmentType.Clock);
            if (adjustment == TimeAttendanceAdjustment.CancelAdjustment)
            {
                m_view.UpdateActualTimes(rosterDetail);
            }
            else
            {
                // As with the start setter, any number other than 1 or 2 is treated as break 3.
                if (breakNumber == 1)
                {
                    SetBreakEndTime(rosterDetail.Actual.Break1, rosterDetail, newEndTime);
                }
                else if (breakNumber == 2)
                {
                    SetBreakEndTime(rosterDetail.Actual.Break2, rosterDetail, newEndTime);
                }
                else
                {
                    SetBreakEndTime(rosterDetail.Actual.Break3, rosterDetail, newEndTime);
                }
                UnapproveRosterDetail(rosterDetail, true);
                CalculateAppliedTimes(rosterDetail);
                Verify(rosterDetail);
                m_view.UpdateActualTimes(rosterDetail);
                AddUpdatedRosterDetail(rosterDetail);
                adjustmentList.FinaliseAdjustment(rosterDetail, adjustment);
            }
        }

        /// <summary>
        /// Sets the break paid.
        /// </summary>
        /// <param name="breakNumber">The break number.</param>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="isPaid">if set to <c>true</c> [is paid].</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Valaidate Not NUll")]
        public void SetBreakPaid(int breakNumber, RosterDetail rosterDetail, bool isPaid)
        {
            // No adjustment reason is requested here. A number outside 1 to 3 changes no break,
            // but the row is still unapproved, recalculated, verified and queued.
            if (breakNumber == 1)
            {
                rosterDetail.Actual.Break1.IsPaid = isPaid;
            }
            else if (breakNumber == 2)
            {
                rosterDetail.Actual.Break2.IsPaid = isPaid;
            }
            else if (breakNumber == 3)
            {
                rosterDetail.Actual.Break3.IsPaid = isPaid;
            }
            UnapproveRosterDetail(rosterDetail, true);
            CalculateAppliedTimes(rosterDetail);
            Verify(rosterDetail);
            m_view.UpdateActualTimes(rosterDetail);
            AddUpdatedRosterDetail(rosterDetail);
        }

        /// <summary>
        /// Nexts the up.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="increment">The increment.</param>
        private DateTime NextUp(DateTime time, int increment)
        {
            // MinValue means the time is unset, so it is returned as is rather than rounded into a
            // real date.
            if (time == DateTime.MinValue) return DateTime.MinValue;
            return DateUtilities.NextTimeIntervalUp(time, increment);
        }

        /// <summary>
        /// Nexts the down.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="decrement">The decrement.</param>
        private DateTime NextDown(DateTime time, int decrement)
        {
            if (time == DateTime.MinValue) return DateTime.MinValue;
            DateTime result = DateUtilities.NextTimeIntervalDown(time, decrement);
            // Seconds are also stripped from the rounded-down value.
            return result.AddSeconds(-result.Second);
        }

        /// <summary>
        /// Calculates the applied times.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        private void CalculateAppliedTimes(RosterDetail rosterDetail)
        {
            GracePeriod gracePeriod = m_mngr.RetrieveGracePeriod(rosterDetail);
            // An empty grace-period id means none applies, and the times stay exactly as entered.
            if (gracePeriod.Id != Guid.Empty)
            {
                Int32 minutes = rosterDetail.Actual.Clock.Start.Minute;

                // The clock-on minute is reduced modulo StartIncrement. With increment 15 and
                // ClockOn 5, a start of 8:03 gives 3, which is below 5, so NextDown is used. A
                // start of 8:07 gives 7, so NextUp is used.
                if (!(minutes % gracePeriod.StartIncrement < gracePeriod.ClockOn))
                    rosterDetail.Actual.Clock.Start = NextUp(rosterDetail.Actual.Clock.Start, gracePeriod.StartIncrement);
                else
                    rosterDetail.Actual.Clock.Start = NextDown(rosterDetail.Actual.Clock.Start, gracePeriod.StartIncrement);
                minutes = rosterDetail.Actual.Clock.End.Minute;
                // A ClockOff of zero always rounds down. Otherwise the threshold is (60 −
                // ClockOff) % EndIncrement. With increment 15 and ClockOff 5 that is 55 % 15 = 10,
                // so 17:12 uses NextUp and 17:08 uses NextDown.
                if (gracePeriod.ClockOff != 0 && minutes % gracePeriod.EndIncrement >= (60 - gracePeriod.ClockOff) % gracePeriod.EndIncrement)
                    rosterDetail.Actual.Clock.End = NextUp(rosterDetail.Actual.Clock.End, gracePeriod.EndIncrement);
                else
                    rosterDetail.Actual.Clock.End = NextDown(rosterDetail.Actual.Clock.End, gracePeriod.EndIncrement);
                // Break durations are adjusted only for breaks with both ends set. A half-entered
                // break is left alone.
                if (rosterDetail.Actual.Break1.Start != DateTime.MinValue && rosterDetail.Actual.Break1.End != DateTime.MinValue)
                    rosterDetail.Actual.Break1.AssertDurationGracePeriodRule(gracePeriod.TotalLength, gracePeriod.BreakLengthIncrement, gracePeriod.ClockOff);
                if (rosterDetail.Actual.Break2.Start != DateTime.MinValue && rosterDetail.Actual.Break2.End != DateTime.MinValue)
                    rosterDetail.Actual.Break2.AssertDurationGracePeriodRule(gracePeriod.TotalLength, gracePeriod.BreakLengthIncrement, gracePeriod.ClockOff);
                if (rosterDetail.Actual.Break3.Start != DateTime.MinValue && rosterDetail.Actual.Break3.End != DateTime.MinValue)
                    rosterDetail.Actual.Break3.AssertDurationGracePeriodRule(gracePeriod.TotalLength, gracePeriod.BreakLengthIncrement, gracePeriod.ClockOff);
            }
        }

        /// <summary>
        /// Sets the employee allowance.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="penalty">The penalty.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "All checked for null")]
        public void SetEmployeeAllowance(RosterDetail rosterDetail, Penalty penalty)
        {
            // A null row or penalty does nothing.
            if (rosterDetail != null && penalty != null)
            {
                if (penalty.PenaltyType.Classification == PenaltyClassification.Sundry)
                {
                    // Sundries are written through the manager at once, outside Save's transaction
                    // and without queueing the row. m_rosterSundries is not updated, so
                    // HasSundries sees the sundry only after the next Edit.
                    m_mngr.AddRosterSundry(rosterDetail.Id, penalty.Id);
                }
                else
                {
                    Employee employee = rosterDetail.Employee;
                    if (rosterDetail.ActualClassificationCodeId != Guid.Empty)
                    {
                        // Other penalties move the row to a wage classification under the same
                        // wage rate as its current one, selected by penalty.Field1 cast to int. If
                        // any lookup returns null, the row stays unchanged.
                        WageClassification wageClassification = w_mngr.RetrieveWageClassification(rosterDetail.ActualClassificationCodeId);
                        if (wageClassification != null)
                        {
                            WageClassification wc = w_mngr.RetrieveWageClassification(wageClassification.WageRate.Id, (int)penalty.Field1);
                            if (wc != null)
                            {
                                EmployeeTypeClassification newClassification = new EmployeeTypeClassification();
                                newClassification.WageClassification = wc;
                                newClassification.EmployeeType = et_mngr.Retrieve(rosterDetail.ActualEmployeeTypeId);
                                // The new classification is added to the employee in memory only
                                // when the employee does not already hold that wage
                                // classification. It is paired with the row's actual employee
                                // type.
                                if (!employee.EmployeeTypeClassification.Any(o => o.WageClassification.Id == wc.Id))
                                {
                                    employee.EmployeeTypeClassification.Add(newClassification);
                                }
                                rosterDetail.ActualClassificationCodeId = wc.Id;
                                AddUpdatedRosterDetail(rosterDetail);
                            }
                        }
                    }
                }
            }
        }

        public Boolean IsOnHigherDuties(RosterDetail rosterDetail)
        {
            // True when no loaded classification matches this employee, the row's actual wage
            // classification and its actual employee type together. An employee holding only
            // classification A for type T, rostered on B for T, returns true.
            return !classifications.Any(o => o.Employee.Id == rosterDetail.Employee.Id && o.WageClassification.Id == rosterDetail.ActualClassificationCodeId && o.EmployeeType.Id == rosterDetail.ActualEmployeeTypeId);
        }

        /// <summary>
        /// Clears the employee allowance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void ClearEmployeeAllowance(RosterDetail rosterDetail)
        {
            // Sundries are cleared in the store at once, not deferred to Save.
            m_mngr.ClearRosterSundries(rosterDetail.Id);
            if (IsOnHigherDuties(rosterDetail))
            {
                Employee employee = rosterDetail.Employee;
                Collection<EmployeeTypeClassification> classification = e_mngr.RetrieveEmployeeClassifications(employee.Id);
                // Reverts to the first classification the employee holds for the row's actual
                // employee type, freshly queried from the manager. If none exists the row keeps
                // its classification.
                EmployeeTypeClassification rateClassification = classification.Where(o => o.EmployeeType.Id == rosterDetail.ActualEmployeeTypeId).FirstOrDefault();
                if (rateClassification != null)
                {
                    rosterDetail.ActualClassificationCodeId = rateClassification.WageClassification.Id;
                    AddUpdatedRosterDetail(rosterDetail);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated not Null")]
        public Boolean HasSundries(RosterDetail detail)
        {
            // Answers from the ids Edit loaded for the current date range.
            return m_rosterSundries.Any(o => o == detail.Id);
        }
        #endregion

        #region Lists
        /// <summary>
        /// Setups the filter items.
        /// </summary>
        private void SetupFilterItems()
        {
            // Called once per presenter through SetupView. Employees come from Init, sites from
            // the group's site list.
            SetEmployeeFilterItems(AvailableEmployees());
            SetSiteFilterItems(a_mngr.RetrieveSiteList(m_groupId));
        }

        /// <summary>
        /// Sets the site filter items.
        /// </summary>
        /// <param name="sites">The sites.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private void SetSiteFilterItems(Collection<Area> sites)
        {
            // The update bracket is closed in finally, so the view leaves update mode even if a
            // call throws.
            m_view.BeginSiteUpdate();
            try
            {
                m_view.ClearSite();
                foreach (Area area in sites)
                {
                    // With no site chosen yet, the first site listed becomes current and shows as
                    // selected. The field is set directly, so the SiteId setter's reload does not
                    // run.
                    if (m_siteId == Guid.Empty) m_siteId = area.Id;
                    m_view.AddSite(area, area.Id == m_siteId);
                }
            }
            finally
            {
                m_view.EndSiteUpdate();
            }
        }

        /// <summary>
        /// Sets the area filter items.
        /// </summary>
        /// <param name="list">The list.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private void SetAreaFilterItems(Collection<Area> list)
        {
            m_view.BeginAreaUpdate();
            try
            {
                // The private list is cleared together with the view, so both always hold the same
                // areas.
                areaList.Clear();
                m_view.ClearArea();
                foreach (Area area in list)
                {
                    m_view.AddArea(area);
                    areaList.Add(area);
                }
            }
            finally
            {
                m_view.EndAreaUpdate();
            }
        }

        /// <summary>
        /// Sets the employee filter items.
        /// </summary>
        /// <param name="list">The list.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private void SetEmployeeFilterItems(IEnumerable<Employee> list)
        {

            // The list is rebuilt from scratch on each call, inside a begin/end bracket that
            // closes even on error.
            m_view.BeginEmployeeUpdate();
            try
            {
                m_view.ClearEmployee();
                foreach (Employee employee in list)
                {
                    m_view.AddEmployee(employee);
                }
            }
            finally
            {
                m_view.EndEmployeeUpdate();
            }
        }
        #endregion

        #region Changes
        /// <summary>
        /// Changes the roster detail area.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        /// <param name="newArea">The new area.</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Use function checked in pres for null")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked")]
        public void ChangeRosterDetailArea(RosterDetail rosterDetail, Area newArea)
        {
            if (rosterDetail != null && newArea != null)
            {
                // The Site adjustment is started on the original before either row is changed.
                adjustmentList.StartAdjustment(rosterDetail, TimeAttendanceAdjustmentType.Site, null, m_user.Id, TimeAttendanceAdjustmentSource.RosterEdit);
                // The clone becomes a new unsaved row in the new area. It has an empty Id and
                // roster id, no scheduled times, the employee reloaded, and is unapproved, but it
                // keeps the actual times.
                RosterDetail detail = (RosterDetail)rosterDetail.Clone();
                detail.Employee = e_mngr.Retrieve(rosterDetail.Employee.Id);
                detail.Id = Guid.Empty;
                detail.RosterId = Guid.Empty;
                detail.Scheduled = new RosterDateTime();
                rosterDetail.Clock = new RosterDateTime();
                detail.Area = newArea;
                detail.UnApprove();
                detail.Status = TimeAttendanceRosterDetailStatus.Modified;
                AddUpdatedRosterDetail(detail);
                m_view.AddRosterDetail(detail, true);
                // The original loses its actual times and is approved and cancelled, so it stays
                // on record. Both rows are queued for Save.
                rosterDetail.Actual = new RosterDateTime();
                rosterDetail.Approve(DateTime.Now, m_user);
                rosterDetail.Status = TimeAttendanceRosterDetailStatus.Cancelled;
                AddUpdatedRosterDetail(rosterDetail);
                m_view.UpdateActualTimes(rosterDetail);
                m_view.IsDeleteButtonEnabled = false;
                m_view.Filter();
            }
        }
        #endregion

        #region Record Maintenance
        /// <summary>
        /// Setups the view.
        /// </summary>
        private void SetupView()
        {
            m_view.Clear();
            m_view.Setup();
            m_view.SetSaveButtonEnabled(false);
            // Navigation to the actuals roster editor depends on its own security flag, separate
            // from edit rights.
            m_view.IsRosterEditorNavigable = m_securityManager.HasAccessTo(SecurityFlag.RosterEditorActualsView);

            // Filter lists are filled on the first setup only. Later reloads keep the employee and
            // site lists already in the view.
            if (m_requireFilterData) SetupFilterItems();
            m_requireFilterData = false;

            // Without edit rights the grid becomes read-only and editing is turned off. With them
            // both are explicitly turned back on.
            if (!m_securityManager.HasAccessTo(SecurityFlag.TimeAttendanceRosterEditorEdit))
            {
                m_view.ReadOnly = true;
                m_view.IsEditEnabled = false;
            }
            else
            {
                m_view.ReadOnly = false;
                m_view.IsEditEnabled = true;
            }
        }

        /// <summary>
        /// Creates a new timesheet roster
        /// </summary>
        /// <param name="employee">The employee.</param>
        /// <param name="area">The area.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void NewRecord(Employee employee, Area area, EmployeeTypeClassification classification)
        {
            // A null employee or area does nothing. A null classification falls back to the
            // employee's default classification.
            if (employee != null && area != null)
            {
                EmployeeTypeClassification employeeClassification = null;
                if (classification == null)
                    employeeClassification = e_mngr.RetrieveDefaultClassification(employee.Id);
                else
                    employeeClassification = classification;

                RosterDetail detail = new RosterDetail();
                detail.Employee = employee;
                detail.Area = area;
                // Dated with m_rosterDate, the date last passed to Edit, even in weekending mode.
                detail.RosterDetailDate = m_rosterDate;
                detail.RosterId = Guid.Empty;
                // Save activates the roster named by detail.RosterId when it is inactive, so
                // whatever roster id this call leaves on the detail decides which roster is
                // activated.
                m_mngr.CheckRosterExists(detail);
                detail.ActualClassificationCodeId = employeeClassification.WageClassification.Id;
                detail.ActualEmployeeTypeId = employeeClassification.EmployeeType.Id;
                // Scheduled and actual classification and employee type start out the same, taken
                // from the chosen classification.
                detail.ScheduledClassificationCodeId = employeeClassification.WageClassification.Id;
                detail.ScheduledEmployeeTypeId = employeeClassification.EmployeeType.Id;
                AddUpdatedRosterDetail(detail);
                m_view.AddRosterDetail(detail, true);
            }
        }

        /// <summary>
        /// Deletes the specified roster.
        /// </summary>
        /// <param name="rosterDetail">The roster detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void DeleteRecord(RosterDetail rosterDetail)
        {
            if (rosterDetail != null)
            {
                // Reloads locks first. Records locked on their own and rows of rosters locked by
                // another user are refused with a warning.
                ProcessLockedRosters();
                if (rosterDetail.IsLocked)
                {
                    m_view.DisplayWarning("Cannot delete a locked record", "cannot delete");
                }
                else
                {
                    if (IsRosterLocked(rosterDetail))
                    {
                        m_view.DisplayWarning("Record cannot be deleted while another user has the roster locked", "cannot delete");
                    }
                    else
                    {
                        // The row is only marked and removed from the view. Nothing reaches the
                        // store until Save.
                        deletedRosterDetailList.Add(rosterDetail);
                        adjustmentList.StartAdjustment(rosterDetail, TimeAttendanceAdjustmentType.Delete, null, m_user.Id, TimeAttendanceAdjustmentSource.RosterEdit);
                        m_view.RemoveRosterDetail(rosterDetail);
                        m_view.SetSaveButtonEnabled(RequiresSave);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        public void Display(Area site, DateTime rosterDate)
        {
            // The presenter is attached only while the view is shown, and is detached in finally
            // even if loading throws.
            m_view.AttachPresenter(this);
            try
            {
                // The field is assigned directly, so the SiteId setter does not run. Init, Edit
                // and FilterBySite are called here in that order instead.
                m_siteId = site.Id;
                Init();
                Edit(rosterDate);
                FilterBySite();
                m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }
            if (m_rosterId != Guid.Empty)
            {
                // Opens only if OpenRosterEditor accepted a roster, and only after m_view.Display
                // has returned.
                using ( RosterEditorPresenter rep = IoC.Resolve<RosterEditorPresenter>() ) rep.Display(m_rosterId);
            }
        }

        /// <summary>
        /// Init and Load available Employees.
        /// </summary>
        private void Init()
        {
            m_availableEmployees.Clear();
            // Loads the summary employees for the configured group that this user can see. The
            // filter list reads from this list.
            m_availableEmployees.AddRange(e_mngr.RetrieveSummaryList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), m_user.Id, false));
            classifications.Clear();
            // Clear acts on the old collection. The field then refers to the collection returned
            // by the manager.
            classifications = e_mngr.RetrieveEmployeeClassifications();
        }

        /// <summary>
        /// Edits the employee's roster.
        /// </summary>
        public void Edit(DateTime rosterDate)
        {
            DateTime start = DateTime.Now;
            log.DebugFormat("Editing roster for date {0}", rosterDate);
            m_view.IsDeleteButtonEnabled = false;
            // Pending edits, deletions, audit entries and sundry ids are dropped without saving,
            // so navigating or refreshing loses unsaved work.
            rosterDetailList.Clear();
            modifiedRosterDetailList.Clear();
            deletedRosterDetailList.Clear();
            adjustmentList.Clear();
            m_rosterSundries.Clear();
            ProcessLockedRosters();
            // The time of day is removed before loading, so the day lookup and the date-mode
            // navigation date start at midnight.
            DateTime date = new DateTime(rosterDate.Year, rosterDate.Month, rosterDate.Day);
            if (m_navigationMode == RosterNavigationMode.weekending)
            {
                // Weekending mode loads by site and week. Sundries cover the seven days ending on
                // the weekending: a weekending of the 14th gives the 8th to the 14th.
                m_navigationDate = DateUtilities.Weekending(date, StartDayOfWeek);
                rosterDetailList.AddRange(m_mngr.RetrieveList(m_siteId, m_securityManager.UserToken.Id, m_navigationDate));
                m_rosterSundries.AddRange(m_mngr.RetrieveRecordsWithSundries(m_groupId, m_navigationDate.AddDays(-6), m_navigationDate));
            }
            else
            {
                // Date mode loads by user and date without a site id, and looks up sundries for
                // that single date.
                rosterDetailList.AddRange(m_mngr.RetrieveList(m_securityManager.UserToken.Id,date));
                m_rosterSundries.AddRange(m_mngr.RetrieveRecordsWithSundries(m_groupId, date, date));
                m_navigationDate = date;
            }
            m_view.BeginUpdate();
            try
            {
                m_view.SetNavigationDate(m_navigationDate);
                SetupView();
                // Stores the caller's date, not the snapped weekending.
                m_rosterDate = rosterDate;
                log.Debug("Adding Roster Detail to View");
                foreach (RosterDetail detail in rosterDetailList)
                {
                    // Run for its side effect of setting clock-type flags. The messages are
                    // discarded.
                    DoVerify(detail);
                    // Every loaded row is added, with hidden rows marked not visible, so filter
                    // changes can show them without a reload.
                    m_view.AddRosterDetail(detail, IsVisible(detail));
                }
                log.Debug("Finished Adding");
            }
            finally
            {
                m_view.EndUpdate();
            }
            DateTime end = DateTime.Now;
            log.Info("Elapsed " + (end - start).TotalSeconds);
        }

        /// <summary>
        /// Converts to date time.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public DateTime ConvertToDateTime(String input)
        {
            if (String.IsNullOrEmpty(input))
            {
                // Empty input means a cleared time. The setters treat MinValue as unsetting the
                // field.
                return DateTime.MinValue;
            }
            else
            {
                DateTime result;
                // Standard parsing is tried first. Compact forms are handled only when it fails.
                if (DateTime.TryParse(input, out result))
                {
                    return result;
                }
                else
                {
                    try
                    {
                        int hour = 0;
                        int minute = 0;
                        bool inPM = false;
                        // Colons are removed. A trailing "p" or "*" marks PM and a trailing "a"
                        // marks AM, and either is stripped.
                        string time = input.Replace(":", string.Empty);
                        string lastChar = time.Right(1).ToLowerInvariant();
                        if (lastChar == "*"
                            || lastChar == "p")
                        {
                            inPM = true;
                            time = time.Left(time.Length - 1);
                        }
                        else if (lastChar == "a")
                        {
                            time = time.Left(time.Length - 1);
                        }
                        // Empty input after stripping, or more than seven characters, is rejected.
                        if (string.IsNullOrEmpty(time)
                            || time.Length > 7)
                        {
                            return DateTime.MinValue;
                        }
                        // One or two digits give the hour only. Three digits give H then MM, so
                        // "930p" becomes hour 9, minute 30. Four digits give HH then MM. Longer
                        // input takes the first two characters as the hour and two from the middle
                        // as the minute.
                        if (time.Length <= 2)
                        {
                            hour = Convert.ToInt32(time);
                        }
                        else if (time.Length == 3)
                        {
                            hour = Convert.ToInt32(time.Left(1));
                            minute = Convert.ToInt32(time.Right(2));
                        }
                        else if (time.Length == 4)
                        {
                            hour = Convert.ToInt32(time.Left(2));
                            minute = Convert.ToInt32(time.Right(2));
                        }
                        else
                        {
                            hour = Convert.ToInt32(time.Left(2));
                            minute = Convert.ToInt32(time.Mid(3, 2));
                        }
                        // The 12-hour rules apply: "930p" becomes 21:30. Hour 12 without PM
                        // becomes 0, and 12 with PM stays 12. An hour of 24 becomes 0.
                        if (hour < 12 && inPM)
                        {
                            hour += 12;
                        }
                        else if (hour == 12)
                        {
                            if (!inPM)
                            {
                                hour = 0;
                            }
                        }
                        else if (hour == 24)
                            hour = 0;
                        // Out-of-range values are logged and returned as MinValue, the same as
                        // empty input.
                        if (minute >= 60 || minute < 0 || hour >= 24 || hour < 0)
                        {
                            log.DebugFormat("Invalid input: {0}:{1}", hour, minute);
                            return DateTime.MinValue;
                        }
                        DateTime now = DateTime.Now;
                        // The result is dated today. The setters use only its time of day and
                        // place it on the roster date.
                        return new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
                    }
                    catch (Exception)
                    {
                        log.DebugFormat("Invalid Input: {0}", input);
                        return DateTime.MinValue;
                    }
                }
            }
        }


        /// <summary>
        /// Saves this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="using command pattern")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault", Justification = "IL generated by compiler")]
        public void Save()
        {
            log.Info("Saving TimeAttendance Roster Details");
            bool performRefresh = false;
            // The pay week of m_rosterDate is extended to the end of its roster cycle. That date
            // is queued for cost recalculation at most once, whatever else is saved.
            DateTime weekending = DateUtilities.Weekending(m_rosterDate, m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
            weekending = DateUtilities.RosterCycleEndDate(weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId));
            // Creates, updates, deletes, calendar changes and adjustments commit together. Without
            // Complete, for example when an exception is thrown, the scope rolls everything back.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                if (!m_recalculatedWeekendings.Any(o => o == weekending))
                {
                    m_recalculatedWeekendings.Add(weekending);
                }

                foreach (RosterDetail detail in modifiedRosterDetailList)
                {
                    // Rows with no date are not written, and the clear after the scope drops them
                    // as well.
                    if (detail.RosterDetailDate != DateTime.MinValue)
                    {
                        // New rows first activate their roster if it is inactive, then are created
                        // and added to the loaded list.
                        if (detail.Id == Guid.Empty)
                        {
                            Roster availableRoster = m_rosterManager.Retrieve(detail.RosterId);
                            if (availableRoster != null && availableRoster.RosterStatus == RosterStatus.Inactive)
                            {
                                m_rosterManager.Activate(availableRoster);
                            }
                            m_mngr.Create(detail);
                            rosterDetailList.Add(detail);
                        }
                        else
                        {
                            m_mngr.Update(detail.Id, detail);
                        }
                        // Leave rows are written to the employee calendar. Other rows pass through
                        // the calendar check in case a leave entry exists for that day.
                        if (detail.IsLeave)
                        {
                            AddDetailToEmployeeCalendar(detail);
                        }
                        else
                        {
                            CheckCalendarEmployeeRemoved(detail);
                        }
                    }
                }
                foreach (RosterDetail detail in deletedRosterDetailList)
                {
                    // Each deletion is re-read from the store. Rows never saved are not found and
                    // are skipped.
                    RosterDetail rd = m_mngr.Retrieve(detail.Id);
                    if (rd != null)
                    {
                        performRefresh = true;
                        // Rows with no scheduled start are deleted outright. Scheduled rows are
                        // kept, cancelled, approved and not worked, with their actual times
                        // cleared and the not-available day type id set to 0.
                        if (rd.Scheduled.Clock.Start == DateTime.MinValue)
                        {
                            m_mngr.Delete(detail.Id);
                            rosterDetailList.Remove(detail);
                        }
                        else
                        {
                            detail.Worked = false;
                            detail.IsApproved = true;
                            detail.Status = TimeAttendanceRosterDetailStatus.Cancelled;
                            detail.Actual = new RosterDateTime();
                            detail.NotAvailable.DayType.Id = 0;
                            m_mngr.Update(detail.Id, detail);
                        }
                        if (detail.IsLeave)
                        {
                            // For deleted leave rows, the calendar entry is removed only when the
                            // row's clock is not valid.
                            if (!detail.Clock.IsValid) RemoveDetailFromEmployeeCalendar(detail);
                        }
                    }
                }
                // The adjustments are copied with ToList before the loop, then written inside the
                // same transaction as the rows.
                foreach (TimeAttendanceAdjustment adjustment in adjustmentList.RetrieveAdjustments().ToList())
                {
                    t_mngr.WriteAdjustment(adjustment);
                }
                scope.Complete();
            }
            // Reached only after the scope ends without an exception, so a failed save keeps the
            // pending lists for another attempt.
            modifiedRosterDetailList.Clear();
            deletedRosterDetailList.Clear();
            adjustmentList.Clear();
            m_view.SetSaveButtonEnabled(false);
            m_view.IsDeleteButtonEnabled = false;
            // A reload happens only when a deletion was found in the store, to show hard-deleted
            // and cancelled rows as the store now holds them.
            if (performRefresh) Edit(m_navigationDate);
        }

        /// <summary>
        /// Recalculates the costs.
        /// </summary>
        public void RecalculateCosts()
        {
            // Does nothing until Save has queued a date. Dates are cleared only after the costs
            // presenter has run.
            if (m_recalculatedWeekendings.Any())
            {
                using (RecalculateCostsPresenter pres = IoC.Resolve<RecalculateCostsPresenter>())
                {
                    pres.CalculateCosts(m_user, m_groupId, m_recalculatedWeekendings, CostType.OnCosts);
                }
                m_recalculatedWeekendings.Clear();
            }
        }
        #endregion

        #region Email Employee
        /// <summary>
        /// Adds the detail to the employee calendar.
        /// </summary>
        /// <param name="detail">The detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private void AddDetailToEmployeeCalendar(RosterDetail detail)
        {
            log.Info("Adding Employee Calendar Leave");
            // Reuses the employee's calendar day if there is one, and otherwise creates one for
            // the row's employee and date.
            CalendarEmployee ce = cal_mngr.RetrieveEmployeeCalendar(detail.Employee.Id, detail.RosterDetailDate);
            if (ce == null)
            {
                ce = new CalendarEmployee();
                ce.Employee = new SimpleEmployee(detail.Employee);
                ce.CalendarDate = detail.RosterDetailDate;
            }
            // The row's leave is cloned onto the calendar entry, marked approved by the current
            // user, and tagged with its processed weekending.
            ce.NotAvailable = (Leave)detail.NotAvailable.Clone();
            ce.Status = EmployeeLeaveRequestApprovalStatus.Approved;
            ce.ProcessedInWeekending = DateUtilities.Weekending(detail.RosterDetailDate, m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
            ce.ApprovedBy = m_user;
            ce.ApprovedDate = DateTime.Now;
            // The cycle end date is used only to remove the employee's export entries for that
            // cycle.
            DateTime weekending = DateUtilities.RosterCycleEndDate(ce.ProcessedInWeekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId));
            // When called from Save this runs while Save's scope is open. The export removal and
            // the calendar upsert happen together with the email and calendar sends.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                m_rosterExportManager.Remove(detail.Employee.Id, weekending, m_groupId, m_siteId);
                cal_mngr.UpdateInsertEmployeeCalendar(ce);
                // The calendar is sent through the calendar API only when that site switch is on.
                if (m_configuration.GetBoolean(SiteSettingConfigSwitches.GoogleCalendarApiEnabled))
                {
                    CalendarHelper.SendCalendar(m_configuration, m_user, ce, 1);
                }
                CalendarEmailHelper.GenerateEmail(detail.Employee, ce);
                scope.Complete();
            }
        }

        /// <summary>
        /// Removes the detail from employee calendar.
        /// </summary>
        /// <param name="detail">The detail.</param>
        private void RemoveDetailFromEmployeeCalendar(RosterDetail detail)
        {
            // Deletes the employee's calendar entry for the row's date.
            cal_mngr.DeleteEmployeeCalendar(detail.RosterDetailDate, detail.Employee.Id);
        }

        /// <summary>
        /// Updates the leave in the employee calendar from the detail.
        /// </summary>
        /// <param name="detail">The detail.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validated Not Null")]
        private void CheckCalendarEmployeeRemoved(RosterDetail detail)
        {
            CalendarEmployee ce = cal_mngr.RetrieveEmployeeCalendar(detail.Employee.Id, detail.RosterDetailDate);
            if (ce != null)
            {
                // An existing leave entry for the same day gets the row's not-available value
                // copied over, and is saved and emailed. Non-leave days are left alone.
                if (ce.NotAvailable.DayType.IsLeave)
                {
                    ce.NotAvailable = (Leave)detail.NotAvailable.Clone();
                    cal_mngr.UpdateInsertEmployeeCalendar(ce);
                    CalendarEmailHelper.GenerateEmail(detail.Employee, ce);
                }
            }
        }
        #endregion

        /// <summary>
        /// Polls the kiosks.
        /// </summary>
        /// <param name="worker">The worker.</param>
        public void PollKiosks( BackgroundWorker worker )
        {
            // A fresh importer is resolved on each call and polls the current site's kiosks, with
            // the worker passed through.
            DeviceImporter importer = IoC.Resolve<DeviceImporter>();
            importer.PollKiosks( m_siteId, worker );
        }

        public void ClearRecords()
        {
            // Clears imported device records for the current site, using a fresh importer.
            DeviceImporter importer = IoC.Resolve<DeviceImporter>();
            importer.ClearRecords( m_siteId );
        }

        /// <summary>
        /// Locks the approved records.
        /// </summary>
        public void LockApprovedRecords()
        {
            // Writes straight to the store, not through Save. Only rows visible under the current
            // filters and already approved are changed, and their status is set to Cancelled.
            foreach (RosterDetail detail in rosterDetailList)
            {
                if (IsVisible(detail))
                {
                    if (detail.IsApproved)
                    {
                        detail.Status = TimeAttendanceRosterDetailStatus.Cancelled;
                        m_mngr.Update(detail.Id, detail);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the roster editor.
        /// </summary>
        /// <param name="rosterId">The roster id.</param>
        /// <returns></returns>
        public bool OpenRosterEditor(Guid rosterId)
        {
            // An unknown roster returns false without a warning. A completed roster or one locked
            // by a user returns false after a warning.
            Roster roster = m_rosterManager.Retrieve(rosterId);
            if (roster != null)
            {
                if (roster.RosterStatus == RosterStatus.Completed)
                {
                    m_view.DisplayWarning("Roster has already been completed and cannot display", "Roster Completed");
                }
                else if (roster.IsUserLocked)
                {
                    m_view.DisplayWarning("Roster is currently locked for editing", "Roster Locked");
                }
                else
                {
                    // Only remembered here. Display opens the editor after the current view
                    // closes.
                    m_rosterId = rosterId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Auto approve matching records.
        /// </summary>
        public void AutoApproveMatchingRecords()
        {
            // Reloads locks, then looks at every loaded row, including rows hidden by filters. No
            // dialog or warning is shown.
            ProcessLockedRosters();
            foreach (RosterDetail detail in rosterDetailList)
            {
                // Overlap counts only approved rows, and approvals are made in loop order.
                // Approving an earlier row can therefore cause a later overlapping row to be
                // skipped.
                if (IsOverlapping(detail) || IsOverlappingLeave(detail))
                {
                    continue;
                }

                if (!CanApproveRosterDetail(detail))
                {
                    continue;
                }

                if (detail.IsApproved)
                {
                    continue;
                }
                if (deletedRosterDetailList.Contains(detail))
                {
                    continue;
                }

                // A row is approved only when its actual start, end and total break equal the
                // scheduled ones exactly.
                if (detail.Scheduled.Clock.Start == detail.Actual.Clock.Start
                    && detail.Scheduled.Clock.End == detail.Actual.Clock.End
                    && detail.ScheduledBreakTime() == detail.ActualBreakTime())
                    DoApproval(detail);
            }
        }

        public bool IsLocked(RosterDetail rosterDetail)
        {
            // True for a record locked on its own, or for a record whose roster appears in the
            // lock list as last reloaded.
            return rosterDetail.IsLocked || m_lockedRosters.Contains(rosterDetail.RosterId);
        }

        private bool IsRosterLocked(RosterDetail rosterDetail)
        {
            // Only the roster lock list is checked, not the record's own lock flag.
            return m_lockedRosters.Contains(rosterDetail.RosterId);
        }

        private void ProcessLockedRosters()
        {
            m_lockedRosters.Clear();
            // The previous list is replaced rather than merged, so rosters unlocked since the last
            // load are released.
            m_lockedRosters.AddRange(m_mngr.RetrieveLockedRosters());
        }

        public Collection<Area> RetrieveEmployeeAreas( Guid employeeId )
        {
            // Scoped to the configured group.
            return a_mngr.RetrieveEmployeeAreas( employeeId, m_groupId );
        }

        #region IDisposable Members

        ///<summary>
        ///Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        ///</summary>
        ///<filterpriority>2</filterpriority>
        public void Dispose()
        {
            // The view is disposed and the reference dropped. Any later call that reaches m_view
            // will throw a null reference exception.
            m_view.Dispose();
            m_view = null;
        }

        #endregion
    }
}

/*
 * Runs a wizard that creates a roster for one area and week ending, or points the caller at a
 * roster that already exists. The view calls the Change* methods as the user picks a type, source,
 * site, area, base roster and filters. NextPage and PreviousPage move between the type, source,
 * base-roster, existing-roster and summary pages using m_currentPage and m_previousPage. Create
 * checks the weekly status, finds a site target, and then builds a roster, cloning details from a
 * base roster when one is chosen. Display fills and shows the view, then returns the roster id
 * that Create recorded.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.Views.Interfaces;
using Workforce.Views.RosterCreateWizard;
using System.Linq;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class RosterCreatePresenter : IDisposable
    {
        private IRosterCreateView m_view;
        private IAreaManager m_areaManager;
        private IRosterManager m_rosterManager;
        private ISiteTargetReader m_siteTargetReader;
        private IConfiguration m_configuration;
        private IEmployeeManager m_employeeManager;
        private IRosterDetailManager m_rosterDetailManager;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private SecurityManager m_securityManager;
        private IRosterExportManager m_rosterExportManager;

        private Area m_currentArea;
        private Area m_currentSite;
        /// <summary>
        /// While true, every Change* method except ChangeBasedOnCostType ignores its call, so
        /// events the view raises while Display fills its controls don't overwrite the presenter's
        /// state.
        /// </summary>
        private bool m_updating = false;
        private DateTime m_currentWeekending = DateTime.MinValue;
        private RosterSource m_currentRosterSource;
        private RosterType m_currentRosterType;
        /// <summary>
        /// NextPage branches on this page; Summary is only reached by the Shift type and the New
        /// source branches.
        /// </summary>
        private RosterPage m_currentPage = RosterPage.Type;
        /// <summary>
        /// PreviousPage branches on this value, and None makes it do nothing.
        /// </summary>
        private RosterPage m_previousPage = RosterPage.None;
        /// <summary>
        /// Roster whose details Create clones into the new roster; null means the new roster starts
        /// empty and BasedUponRosterId becomes Guid.Empty.
        /// </summary>
        private Roster m_baseRoster;
        LorlaTor.Core.SecurityUser mUser;

        /// <summary>
        /// Stays Guid.Empty when the user creates nothing or declines to open an existing roster,
        /// and Display returns it as is.
        /// </summary>
        private Guid m_createdRosterId = Guid.Empty;
        /// <summary>
        /// Used only when Create builds a roster template.
        /// </summary>
        private int m_currentWorkWeek = 1;
        private CostType m_baseCostType = CostType.PlanBased;
        // so we can show the correct drop down items for it not to error, match the default based control items
        private DateTime m_filterDateStart = DateTime.MinValue;
        /// <summary>
        /// With the start at MinValue and the end at MaxValue, the date filter lets every week
        /// ending through until the user narrows it.
        /// </summary>
        private DateTime m_filterDateEnd = DateTime.MaxValue;
        /// <summary>
        /// Display(areaId, weekending) changes this to Approved, and Display(weekending) keeps
        /// Locked.
        /// </summary>
        private RosterStatus m_filterRosterStatus = RosterStatus.Locked;

        /// <summary>
        /// Every dependency is required, and a null one throws ArgumentNullException naming that
        /// parameter; no data is loaded until Display runs.
        /// </summary>
        public RosterCreatePresenter(IRosterCreateView view, Workforce.LorlaTor.Core.SecurityUser user, IConfiguration configuration, 
            IAreaManager areaManager, IRosterManager rosterManager, IRosterDetailManager rosterDetailManager, ISiteTargetReader siteTargetReader,
            IEmployeeManager employeeManager, IWeeklyStatusManager weeklyStatusManager, SecurityManager securityManager, 
            IRosterExportManager rosterExportManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (user == null) throw new ArgumentNullException("user");
            mUser = user;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            m_rosterManager = rosterManager;

            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");
            m_siteTargetReader = siteTargetReader;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;

            if (rosterDetailManager == null) throw new ArgumentNullException("rosterDetailManager");
            m_rosterDetailManager = rosterDetailManager;

            if (weeklyStatusManager == null) throw new ArgumentNullException("weeklyStatusManager");
            m_weeklyStatusManager = weeklyStatusManager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;

            if (rosterExportManager == null) throw new ArgumentNullException("rosterExportManager");

            m_rosterExportManager = rosterExportManager;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(RosterCreatePresenter));

        public DayOfWeek StartDayOfWeek
        {
            // Read from configuration on every access; Create uses it to work out the week ending
            // of shift rosters and templates.
            get { return m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek); }
        }

        public int StandardWorkingWeeks
        {
            // Falls back to one week when the setting is absent.
            get { return m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1); }
        }

        public Area CurrentArea
        {
            // Returns a clone so callers can't change the presenter's area, and it needs
            // m_currentArea to be set, which Cancel clears.
            get { return (Area)m_currentArea.Clone(); }
        }

        public int RosterCycleId
        {
            // Falls back to 0 when the setting is absent.
            get { return m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0); }
        }

        public void ChangeWeekending(DateTime weekending)
        {
            if (!m_updating)
            {
                log.Debug("Changing Weekending");
                m_currentWeekending = weekending;
            }
        }

        public void ChangeArea(Area area)
        {
            if (!m_updating)
            {
                log.Debug("Changing current area");
                m_currentArea = area;
            }
        }

        public void ChangeSite(Area site)
        {
            if (!m_updating)
            {
                log.Debug("Changing current site");
                // The area is cleared before DisplayAreas runs, so the first active area of the
                // new site becomes the current one.
                m_currentSite = site;
                m_currentArea = null;
                DisplayAreas();
            }
        }

        public void ChangeRosterSource(RosterSource rosterSource)
        {
            if (!m_updating)
            {
                log.Debug("Changing Roster Source");
                m_currentRosterSource = rosterSource;

                // Choosing a new source drops any base roster picked earlier, so Create won't
                // clone from it.
                if (m_currentRosterSource == RosterSource.New)
                    m_baseRoster = null;
            }
        }

        public void ChangeStandardWorkWeek(int standardWorkingWeek)
        {
            if (!m_updating)
            {
                log.Debug("Changing roster standard work week");
                m_currentWorkWeek = standardWorkingWeek;
            }
        }

        public void ChangeRosterType(RosterType rosterType)
        {
            if (!m_updating)
            {
                log.Debug("Changing Roster Type");
                m_currentRosterType = rosterType;
            }
        }

        public void ChangeBaseRoster(Roster roster)
        {
            if (!m_updating)
            {
                log.Debug("Changing base roster");
                m_baseRoster = roster;
            }
        }

        public void ChangeFilterStartDate(DateTime newStartDate)
        {
            if (!m_updating)
            {
                m_filterDateStart = newStartDate;
                // Only the stored bound changes here; the view is then asked to filter its roster
                // list again.
                m_view.FilterRosters();
            }
        }

        public void ChangeFilterEndDate(DateTime newEndDate)
        {
            if (!m_updating)
            {
                m_filterDateEnd = newEndDate;
                m_view.FilterRosters();
            }
        }

        public void ChangeFilterRosterStatus(RosterStatus newStatus)
        {
            if (!m_updating)
            {
                m_filterRosterStatus = newStatus;
                // The view's own BeginUpdate/EndUpdate bracket the refilter, which is separate
                // from the presenter's m_updating flag.
                m_view.BeginUpdate();
                m_view.FilterRosters();
                m_view.EndUpdate();
            }
        }

        public bool IsRosterVisible(Roster roster)
        {
            // The status must match exactly; for example, with the filter at Approved, a Draft
            // roster stays hidden whatever its week ending.
            if (m_filterRosterStatus != roster.RosterStatus)
                return false;

            // The week ending is then tested against both filter bounds, which default to the full
            // DateTime range.
            return roster.Weekending.Between(m_filterDateStart, m_filterDateEnd);
        }

        /// <summary>
        /// Has no m_updating guard; the value reaches TemplateRosterCloner through GetRosterCloner.
        /// </summary>
        public void ChangeBasedOnCostType(CostType newCostType)
        {
            log.Debug("Changing base cost type");
            m_baseCostType = newCostType;
        }

        private void DisplaySites()
        {
            log.Debug("Adding sites to view");
            // Sites come from the group id in configuration, not from the current area.
            Collection<Area> sites = m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
            foreach (Area site in sites)
            {
                // With no site chosen yet, the first site listed becomes current, so exactly one
                // entry is shown as selected.
                if (m_currentSite == null)
                    m_currentSite = site;

                m_view.AddSite(site, m_currentSite.Id == site.Id);
            }
        }

        private void DisplayAreas()
        {
            log.Debug("Adding areas to view");
            // Clears the list first, so with no current site the view ends up with no areas.
            m_view.ClearAreas();
            if (m_currentSite != null)
            {
                Collection<Area> areas = m_areaManager.RetrieveActiveAreaList(m_currentSite.Id);
                foreach (Area area in areas)
                {
                    // As with sites, the first active area becomes current when none is set, so
                    // that area is selected.
                    if (m_currentArea == null)
                        m_currentArea = area;

                    m_view.AddArea(area, area.Id == m_currentArea.Id);
                }
            }
        }

        private void DisplayRosters()
        {
            // Draft, locked and approved rosters are listed newest week ending first. The list is
            // fetched once, but the ordering runs again each time the query is enumerated below.
            var rosters = from r in m_rosterManager.RetrieveAreaList(m_currentArea.Id, RosterStatus.Draft, RosterStatus.Locked, RosterStatus.Approved) orderby r.Weekending descending select r;
            foreach (Roster roster in rosters)
            {
                m_view.AddRoster(roster);
            }

            if (rosters.Any(o => o.RosterStatus == m_filterRosterStatus))
            {
                // The newest roster whose status matches the filter becomes the default base
                // roster, and Next stays disabled when none matches.
                m_baseRoster = rosters.First(o => o.RosterStatus == m_filterRosterStatus);
                m_view.IsNextButtonEnabled = true;
            }
            else
            {
                m_view.IsNextButtonEnabled = false;
            }
        }

        private void DisplayBaseRosters()
        {
            var baseRosters = new Collection<Roster>();
            // A Shift source lists shift rosters; every other source lists templates.
            if (m_currentRosterSource == RosterSource.Shift)
                CollectionUtilities.AddRange(baseRosters, m_rosterManager.RetrieveAreaList(m_currentArea.Id, RosterStatus.Shift));
            else
                CollectionUtilities.AddRange(baseRosters, m_rosterManager.RetrieveAreaList(m_currentArea.Id, RosterStatus.Template));

            foreach (Roster baseRoster in baseRosters)
            {
                m_view.AddBaseRoster(baseRoster);
            }

            if (baseRosters.Count != 0)
            {
                // The first listed roster is the default base, so Next can go on without the user
                // picking one; with an empty list, Next is disabled.
                m_baseRoster = baseRosters[0];
                m_view.IsNextButtonEnabled = true;
            }
            else
            {
                m_view.IsNextButtonEnabled = false;
            }
        }

        private void ShowRosterType()
        {
            log.Debug("Show Roster Type Page");
            m_currentPage = RosterPage.Type;
            m_view.IsCreateButtonEnabled = false;
            // The type page is the first page, so there is nothing to go back to.
            m_view.IsPreviousButtonEnabled = false;
            m_view.IsNextButtonEnabled = true;
            m_view.IsCreateButtonEnabled = false;

            m_view.ShowRosterTypeChoice();
        }

        private void ShowRosterSource()
        {
            log.Debug("Show Roster Source Page");
            m_currentPage = RosterPage.Source;
            m_view.ShowRosterSource();
            m_view.Weekending = m_currentWeekending;
            m_view.RosterSource = m_currentRosterSource;
            m_view.IsPreviousButtonEnabled = true;
            // Next is only enabled if the user holds at least one of the four source permissions.
            m_view.IsNextButtonEnabled = HasAccessToAnySource();
            m_view.IsCreateButtonEnabled = false;
            // Only ordinary rosters show a week ending, because Create works out the week ending
            // itself for shift rosters and templates.
            m_view.IsWeekendingVisible = (m_currentRosterType == RosterType.Roster);
        }

        private void ShowRosterBase()
        {
            log.Debug("Show Roster Base Page");
            m_view.IsPreviousButtonEnabled = true;
            m_view.IsNextButtonEnabled = true;
            m_view.IsCreateButtonEnabled = false;

            m_currentPage = RosterPage.BaseRoster;
            m_view.RosterSource = m_currentRosterSource;
            m_view.ShowRosterBase();
            // Filling the list may replace m_baseRoster and turn Next off when there are no
            // candidates.
            DisplayBaseRosters();
        }

        private void ShowRosterChoice()
        {
            log.Debug("Show Roster Choice Page");
            m_currentPage = RosterPage.ExistingRoster;
            m_view.ShowRosterChoice();
            // The view's list is filled inside its update bracket, and DisplayRosters also sets
            // the default base roster and the Next button.
            m_view.BeginUpdate();
            DisplayRosters();
            m_view.EndUpdate();
        }

        public void NextPage()
        {
            if (m_currentPage == RosterPage.Type)
            {
                m_previousPage = m_currentPage;

                switch (m_currentRosterType)
                {
                    // A shift roster skips the source page and goes straight to the summary with
                    // "New" as its source.
                    case RosterType.Shift:
                        m_view.ShowSummary(m_currentRosterType, m_currentArea.Description, "New", m_currentWeekending);
                        m_currentPage = RosterPage.Summary;
                        m_view.IsPreviousButtonEnabled = true;
                        m_view.IsNextButtonEnabled = false;
                        m_view.IsCreateButtonEnabled = true;
                        break;
                    case RosterType.Roster:
                        ShowRosterSource();
                        break;
                    case RosterType.RosterTemplate:
                        ShowRosterSource();
                        break;
                }
            }
            else if (m_currentPage == RosterPage.Source)
            {
                m_previousPage = m_currentPage;

                // New goes to the summary, Shift and TemplateRoster go to the base-roster list,
                // and ExistingRoster goes to the roster list.
                switch (m_currentRosterSource)
                {
                    case RosterSource.New:
                        m_view.ShowSummary(m_currentRosterType, m_currentArea.Description, "New", m_currentWeekending);
                        m_currentPage = RosterPage.Summary;
                        m_view.IsPreviousButtonEnabled = true;
                        m_view.IsNextButtonEnabled = false;
                        m_view.IsCreateButtonEnabled = true;
                        break;
                    case RosterSource.Shift:
                    case RosterSource.TemplateRoster:
                        ShowRosterBase();
                        break;
                    case RosterSource.ExistingRoster:
                        ShowRosterChoice();
                        break;
                }
            }
            else if (m_currentPage == RosterPage.BaseRoster)
            {
                // Without a base roster, Next does nothing and the wizard stays on this page.
                if (m_baseRoster != null)
                {
                    // m_currentPage stays BaseRoster here, so only m_previousPage records where
                    // Previous should return.
                    m_previousPage = RosterPage.BaseRoster;
                    m_view.ShowSummary(m_currentRosterType, m_currentArea.Description, m_baseRoster.Description, m_currentWeekending);
                    m_view.IsCreateButtonEnabled = true;
                    m_view.IsPreviousButtonEnabled = true;
                    m_view.IsNextButtonEnabled = false;
                }
            }
            else if (m_currentPage == RosterPage.ExistingRoster)
            {
                if (m_baseRoster != null)
                {
                    m_previousPage = RosterPage.ExistingRoster;
                    m_view.ShowSummary(m_currentRosterType, m_currentArea.Description, m_baseRoster.Description, m_currentWeekending);
                    m_view.IsCreateButtonEnabled = true;
                    m_view.IsPreviousButtonEnabled = true;
                    m_view.IsNextButtonEnabled = false;
                }
            }
        }

        public void PreviousPage()
        {
            // Each step back also moves m_previousPage one page further back. For example, from a
            // summary reached through the base-roster page, Previous shows the base list and sets
            // Source; Previous again shows the source page and sets Type; a third Previous shows
            // the type page.
            if (m_previousPage == RosterPage.Type)
            {
                ShowRosterType();
            }
            else if (m_previousPage == RosterPage.Source)
            {
                ShowRosterSource();
                m_previousPage = RosterPage.Type;
            }
            else if (m_previousPage == RosterPage.BaseRoster)
            {
                ShowRosterBase();
                m_previousPage = RosterPage.Source;
            }
            else if (m_previousPage == RosterPage.ExistingRoster)
            {
                ShowRosterChoice();
                m_previousPage = RosterPage.Source;
            }
        }

        private Guid ExistingRosterId()
        {
            // Looks for any approved, draft, template or locked roster for the current area and
            // week ending, and takes the first one found; with none, it returns Guid.Empty.
            Collection<Roster> rosters = m_rosterManager.RetrieveAreaList(m_currentArea.Id, m_currentWeekending,
                                                                RosterStatus.Approved, RosterStatus.Draft, RosterStatus.Template, RosterStatus.Locked);
            if (rosters.Any())
            {
                return rosters[0].Id;
            }
            return Guid.Empty;
        }

        private IRosterCloner GetRosterCloner()
        {
            // A Shift source gets the shift cloner; the template cloner serves every other source,
            // ExistingRoster included, and uses the chosen cost type.
            if (m_currentRosterSource == RosterSource.Shift)
            {
                return new ShiftRosterCloner();
            }
            else
            {
                return new TemplateRosterCloner(m_employeeManager, m_baseCostType);
            }
        }

        public void Create()
        {
            // The enabled Create button is the sign that the wizard reached its summary page;
            // otherwise the call does nothing.
            if (m_view.IsCreateButtonEnabled)
            {
                log.Debug("Creating Roster");

                // we only want one weekly status per week ending, generate one only if one doesn't exist
                WeeklyStatus wkStatus = m_weeklyStatusManager.Retrieve(m_currentWeekending, m_currentArea.GroupId);
                if (wkStatus == null)
                {
                    // A missing weekly status is created as Pending for the area's group and this
                    // week ending.
                    wkStatus = new WeeklyStatus(m_currentArea.GroupId, m_currentWeekending);
                    wkStatus.WeeklyStatusCode = WeeklyStatusCode.Pending;
                    m_weeklyStatusManager.Create(wkStatus);
                }
                else
                {
                    // Only ordinary rosters are blocked by a Closed or Transmitted week; templates
                    // and shift rosters are still created.
                    if (m_currentRosterType == RosterType.Roster)
                    {
                        if (wkStatus.WeeklyStatusCode == WeeklyStatusCode.Closed || wkStatus.WeeklyStatusCode == WeeklyStatusCode.Transmitted)
                        {// dont create, week is finalised or sent to payroll
                            m_view.DisplayWarning("Week is Finalised or Sent to Payroll. Roster cannot be created.", "Attention!");
                            return;
                        }
                    }
                }
               
                SiteTarget siteTarget = m_siteTargetReader.RetrieveSiteTargetForArea(m_currentArea.Id);
                if (siteTarget == null)
                {
                    // using Site Target
                    log.Debug("No Area SiteTarget defined using Site SiteTarget");
                    // When the area has no target of its own, the site's target is tried next.
                    siteTarget = m_siteTargetReader.RetrieveSiteTargetForArea(m_currentSite.Id);
                }

                // Throwing here stops any roster being written, though a Pending weekly status
                // created above has already been saved.
                if (siteTarget == null)
                    throw new InvalidOperationException("No Site Target defined for Area or Site");

                Guid id = ExistingRosterId();
                // An existing roster is only checked for ordinary rosters. If the user agrees to
                // view it, its id is returned; if not, nothing is created and Display returns
                // Guid.Empty.
                if ((m_currentRosterType == RosterType.Roster) && (id != Guid.Empty))
                {
                    if (m_view.DisplayPrompt(string.Format("A roster for '{0}' has already been created for Week Ending '{1}'. Do you wish to view this roster?",
                                                    m_currentArea, m_currentWeekending.ToShortDateString()), "Please choose.."))
                    {
                        m_createdRosterId = id;
                    }
                }
                else
                {
                    log.Debug("Creating roster from new source");
                    Roster newRoster = new Roster();
                    // The area is cloned so the new roster doesn't share the presenter's Area
                    // instance.
                    newRoster.Area = (Area)m_currentArea.Clone();
                    newRoster.IsActive = true;

                    newRoster.Weekending = m_currentWeekending;
                    if (m_currentRosterType == RosterType.Shift)
                    {
                        newRoster.RosterStatus = RosterStatus.Shift;
                        newRoster.StandardWorkingWeek = 1;
                        // A shift roster always has one working week and a week ending computed
                        // from a fixed date and the configured start day, not the week the user
                        // picked.
                        newRoster.Weekending = DateUtilities.Weekending(new DateTime(1950, 1, 1), StartDayOfWeek);
                    }
                    else if (m_currentRosterType == RosterType.RosterTemplate)
                    {
                        newRoster.RosterStatus = RosterStatus.Template;
                        newRoster.StandardWorkingWeek = m_currentWorkWeek;
                        // A template's week ending depends on the start day and on the number of
                        // working weeks chosen.
                        newRoster.Weekending = DateUtilities.TemplateWeekending(StartDayOfWeek, newRoster.StandardWorkingWeek);
                    }
                    else
                    {
                        // An ordinary roster starts Locked and keeps the week ending chosen in the
                        // wizard.
                        newRoster.RosterStatus = RosterStatus.Locked;
                    }

                    // The name is generated after status and week ending are set, because the
                    // whole roster is passed in to build it.
                    newRoster.Description = m_rosterManager.GenerateUniqueRosterName(newRoster);

                    if (siteTarget != null)
                    {
                        newRoster.TargetWageCostPercent = siteTarget.TargetWageCostPercentage;
                        newRoster.TargetWageAmount = siteTarget.TargetWageAmount;
                        newRoster.TargetApplyTypeId = siteTarget.TargetApplyTypeId;
                        newRoster.TargetAverageAge = siteTarget.TargetAverageAge;
                        newRoster.DaysOfOperation = siteTarget.DaysOfOperation;
                        newRoster.OperationalMinutes = siteTarget.OperationalMinutes;
                        newRoster.AreaStartOfDay = siteTarget.AreaStartOfDay;
                    }
                    newRoster.BasedUponRosterId = m_baseRoster == null ? Guid.Empty : m_baseRoster.Id;
                    m_rosterManager.Create(newRoster);
                    // Recording the saved roster's id is what Display later returns to its caller.
                    m_createdRosterId = newRoster.Id;

                    if (m_baseRoster != null)
                    {
                        // Base details are cloned against the site target and the new week ending,
                        // and each clone is saved under the new roster.
                        Collection<RosterDetail> rosterDetails = GetRosterCloner().CloneRoster(m_rosterDetailManager.Retrieve(m_baseRoster.Id), siteTarget, newRoster.Weekending);

                        foreach (RosterDetail rosterDetail in rosterDetails)
                        {
                            m_rosterDetailManager.Create(newRoster, rosterDetail);
                        }

                        // remove weeks after - not really necessary as rosters created are only after gen of roster
                        DateTime endDate = DateUtilities.RosterCycleEndDate(newRoster.Weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate),
                            (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId));
                        // The export weeks to remove run from the start to the end of the roster
                        // cycle that contains the new week ending, using the configured cycle
                        // start and cycle type.
                        DateTime currentWeekEnd = DateUtilities.RosterCycleStartDate(newRoster.Weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate),
                            (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId));

                        // Adding six days turns the cycle start into its first week ending. If the
                        // cycle starts on day 0, removal runs on days 6, 13, 20 and so on, up to
                        // the cycle end date.
                        currentWeekEnd = currentWeekEnd.AddDays(6);
                        while (currentWeekEnd <= endDate)
                        {
                            // remove existing weeks when creating new weeks in the roster with rosteroutput
                            m_rosterExportManager.Remove(currentWeekEnd, newRoster.Area.Id);
                            currentWeekEnd = currentWeekEnd.AddDays(7);
                        }

                        // transfer plan to actual for this week
                        using (RecalculateCostsPresenter presenter = IoC.Resolve<RecalculateCostsPresenter>())
                        {
                            // Plan-based costs are recalculated for the group for the new week
                            // ending only, and the using block disposes the resolved presenter
                            // afterwards. This only runs when the roster was based on another
                            // roster.
                            presenter.CalculateCosts(mUser, newRoster.Area.GroupId, new List<DateTime>() { newRoster.Weekending }, CostType.PlanBased);
                        }
                    }
                }
            }
        }

        public void Cancel()
        {
            // After this, CurrentArea can't be read until Display sets an area again.
            m_currentArea = null;
            m_currentSite = null;
        }

        private void BeginUpdate()
        {
            m_updating = true;
        }

        private void EndUpdate()
        {
            m_updating = false;
        }

        /// <summary>
        /// Starts on the source page for a known area. If the area isn't found, the view isn't
        /// shown and Guid.Empty is returned.
        /// </summary>
        public Guid Display(Guid areaId, DateTime weekending)
        {
            m_createdRosterId = Guid.Empty;

            m_currentArea = m_areaManager.Retrieve(areaId);
            if (m_currentArea != null)
            {
                // The site is loaded from the area's SiteId, so DisplaySites and DisplayAreas
                // select this site and area instead of defaulting to the first.
                m_currentSite = m_areaManager.Retrieve(m_currentArea.SiteId);

                m_view.AttachPresenter(this);
                try
                {
                    // Filling the view with m_updating set stops the view's change events from
                    // overwriting the values chosen here.
                    BeginUpdate();
                    m_currentWeekending = weekending;
                    m_filterRosterStatus = RosterStatus.Approved;
                    m_view.FilteredRosterStatus = m_filterRosterStatus;
                    m_currentRosterSource = RosterSource.ExistingRoster;
                    DisplaySites();
                    DisplayAreas();
                    ShowRosterSource();
                    EndUpdate();
                    // Called after EndUpdate so the guard doesn't skip it; the presenter's source
                    // then matches whatever the view reports after it was filled.
                    this.ChangeRosterSource(m_view.RosterSource);
                    m_view.Display();
                }
                finally
                {
                    // The presenter is detached even if showing the view throws.
                    m_view.RemovePresenter();
                }
            }
            return m_createdRosterId;
        }

        /// <summary>
        /// Starts at the type page, without the m_updating guard. Site and area default to the
        /// first ones listed unless earlier state is still set, and the roster filter stays at its
        /// default status.
        /// </summary>
        public Guid Display(DateTime weekending)
        {
            m_createdRosterId = Guid.Empty;
            m_view.AttachPresenter(this);
            try
            {
                m_currentWeekending = weekending;
                m_currentRosterSource = RosterSource.ExistingRoster;
                ShowRosterType();
                DisplaySites();
                DisplayAreas();
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
            return m_createdRosterId;
        }

        /// <summary>
        /// True if any one of the four source permissions is held.
        /// </summary>
        private bool HasAccessToAnySource()
        {
            if (m_securityManager.HasAccessTo(SecurityFlag.SourceNew) ||
                 m_securityManager.HasAccessTo(SecurityFlag.SourceExisting)
                  || m_securityManager.HasAccessTo(SecurityFlag.SourceShift)
                   || m_securityManager.HasAccessTo(SecurityFlag.SourceTemplate))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The presenter owns the view, so disposing the presenter disposes the view.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

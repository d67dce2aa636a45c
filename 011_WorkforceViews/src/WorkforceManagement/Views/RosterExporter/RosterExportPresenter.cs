/*
 * Runs the roster export screen. It shows, for each employee, the stored export status of the
 * roster for the chosen site, week ending and channel, and it sends rosters out. The constructor
 * attaches to the view and reads group settings. Display loads the employees and their area
 * lookup, then calls SetToSite, which rebuilds the site list, the weekly status and the tracker
 * rows. Changes to week, channel, site or show-all each rebuild the tracker. Export picks a
 * transport and formatter for the channel, sends through RosterExporter and saves the statuses in
 * one transaction.
 */
using RENDALOR.Configuration;
using RENDALOR.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.LorlaTor.Services.Rosters.Formatter;
using Workforce.LorlaTor.Services.Rosters.Transport;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.RosterExporter
{
    public class RosterExportPresenter : IDisposable
    {
        /// <summary>
        /// When true, the tracker skips the channel capability check. ToggleShowAll flips it.
        /// </summary>
        private bool m_showAll;
        /// <summary>
        /// Clone of the selected site. Tracker, status and export calls all key on its Id.
        /// </summary>
        private Area m_site;
        /// <summary>
        /// The group's sites as last loaded by DisplaySites. UpdateWeeklyStatus loops over it, so
        /// it must be loaded first.
        /// </summary>
        private IEnumerable<Area> m_siteList;
        private IRosterExportView m_view;
        private String m_venueName = String.Empty;
        /// <summary>
        /// Loaded in Display. It is null before then, so UpdateTracker and the export methods need
        /// Display to have run.
        /// </summary>
        private List<Employee> m_employees;
        private PayrollPreprocesser m_processor;
        private IEmployeeManager m_employeeManager;
        private IRosterExportManager m_rosterExportManager;
        private IAreaManager m_areaManager;
        private IRosterManager m_rosterManager;
        private IConfiguration m_config;
        /// <summary>
        /// The current channel. While it is None the tracker stays empty and Export does nothing.
        /// </summary>
        private RosterExportType m_exportType;
        private DateTime m_weekending;
        private Guid m_groupId;
        /// <summary>
        /// Re-entry counter. It is nonzero while Display, SetWeekendingDate or SetExportType runs,
        /// so the week and type setters ignore events the view raises when its own week or type is
        /// set.
        /// </summary>
        private int m_updating;
        private DateTime m_rosterCycleStart;
        private RosterCycle m_rosterCycle;
        /// <summary>
        /// Weekly roster status keyed by area id and rebuilt by UpdateWeeklyStatus. The current
        /// site's entry decides whether export is enabled and which area-limited employees are
        /// shown.
        /// </summary>
        private Dictionary<Guid, WeeklyRosterStatus> m_rosterStatusLookup;
        private SecurityManager m_securityManager;
        /// <summary>
        /// Which areas each area-limited employee may work in. Loaded in Display.
        /// </summary>
        private EmployeeAreaLookupDictionary m_employeeAreas;

        /// <summary>
        /// Every dependency is required and each one is checked in turn. The view is attached as
        /// soon as it passes its check.
        /// </summary>
        public RosterExportPresenter(IRosterExportView view
                                     , PayrollPreprocesser processor
                                     , IEmployeeManager employeeManager
                                     , IAreaManager areaManager
                                     , IRosterExportManager rosterExportManager
                                     , IRosterManager rosterManager
                                     , IConfiguration configuration
                                     , SecurityManager securityManager)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            m_config = configuration;

            if (view == null) throw new ArgumentNullException("view");
            m_view = view;
            m_view.AttachPresenter(this);

            if (processor == null) throw new ArgumentNullException("processor");
            m_processor = processor;


            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;


            if (rosterExportManager == null) throw new ArgumentNullException("rosterExportManager");
            m_rosterExportManager = rosterExportManager;

            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            m_rosterManager = rosterManager;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;
            
            // The group id is read once here and scopes every later manager call.
            m_groupId = m_config.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            m_venueName = areaManager.Retrieve(m_groupId).Description;
            m_rosterCycleStart = m_config.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate);
            m_rosterCycle = m_config.GetValue<RosterCycle>(SiteSettingConfigSwitches.RosterCycleId);
        }

        /// <summary>
        /// Rebuilds the status lookup for the week ending on weekending. Export is enabled only
        /// when the current site's status is Completed or TemplateDraft. weekStartDate is the
        /// roster cycle start computed from m_weekending, the configured cycle start date and the
        /// cycle id, plus 6 days.
        /// </summary>
        private void UpdateWeeklyStatus(DateTime weekending)
        {
            DateTime weekStartDate = DateUtilities.RosterCycleStartDate(m_weekending
                                                         , m_config.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate)
                                                         , (RosterCycle)m_config.GetInt(SiteSettingConfigSwitches.RosterCycleId)).AddDays(6);

            // A new dictionary on each call, so statuses never carry over between weeks or sites.
            // Add throws if m_siteList repeats an area id.
            m_rosterStatusLookup = new Dictionary<Guid, WeeklyRosterStatus>();
            foreach (Area area in m_siteList)
            {
                m_rosterStatusLookup.Add(area.Id, m_rosterManager.RetrieveRosterCycleStatus(m_groupId, m_site.Id, weekStartDate, weekending));
            }
            // Export stays disabled for every status other than the two cases below.
            m_view.IsExportEnabled = false;
            switch (m_rosterStatusLookup[m_site.Id])
            {
                case WeeklyRosterStatus.Completed:
                    m_view.IsExportEnabled = true;
                    break;
                case WeeklyRosterStatus.TemplateDraft:
                    m_view.IsExportEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Employees not limited by area are always shown. An area-limited employee is shown only
        /// when allowed in the current site and that site's weekly status is TemplateDraft or
        /// Completed. The lookup must contain m_site.Id, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private bool IsAvailableForSite(Employee employee)
        {
            if (!employee.LimitByArea)
            {
                return true;
            }
            else
            {
                if (m_employeeAreas.IsAvailableInArea(employee.Id, m_site.Id))
                {
                    var weeklyRosterStatus = m_rosterStatusLookup[m_site.Id];
                    if (weeklyRosterStatus == WeeklyRosterStatus.TemplateDraft
                        || weeklyRosterStatus == WeeklyRosterStatus.Completed) 
                        return true;
                }
                return false;

            }
            
        }

        /// <summary>
        /// showAll bypasses the check. Email requires CanReceiveEmail and Sms requires
        /// CanReceiveSms. Any other type, such as Web, passes.
        /// </summary>
        private static bool IsValidForExport(Employee employee, RosterExportType exportType, bool showAll)
        {
            if (showAll) return true;

            if (exportType == RosterExportType.Email)
                return
                    employee.CanReceiveEmail;
            else if (exportType == RosterExportType.Sms)
                return
                       employee.CanReceiveSms;

            return true;
        }

        /// <summary>
        /// Ignores null and a repeat selection of the current site, so the same site is not
        /// reloaded. m_site must already be set by Display.
        /// </summary>
        public void ChangeSite(Area site)
        {
            if (site != null && site.Id != m_site.Id)
            {
                SetToSite(site);
            }
        }
        /// <summary>
        /// Rebuilds the rows between BeginUpdate and EndUpdate. EndUpdate is in finally, so the
        /// view is released even if a manager call throws. With no channel selected the view is
        /// left empty. Each employee shown gets the status and message of their stored export for
        /// this week, group, site and type, or None with an empty message when there is no record.
        /// </summary>
        private void UpdateTracker()
        {
            m_view.BeginUpdate();
            try
            {
                m_view.Clear();

                if (m_exportType != RosterExportType.None)
                {
                    IEnumerable<RosterExport> rosterExports = m_rosterExportManager.RetrieveList(m_weekending, m_groupId, m_site.Id, m_exportType);

                    foreach (Employee employee in m_employees)
                    {
                        if (IsAvailableForSite(employee) && IsValidForExport(employee, m_exportType, m_showAll))
                        {
                            // Searches the list once per employee. If several exports share an
                            // employee id, the first one wins.
                            RosterExport rosterExport = rosterExports.FirstOrDefault(o => o.EmployeeId == employee.Id);

                            if (rosterExport != null)
                            {
                                m_view.AddRecord(employee, rosterExport.Status,rosterExport.StatusMessage);
                            }
                            else
                            {
                                m_view.AddRecord(employee, RosterExportStatus.None,string.Empty);
                            }
                        }

                    }
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public DayOfWeek StartDayOfWeek
        {
            get
            {
                // Read from configuration on every access, not cached.
                return m_config.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
            }
        }
        public Guid GroupId
        {
            get
            {
                return m_groupId;
            }
        }

        public void Dispose()
        {  
           m_view.Dispose();
        }

        /// <summary>
        /// Reloads the group's sites on each call and marks the one matching m_site. It also
        /// refreshes m_siteList for UpdateWeeklyStatus, so SetToSite must call it first.
        /// </summary>
        private void DisplaySites()
        {
            m_view.ClearSites();

            m_siteList = m_areaManager.RetrieveSiteList(m_groupId);

            foreach (Area site in m_siteList)
            {
                m_view.AddSite(site, site.Id == m_site.Id);
            }
        }

        /// <summary>
        /// The order matters. m_site must be set before DisplaySites marks the selection, and the
        /// site list and status lookup must exist before UpdateTracker filters by them. Export is
        /// disabled until UpdateWeeklyStatus turns it back on.
        /// </summary>
        private void SetToSite(Area site)
        {
            m_site = (Area)site.Clone();

            DisplaySites();

            m_view.IsExportEnabled = false;
            UpdateWeeklyStatus(m_weekending);

            m_view.SetWeekending(m_weekending);
            m_view.SetExportType(m_exportType);
            UpdateTracker();

        }
        /// <summary>
        /// Raises m_updating during setup, so week and type changes echoed by the view are ignored,
        /// and shows the view only after the counter drops back. The channel resets to None on
        /// every call, so the tracker starts empty until a channel is picked.
        /// </summary>
        public void Display(Area site, DateTime weekEnding)
        {
            m_updating++;
            try
            {
                m_exportType = RosterExportType.None;

                m_employees = new List<Employee>(
                    m_employeeManager.RetrieveList(
                        m_groupId, m_securityManager.UserToken.Id, false));

                m_employeeAreas = m_employeeManager.RetrieveEmployeeAreaLookup(m_groupId, false);

                // Execute is enabled only for users with ExportRoster access. This is checked once
                // per Display.
                m_view.IsExecuteEnabled = m_securityManager.HasAccessTo(SystemModuleType.ExportRoster);

                m_weekending = weekEnding;
                SetToSite(site);
            }
            finally
            {
                m_updating--;
            }
            m_view.Display();
        }

        /// <summary>
        /// Ignored while another update runs. The view's own echo of the new week is swallowed by
        /// the counter. Status is rebuilt before the tracker because IsAvailableForSite reads the
        /// new lookup.
        /// </summary>
        public void SetWeekendingDate(DateTime weekending)
        {
            if (m_updating == 0)
            {
                m_updating++;
                try
                {
                    m_weekending = weekending;
                    m_view.SetWeekending(weekending);
                    UpdateWeeklyStatus(weekending);
                    UpdateTracker();
                }
                finally
                {
                    m_updating--;
                }
            }
        }

        /// <summary>
        /// Ignored while another update runs. None disables export. Any other type rebuilds the
        /// status, which enables export only for Completed or TemplateDraft weeks.
        /// </summary>
        public void SetExportType(RosterExportType exportType)
        {
            if (m_updating == 0)
            {
                m_updating++;
                try
                {
                    m_exportType = exportType;
                    m_view.SetExportType(exportType);
                    UpdateTracker();

                    if (exportType == RosterExportType.None)
                        m_view.IsExportEnabled = false;
                    else
                        UpdateWeeklyStatus(m_weekending);
                }
                finally
                {
                    m_updating--;
                }
            }
        }
        public void ClearStatus(Guid employeeId)
        {
            SetStatus(employeeId, RosterExportStatus.None);
        }

        /// <summary>
        /// Replaces this employee's stored record for the current week, group, site and type. Any
        /// existing record is removed, and a new one is created only when status is not None, so
        /// None means no record is kept.
        /// </summary>
        public void SetStatus(Guid employeeId, RosterExportStatus status)
        {

            RosterExport rosterExport = new RosterExport();
            rosterExport.EmployeeId = employeeId;
            rosterExport.ExportType = m_exportType;
            rosterExport.GroupId = m_groupId;
            rosterExport.WeekendingDate = m_weekending;
            rosterExport.SiteId = m_site.Id;
            rosterExport.Status = status;

            m_rosterExportManager.Remove(rosterExport);
            if (status != RosterExportStatus.None)
            {
                m_rosterExportManager.Create(rosterExport);
            }
        }

        public void Refresh()
        {
            UpdateTracker();
        }

        public void ToggleShowAll()
        {
            m_showAll = !m_showAll;
            UpdateTracker();

        }
        /// <summary>
        /// Dispatches on the current channel. None does nothing.
        /// </summary>
        public void Export()
        {
            switch (m_exportType)
            {
                case RosterExportType.Email:
                    ExportToEmail();
                    break;
                case RosterExportType.Sms:
                    ExportToSMS();
                    break;
                case RosterExportType.Web:
                    ExportToWeb();
                    break;
            }


        }

        /// <summary>
        /// Picks the employees still due a roster: those with no record, or whose record is None,
        /// Unsent or Modified. Any other status leaves them out. Unlike UpdateTracker, no area or
        /// channel filter is applied.
        /// </summary>
        private IEnumerable<Guid> RetrieveValidEmployees()
        {
            List<Guid> validEmployees = new List<Guid>();

            IEnumerable<RosterExport> exports =
                m_rosterExportManager.RetrieveList(m_weekending, m_groupId, m_site.Id, m_exportType);

            foreach (var employee in m_employees)
            {
                RosterExport export = exports.FirstOrDefault(o => o.EmployeeId == employee.Id);

                if (export != null)
                {
                    switch (export.Status)
                    {
                        case RosterExportStatus.None:
                        case RosterExportStatus.Unsent:
                        case RosterExportStatus.Modified:
                            validEmployees.Add(export.EmployeeId);
                            break;
                    }
                }
                else
                {
                    validEmployees.Add(employee.Id);
                }

            }

            return validEmployees;
        }

        /// <summary>
        /// Calculates the roster container for the week and site, then has RosterExporter send to
        /// the selected employees. Employees the transport cannot send to, and who got no result,
        /// get an Unsent record so they appear in the tracker. All records are saved together and
        /// the tracker is refreshed.
        /// </summary>
        private void DoExport(ITransport transport, IFormatter formatter, RosterExportMode mode, bool splitOnWeekending)
        {
            var validEmployees = RetrieveValidEmployees();

            // Stops before any calculation when nobody is due, and tells the user instead.
            if (!validEmployees.Any())
            {
                m_view.DisplayInformation("No Records to Export", "Nothing to export");
                return;
            }
            
            // The container is calculated under the support user's id, not the signed-in user's.
            var container = IoC.Resolve<RosterCalculator>().CalculateContainer(SecurityUser.SupportUser.Id
                                                                               , m_weekending
                                                                               , m_groupId
                                                                               , CostType.Roster
                                                                               , m_site.Id);
            Workforce.LorlaTor.Services.Rosters.RosterExporter exporter = new Workforce.LorlaTor.Services.Rosters.RosterExporter(formatter, transport);

            exporter.AddValidEmployees(validEmployees);

            ICollection<RosterExport> results = new List<RosterExport>(exporter.Export(container, m_site.Id, m_site.Description, mode,splitOnWeekending));

            foreach (Employee employee in m_employees)
            {
                if (!transport.CanSend(employee))
                {
                    if (!results.Any(o => o.EmployeeId == employee.Id))
                    {
                        RosterExport export = new RosterExport();

                        export.EmployeeId = employee.Id;
                        export.WeekendingDate = m_weekending;
                        export.GroupId = m_groupId;
                        export.ExportType = m_exportType;
                        export.Status = RosterExportStatus.Unsent;
                        export.SiteId = m_site.Id;

                        results.Add(export);
                    }
                }
            }

            // Complete is the last step in the scope. If any Set throws, it is never reached and
            // the scope ends without completing.
            using (var scope = RENDALOR.Database.Core.TransactionScopeBuilder.CreateDefault())
            {
                foreach (RosterExport rosterExport in results)
                {
                    // Every result, including those returned by RosterExporter, is stamped with
                    // the current channel before it is saved.
                    rosterExport.ExportType = m_exportType;
                    m_rosterExportManager.Set(rosterExport);
                }
                scope.Complete();
            }

            UpdateTracker();
        }

        /// <summary>
        /// Uses the configured SMS provider, with a default of None. SmsEmailGateway selects the
        /// email gateway transport, and any other provider except None selects the SmsZenGlobal
        /// transport. With None, the user is asked to configure a provider and nothing is sent.
        /// </summary>
        private void ExportToSMS()
        {
            SmsProvider provider = m_config.GetValue<SmsProvider>(SiteSettingConfigSwitches.SmsProvider,SmsProvider.None); 
            if (provider != SmsProvider.None)
            {
                ITransport transport;

                if (provider == SmsProvider.SmsEmailGateway)
                {
                    transport = new SMSEmailGatewayTransport(m_config);
                }
                else
                {
                    transport = new SmsZenGlobalTransport(m_config);
                }

                DoExport(
                    transport,
                    new SmsTextFormatter(),
                    RosterExportMode.Composite, true);

               
            }

            else
            {
                m_view.DisplayInformation("Please configure an Sms provider in the site settings", "Configure Provider");
            }
        }

        /// <summary>
        /// Uses the standard HTML formatter in Single mode, without splitting on week ending.
        /// </summary>
        private void ExportToWeb()
        {

            DoExport(new GarlaZaWebExportTransport(m_config), new HtmlStandardFormatter(), RosterExportMode.Single, false);

        }

        /// <summary>
        /// Sends composite output made from both an HTML and a plain-text formatter, through an
        /// SMTP transport built from configuration.
        /// </summary>
        private void ExportToEmail()
        {
            CompositeFormatter formatter = new CompositeFormatter();

            formatter.AddFormatter(new EmailHtmlFormatter());
            formatter.AddFormatter(new EmailPlainTextFormatter());

            SmtpTransport transport = new SmtpTransport(m_config);

            DoExport(transport, formatter, RosterExportMode.Composite, false);
        }
    }
}

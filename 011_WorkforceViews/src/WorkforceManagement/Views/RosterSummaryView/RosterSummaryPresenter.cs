/*
 * Fills a roster summary view for one site and one week ending with the site list, active area and
 * employee counts, a weekly status line and the roster summary rows. The presenter attaches itself
 * to the view in the constructor and stays attached until Close. DisplayRoster is the single path
 * that redraws everything. ChangeSite, ChangeWeekending and Refresh store the site and week ending
 * in m_site and m_lastweekending and call it when a redraw is needed. Group, roster cycle and week
 * count are read from configuration on each call.
 */
using System;
using System.Linq;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using RENDALOR.Configuration;

namespace WorkforceManagement.Views.RosterSummaryView
{
    public class RosterSummaryPresenter : IDisposable
    {
        /// <summary>
        /// Stays empty until a site is chosen or AddSites picks the first one.
        /// </summary>
        private Guid m_site = Guid.Empty;
        private readonly IRosterSummaryView m_view;
        private readonly IRosterManager m_rosterManager;
        private readonly IAreaManager m_areaManager;
        private readonly IEmployeeManager m_employeeManager;
        private readonly IWeeklyStatusManager m_weeklyStatusManager;
        private readonly IConfiguration m_configuration;

        private DateTime m_lastweekending;

        public RosterSummaryPresenter(IRosterSummaryView view, IRosterManager rosterManager, IAreaManager areaManager, IEmployeeManager employeeManager, IWeeklyStatusManager weeklyStatusManager, IConfiguration configuration)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;

            if (areaManager == null)
                throw new ArgumentNullException("areaManager");

            m_areaManager = areaManager;
            // Switched off on the area manager before any query this presenter makes.
            m_areaManager.IsReadSiteTargetEnabled = false;

            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");

            m_employeeManager = employeeManager;

            if (weeklyStatusManager == null)
                throw new ArgumentNullException("weeklyStatusManager");

            m_weeklyStatusManager = weeklyStatusManager;

            if (rosterManager == null)
                throw new ArgumentNullException("rosterManager");

            m_rosterManager = rosterManager;

            if (configuration == null)
                throw new ArgumentNullException("configuration");

            m_configuration = configuration;

            m_view.AttachPresenter(this);
        }

        public DateTime Weekending
        {
            get { return m_lastweekending; }
        }

        private void AddSites()
        {
            var sites = m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));

            foreach (Area a in sites)
            {
                // When no site is chosen yet, the first site returned becomes current. Each site
                // is added with a flag that marks whether it is the current one.
                if (m_site == Guid.Empty)
                    m_site = a.Id;

                m_view.AddSite(a, (a.Id == m_site));
            }
        }

        private void DisplaySiteAreaCount()
        {
            var areas = m_areaManager.RetrieveHierachy(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
            // Active areas are counted two levels below the site, taking the active children of
            // each active child. For example, active children with 3 and 2 active children plus an
            // inactive one with 4 give 5; the count is 0 when the site is missing from the
            // hierarchy.
            var site = CollectionUtilities.Find(areas, o => o.Id == m_site);
            var areaCount = 0;

            if (site != null)
            {
                foreach (var area in site.Children.Where(o => o.IsActive))
                {
                    areaCount += area.Children.Where(o => o.IsActive).Count();
                }
            }

            m_view.ActiveAreaCount = areaCount;
        }

        private void DisplayEmployeeCount()
        {
            m_view.ActiveEmployeeCount = m_employeeManager.RetrieveActiveEmployeeCount(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
        }

        private void DisplayWeeklyStatus()
        {
            // Computes the start of the roster cycle for the week ending from the configured cycle
            // start date and cycle type, then moves it 6 days later before the status query.
            DateTime startDate = DateUtilities.RosterCycleStartDate(
                m_lastweekending, 
                m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate),
                (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId)).AddDays(6);

            WeeklyRosterStatus status = m_rosterManager.RetrieveRosterCycleStatus(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), 
                m_site, startDate, m_lastweekending);

            // Statuses not listed here leave WeeklyStatus as it was.
            switch (status)
            {
                case WeeklyRosterStatus.RosterNotCreated:
                    m_view.WeeklyStatus = "No Schedules/Rosters created!";
                    break;

                case WeeklyRosterStatus.BeingScheduled:
                    m_view.WeeklyStatus = "Being Scheduled";
                    break;

                case WeeklyRosterStatus.BeingWorked:
                    m_view.WeeklyStatus = "Being Worked";
                    break;

                case WeeklyRosterStatus.Completed:
                    var weeklyStatus = m_weeklyStatusManager.Retrieve(m_lastweekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
                    m_view.WeeklyStatus = "Rosters Completed";

                    // A completed roster is refined by the week's status record; with no record,
                    // or with an unlisted code, it stays "Rosters Completed".
                    if (weeklyStatus != null)
                    {
                        switch (weeklyStatus.WeeklyStatusCode)
                        {
                            case WeeklyStatusCode.BeingProcessed:
                                m_view.WeeklyStatus = "Rosters Completed, Payroll Activity being processed";
                                break;

                            case WeeklyStatusCode.PayrollFinalised:
                                m_view.WeeklyStatus = "Rosters Completed, Week Finalised";
                                break;

                            case WeeklyStatusCode.SentToPayroll:
                                m_view.WeeklyStatus = "Rosters Completed, Sent to Payroll";
                                break;
                        }
                    }

                    break;
            }
        }

        public void ChangeSite(Area area)
        {
            if (area != null)
            {
                // A null area or the current site changes nothing; otherwise the view is redrawn
                // for the stored week ending.
                if (area.Id != m_site)
                {
                    m_site = area.Id;
                    DisplayRoster(m_site, m_lastweekending);
                }
            }
        }

        public void ChangeWeekending(DateTime weekending)
        {
            if (m_lastweekending != weekending)
            {
                m_lastweekending = weekending;

                // With no site chosen yet, the new date is only stored and used by the first
                // DisplayRoster call.
                if (m_site != Guid.Empty)
                {
                    DisplayRoster(m_site, weekending);    
                }
            }
        }

        public void DisplayRoster(Guid siteId, DateTime weekending)
        {
            m_lastweekending = weekending;
            m_site = siteId;
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            // One summary week and roster cycle 0 are passed as the fallbacks when the settings
            // are absent.
            int rosterSummaryWeeks = m_configuration.GetInt(SiteSettingConfigSwitches.RosterSummaryWeeks, 1);
            var rosterCycle = (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);
            // BeginUpdate is paired with EndUpdate in the finally block, so the view leaves update
            // mode even when a query throws.
            m_view.BeginUpdate();

            try
            {
                m_view.Clear();
                m_view.Setup(weekending, rosterCycle, rosterSummaryWeeks);
                // AddSites runs before the counts and the status because it may replace an empty
                // m_site with the first site's Id, which all later steps use.
                AddSites();
                DisplaySiteAreaCount();
                DisplayEmployeeCount();
                DisplayWeeklyStatus();

                // The site is looked up by Id because RetrieveRosterSummary takes the Area, not
                // its Id.
                var site = m_areaManager.RetrieveSite(m_site);
                m_view.AddRosterSummary(m_rosterManager.RetrieveRosterSummary(site, groupId, weekending, rosterSummaryWeeks));
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void Refresh()
        {
            // Redraws with the stored site and week ending.
            DisplayRoster(m_site, m_lastweekending);
        }

        public IRosterSummaryView view
        {
            get { return m_view; }
        }

        public void Close()
        {
            // Clears the view's Parent and detaches the presenter; disposing the view is left to
            // Dispose.
            m_view.Parent = null;
            m_view.RemovePresenter();
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

/*
 * Drives a dialog that pairs each site in the configured group with daily and hourly revenue
 * forecast configurations and a revenue stream. Display attaches the presenter to the view, fills
 * the config lists and the site mappings, and then shows the view. Only when the view's Display
 * returns true are the selected mappings copied, given default revenue streams where they have
 * none, and returned. While the view is shown it can call SetDailyConfig, SetHourlyConfig and
 * SetRevenueStream, and the first two save the change through the forecast manager at once. The
 * presenter is detached in a finally block, so the view never keeps it after Display ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{

    public
        class RevenueForecastSitePresenter : IDisposable
    {
        /// <summary>
        /// Its Id limits the site mappings that AddSites loads.
        /// </summary>
        private SecurityUser m_user;

        private IRevenueForecastSiteView m_view;
        private IConfiguration m_configuration;
        private IRevenueForecastManager m_forecastManager;
        private IRevenueStreamManager m_revenueStreamManager;

        /// <summary>
        /// Reads the group id from configuration on each call, then adds every mapping returned for
        /// this user and group to the view, passing true only for the mapping whose site id equals
        /// currentSiteId.
        /// </summary>
        private void AddSites(Guid currentSiteId)
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            IEnumerable<RevenueForecastSiteMapping> mappings = m_forecastManager.RetrieveSiteConfigurationList(m_user.Id, groupId);

            foreach (RevenueForecastSiteMapping mapping in mappings)
            {
                m_view.AddSiteMapping(mapping, mapping.Site.Id == currentSiteId);
            }
        }

        /// <summary>
        /// Fills the daily list, and the hourly list only when the GarlaZaIntegration switch is on
        /// (default false). Each list gets a "&lt;None&gt;" entry at index 0, so it is the first
        /// choice. The entry is inserted into a new List built from the manager's sequence, not
        /// into that sequence itself. Refresh calls this again to reload both lists.
        /// </summary>
        private void AddForecastConfig()
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            List<RevenueForecastDailyConfig> dailyConfigList = new List<RevenueForecastDailyConfig>(m_forecastManager.RetrieveDailyList(groupId));
            dailyConfigList.Insert(0, new RevenueForecastDailyConfig("<None>"));
            m_view.SetDailyForecastConfigList(dailyConfigList);

            if (m_configuration.GetBoolean(SiteSettingConfigSwitches.GarlaZaIntegration, false))
            {
                List<RevenueForecastHourlyConfig> hourlyConfigList = new List<RevenueForecastHourlyConfig>(m_forecastManager.RetrieveHourlyList(groupId));
                hourlyConfigList.Insert(0, new RevenueForecastHourlyConfig("<None>"));
                m_view.SetHourlyForecastConfigList(hourlyConfigList);
            }
        }

        /// <summary>
        /// A null config leaves the mapping and the stored data unchanged. Otherwise the mapping
        /// gets config.Clone(), and the site is saved with the new hourly id and the mapping's
        /// current daily id.
        /// </summary>
        public void SetHourlyConfig(RevenueForecastSiteMapping mapping, RevenueForecastHourlyConfig config)
        {
            if (config != null)
            {
                mapping.HourlyConfig = (RevenueForecastHourlyConfig)config.Clone();
                m_forecastManager.SetMapping(mapping.Site.Id, config.Id, mapping.DailyConfig.Id);
            }
        }

        /// <summary>
        /// This mirrors SetHourlyConfig: it saves the new daily id together with the mapping's
        /// current hourly id. A null config does nothing.
        /// </summary>
        public void SetDailyConfig(RevenueForecastSiteMapping mapping, RevenueForecastDailyConfig config)
        {
            if (config != null)
            {
                mapping.DailyConfig = (RevenueForecastDailyConfig)config.Clone();
                m_forecastManager.SetMapping(mapping.Site.Id, mapping.HourlyConfig.Id, config.Id);
            }
        }

        /// <summary>
        /// Replaces the mapping's streams with this one stream. A stream with an empty id clears
        /// the streams and adds nothing, and null changes nothing. Unlike the config setters, this
        /// method only updates the mapping held in memory.
        /// </summary>
        public void SetRevenueStream(RevenueForecastSiteMapping mapping, RevenueStream revenueStream)
        {
            if (revenueStream != null)
            {
                mapping.ClearRevenueStreams();
                if (revenueStream.Id != Guid.Empty) mapping.AddRevenueStream(revenueStream);

            }

        }

        /// <summary>
        /// Each mapping that has no streams gets every stream from ValidRevenueStreams for its
        /// site. Mappings that already have streams keep them.
        /// </summary>
        private void LoadRevenueStreams(List<RevenueForecastSiteMapping> mappings)
        {
            foreach (RevenueForecastSiteMapping mapping in mappings)
            {
                if (!mapping.RevenueStreams.Any())
                {
                    mapping.AddRevenueStream(ValidRevenueStreams(mapping.Site.Id));
                }

            }
        }

        /// <summary>
        /// Takes the site's stream tree two levels down. The root's children are treated as groups
        /// and sorted by Description, and each group's children are added in their own order. For
        /// example, groups "Food" and "Bar" yield Bar's streams first, then Food's. Nodes directly
        /// under the root, or deeper than grandchildren, are not returned.
        /// </summary>
        public IEnumerable<RevenueStream> ValidRevenueStreams(Guid siteId)
        {
            List<RevenueStream> streams = new List<RevenueStream>();

            RevenueStream rootStream = m_revenueStreamManager.RetrieveRevenueStreamList(siteId);

            var groups = rootStream.Children.AsEnumerable().OrderBy(o => o.Description);

            foreach (RevenueStream group in groups)
            {
                foreach (var stream in group.Children)
                {
                    streams.Add(stream);
                }
            }
            return streams;
        }
        public RevenueForecastSitePresenter(IRevenueForecastSiteView forecastView, SecurityUser user, IConfiguration configuration, IRevenueForecastManager forecastManager, IRevenueStreamManager revenueStreamManager)
        {
            m_view = forecastView;
            m_configuration = configuration;
            m_forecastManager = forecastManager;
            m_revenueStreamManager = revenueStreamManager;
            m_user = user;
        }

        public IEnumerable<RevenueForecastSiteMapping> Display(Guid currentSiteId)
        {
            m_view.AttachPresenter(this);

            try
            {
                AddForecastConfig();
                AddSites(currentSiteId);
                // Uses the same switch and default as the hourly list in AddForecastConfig.
                m_view.IsSolvevioIntegrated = m_configuration.GetBoolean(SiteSettingConfigSwitches.GarlaZaIntegration, false);
                if (m_view.Display())
                {
                    // Builds a new list from the view's selection. LoadRevenueStreams then changes
                    // the mapping objects held in that list.
                    List<RevenueForecastSiteMapping> mappings = new List<RevenueForecastSiteMapping>(m_view.SelectedMapping);
                    LoadRevenueStreams(mappings);

                    return mappings;
                }
                // When the view returns false, the caller gets an empty list rather than null.
                return new List<RevenueForecastSiteMapping>();
            }
            finally
            {
                m_view.RemovePresenter();
            }

        }

        /// <summary>
        /// Reloads only the config lists. Site mappings are not added again.
        /// </summary>
        public void Refresh()
        {
            AddForecastConfig();
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

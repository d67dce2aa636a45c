/*
 * Loads the group's daily forecast templates, and the hourly ones when the integration switch is
 * on, into a view. It sets which edit, add and delete actions the user may use, and reloads the
 * lists after each delete. Display fixes the group id before Refresh reads it, and the view is
 * attached to the presenter only while it is shown.
 */
using System;
using System.Collections.Generic;
using RENDALOR.Configuration;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class RevenueForecastConfigEditorPresenter : IDisposable
    {
        private IRevenueForecastConfigEditorView m_view;
        private IConfiguration m_configuration;
        private IRevenueForecastManager m_revenueForecastManager;
        private SecurityManager m_securityManager;
        /// <summary>
        /// Set in Display and read by DisplayHourly and DisplayDaily, so a Refresh before Display
        /// queries with Guid.Empty.
        /// </summary>
        private Guid m_groupId;

        public RevenueForecastConfigEditorPresenter( IRevenueForecastConfigEditorView view, SecurityManager securityManager,
            IConfiguration configuration, IRevenueForecastManager revenueForecastManager)
        {
            m_view = view;
            m_configuration = configuration;
            m_revenueForecastManager = revenueForecastManager;
            m_securityManager = securityManager;
        }

        private void DisplayHourly()
        {
            IEnumerable<RevenueForecastHourlyConfig> configList = m_revenueForecastManager.RetrieveHourlyList( m_groupId );
            foreach ( RevenueForecastHourlyConfig forecastConfig in configList )
                m_view.AddHourlyTemplate( forecastConfig );
        }

        private void DisplayDaily()
        {
            IEnumerable<RevenueForecastDailyConfig> configList = m_revenueForecastManager.RetrieveDailyList( m_groupId );
            foreach (RevenueForecastDailyConfig forecastConfig in configList)
                m_view.AddDailyTemplate( forecastConfig );
        }

        /// <summary>
        /// Refresh the Revenue List.
        /// </summary>
        public void Refresh()
        {
            // Clearing first stops repeated refreshes from listing templates twice.
            m_view.Clear();

            // Hourly templates show only when the integration switch is on; an unset switch counts
            // as off.
            if ( m_configuration.GetBoolean( SiteSettingConfigSwitches.GarlaZaIntegration, false ) )
            {
                DisplayHourly();
            }
  
            DisplayDaily();
        }

        public void Display()
        {
            m_view.AttachPresenter( this );
            try
            {
                // Read before Refresh, which loads templates for this group.
                m_groupId = m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId );

                // Each action has its own access check, so a user may be able to add templates but
                // not delete them.
                m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.RevenueForecastConfigEdit);
                m_view.IsDeleteEnabled = m_securityManager.HasAccessTo(SecurityFlag.RevenueForecastConfigDelete);
                m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.RevenueForecastConfigAdd);

                Refresh();

                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// Null is ignored; after a delete, both lists are reloaded so the view matches storage.
        /// </summary>
        public void Remove(RevenueForecastDailyConfig config)
        {
            if ( config != null )
            {
                m_revenueForecastManager.Delete( config );
                Refresh();
            }
        }

        public void Remove( RevenueForecastHourlyConfig config )
        {
            if ( config != null )
            {
                m_revenueForecastManager.Delete( config );
                Refresh();
            }
        }

        /// <summary>
        /// Disposing the presenter disposes the view it was given.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

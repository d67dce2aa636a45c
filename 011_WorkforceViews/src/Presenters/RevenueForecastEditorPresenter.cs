/*
 * Runs a forecast-template dialog to create a new template or to edit an existing daily or hourly
 * one, then saves the result under the configured group. Each entry point attaches itself to the
 * view, shows it, saves only when Display returns true, and detaches in finally. SaveDaily and
 * SaveHourly choose between create and update by whether the template already has an id.
 */
using System;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;

namespace Workforce.Views.Presenters
{
    public class RevenueForecastEditorPresenter : IDisposable
    {
        private IRevenueForecastEditorView m_view;
        private IConfiguration m_configuration;
        private IRevenueForecastManager m_revenueforecastManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view"></param>
        /// <param name="revenueForecastManager"></param>
        public RevenueForecastEditorPresenter( IRevenueForecastEditorView view, IRevenueForecastManager revenueForecastManager, IConfiguration siteSettings )
        {
            // Arguments are checked in reverse order of the parameter list; any null stops
            // construction.
            if ( siteSettings == null )
                throw new ArgumentNullException( "siteSettings" );
            m_configuration = siteSettings;

            if ( revenueForecastManager == null )
                throw new ArgumentNullException( "revenueForecastManager" );
            m_revenueforecastManager = revenueForecastManager;
            
            if ( view == null )
                throw new ArgumentNullException( "view" );
            m_view = view;
        }

        /// <summary>
        /// Read from configuration on every access, so a changed setting shows without recreating
        /// the presenter.
        /// </summary>
        public DayOfWeek StartDayOfWeek { get { return m_configuration.GetValue<DayOfWeek>( SiteSettingConfigSwitches.StartDayOfWeek ); } }

        /// <summary>
        /// Create a new revenue forecast.
        /// </summary>
        public void Create()
        {
            m_view.AttachPresenter( this );
            try
            {
                // The view learns whether the integration switch is on before it is shown; an
                // unset switch counts as off.
                m_view.IsSolvevioIntegrated = m_configuration.GetBoolean( SiteSettingConfigSwitches.GarlaZaIntegration, false );
                // A false result means the dialog was dismissed, and nothing is saved.
                if ( m_view.Display() )
                {
                    // Which template is saved depends on whether the view was showing the daily or
                    // the hourly one when it closed.
                    if ( m_view.IsDailyDisplayed )
                    {
                        SaveDaily( m_view.DailyConfig );
                    }
                    else
                    {
                        SaveHourly( m_view.HourlyConfig );
                    }
                }
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void Update( RevenueForecastDailyConfig config )
        {
            m_view.AttachPresenter( this );
            try
            {
                m_view.IsSolvevioIntegrated = m_configuration.GetBoolean( SiteSettingConfigSwitches.GarlaZaIntegration, false );
                // The existing template is handed to the view for editing, and the view's
                // DailyConfig is what gets saved.
                m_view.DailyConfig = config;

                if ( m_view.Display() )
                {
                    SaveDaily( m_view.DailyConfig );
                }
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void Update( RevenueForecastHourlyConfig config )
        {
            // With the integration switch off, editing an hourly template shows no dialog and
            // saves nothing.
            if ( m_configuration.GetBoolean( SiteSettingConfigSwitches.GarlaZaIntegration, false ) )
            {
                m_view.AttachPresenter( this );
                try
                {
                    m_view.IsSolvevioIntegrated = true;
                    m_view.HourlyConfig = config;

                    if ( m_view.Display() )
                    {
                        SaveHourly( m_view.HourlyConfig );
                    }
                }
                finally
                {
                    m_view.RemovePresenter();
                }
            }
        }

        /// <summary>
        /// Save an hourly revenue forecast configuration.
        /// </summary>
        /// <param name="config"></param>
        private void SaveHourly( RevenueForecastHourlyConfig config )
        {
            // The group id is always overwritten from configuration, so a template is saved under
            // the current group.
            config.GroupId = m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId );

            // Guid.Empty marks a template that was never saved; any other id updates the stored
            // one.
            if ( config.Id == Guid.Empty ) // New
                m_revenueforecastManager.Create( config );
            else
                m_revenueforecastManager.Update( config.Id, config );
        }

        /// <summary>
        /// Save a daily revenue forecast configuration.
        /// </summary>
        /// <param name="config"></param>
        private void SaveDaily( RevenueForecastDailyConfig config )
        {
            // Same create-or-update rule as SaveHourly, applied to daily templates.
            config.GroupId = m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId );

            if ( config.Id == Guid.Empty ) // New
                m_revenueforecastManager.Create( config );
            else
                m_revenueforecastManager.Update( config.Id, config );
        }

        public void Dispose()
        {
            // Disposing the presenter disposes the view it was given.
            m_view.Dispose();
        }
    }
}

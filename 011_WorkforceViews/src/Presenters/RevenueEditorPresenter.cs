/*
 * Drives a weekly revenue editing screen for one site and one week-ending date. DoDisplay rebuilds
 * everything: it lists the group's sites, builds one row per child revenue stream per working day
 * (reusing stored revenue or creating blank rows), and places each row in a per-stream total, a
 * per-weekday total and a grand total that all share the same Revenue objects. Edits, even spreads
 * and forecasts change those shared objects, so redrawing the total rows shows new sums without
 * any recalculation here, and RecordModified queues changed rows for Save, which writes them
 * inside one transaction. DoDisplay must run before any edit call, because m_grandTotal and the
 * stream totals exist only after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Transactions;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.RevenueEntryEditor;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Services.Rosters;
using RENDALOR.Security;
using RENDALOR.Database.Core;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Display attaches this presenter to the view for the dialog's lifetime; ChangeSite,
    /// ChangeWeekending and Refresh reload data, while the edit and spread methods work only on
    /// rows already loaded.
    /// </summary>
    public class RevenueEditorPresenter : IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Selected site; Guid.Empty until Display or ChangeSite sets it, and DoDisplay then falls
        /// back to the first site in the list.
        /// </summary>
        private Guid m_currentSiteId;
        /// <summary>
        /// Week-ending date; the editor covers it and the six days before it. Starting at MinValue
        /// means the first ChangeWeekending with any real date reloads.
        /// </summary>
        private DateTime m_currentDateTime = DateTime.MinValue;
        private IRevenueEditorView m_view;
        private IAreaManager m_areaManager;
        private IRevenueManager m_revenueManager;
        private IHourlyRevenueManager m_hourlyRevenueManager;
        private ISiteTargetReader m_siteTargetReader;
        private IRevenueStreamManager m_revenueStreamManager;
        /// <summary>
        /// Together with m_filterDayOfWeek this decides IsVisible; both setters refilter the view
        /// when their value changes.
        /// </summary>
        private bool m_dayOfWeekFilterEnabled = false;
        private DayOfWeek m_filterDayOfWeek;
        /// <summary>
        /// Child streams shown in the current load; cleared and refilled by DoDisplay.
        /// </summary>
        private Collection<RevenueStream> m_displayedRevenueStreams = new Collection<RevenueStream>();
        /// <summary>
        /// Rows changed since the last load, save, forecast or cancel; Save writes exactly these, and
        /// RecordModified keeps each row object in the list once.
        /// </summary>
        private List<Revenue> m_updatedRevenue = new List<Revenue>();
        /// <summary>
        /// Per-stream totals keyed by child stream id; only streams built by the last DoDisplay are
        /// present.
        /// </summary>
        private Dictionary<Guid, RevenueTotal> m_revenueTotal = new Dictionary<Guid, RevenueTotal>();
        /// <summary>
        /// Indexed by (int)DayOfWeek, so index 0 is Sunday and 6 is Saturday; all seven entries
        /// always exist, including days the site is closed.
        /// </summary>
        private RevenueTotal[] m_dayTotals = new RevenueTotal[7];
        /// <summary>
        /// Null until the first DoDisplay; afterwards it holds every loaded row, and its
        /// RevenueStream stays Guid.Empty.
        /// </summary>
        private RevenueTotal m_grandTotal;
        private IConfiguration m_configuration;
        private SecurityManager m_securityManager;
        private RevenueForecaster m_forecaster;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view"></param>
        /// <param name="revenueManager"></param>
        /// <param name="areaManager"></param>
        /// <param name="siteTargetReader"></param>
        /// <param name="revenueStreamManager"></param>
        public RevenueEditorPresenter( IRevenueEditorView view, IRevenueManager revenueManager, IHourlyRevenueManager hourlyRevenueManager, IAreaManager areaManager, ISiteTargetReader siteTargetReader, IRevenueStreamManager revenueStreamManager, IConfiguration configuration, SecurityManager securityManager, RevenueForecaster forecaster )
        {
            // Every dependency is required; a null argument stops construction before the day
            // totals are built.
            if ( view == null )
                throw new ArgumentNullException( "view" );
            m_view = view;

            if ( revenueManager == null )
                throw new ArgumentNullException( "revenueManager" );
            m_revenueManager = revenueManager;

            if ( areaManager == null )
                throw new ArgumentNullException( "areaManager" );
            m_areaManager = areaManager;

            if ( siteTargetReader == null )
                throw new ArgumentNullException( "siteTargetReader" );
            m_siteTargetReader = siteTargetReader;

            if ( revenueStreamManager == null )
                throw new ArgumentNullException( "revenuStreamManager" );
            m_revenueStreamManager = revenueStreamManager;
            
            if ( configuration == null )
                throw new ArgumentNullException( "configuration" );
            m_configuration = configuration;

            if ( securityManager == null )
                throw new ArgumentNullException( "securityManager" );
            m_securityManager = securityManager;

            if ( forecaster == null )
                throw new ArgumentNullException( "forecaster" );
            m_forecaster = forecaster;

            if ( hourlyRevenueManager == null )
                throw new ArgumentNullException( "hourlyRevenueManager" );
            m_hourlyRevenueManager = hourlyRevenueManager;

            // Fills all seven day totals so m_dayTotals can be indexed by any weekday even before
            // the first load.
            InitDayTotals();
        }

        /// <summary>
        /// Create and initialise the RevenueTotals objects for each DayOfWeek value.
        /// </summary>
        private void InitDayTotals()
        {
            // 0 to 6 matches the integer values of DayOfWeek, Sunday to Saturday.
            for ( int dayIndex = 0; dayIndex <= 6; dayIndex++ )
            {
                m_dayTotals[dayIndex] = new RevenueTotal() { DayOfWeek = (DayOfWeek)dayIndex };
            }
        }

        #region Properties

        /// <summary>
        ///  Read only access to the site identifier.
        /// </summary>
        public Guid SiteId
        {
            get { return m_currentSiteId; }
        }

        #endregion

        /// <summary>
        /// Return whether a record for the specified day of week is to be displayed or not, 
        /// based on the active filtering state.
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns></returns>
        public bool IsVisible( DayOfWeek? dayOfWeek )
        {
            // With the filter on, a null day is hidden: stream totals and the grand total never
            // set DayOfWeek, so only the chosen weekday's rows and its day total stay visible.
            if ( m_dayOfWeekFilterEnabled )
            {
                // Only return records whose day of week matches the current filter
                // and where the specified day of week is supplied.
                return dayOfWeek.HasValue && m_filterDayOfWeek == dayOfWeek.Value;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Update the view's state with changes to the revenue record.
        /// Update the day totals for the sale day and the revenue stream group.
        /// Update the grand total at the view.
        /// </summary>
        /// <param name="revenue"></param>
        public void UpdateRevenue( Revenue revenue )
        {
            // Queues the row first, so the save flag and the row's membership in the grand and day
            // totals are settled before the totals are redrawn.
            RecordModified(revenue);

            // Update the display with changed value.
            m_view.UpdateRevenue( revenue );

            // Update the totals
            RevenueTotal revenueTotal = m_revenueTotal[revenue.RevenueStream.Id];
            // The dictionary indexer above requires the row's stream to have been loaded by
            // DoDisplay; the day total redrawn is the one for the row's weekday, e.g. a Tuesday
            // row refreshes m_dayTotals[2].
            if ( revenueTotal != null )
            {
                m_view.UpdateRevenueTotal( revenueTotal );

                RevenueTotal dayTotal = m_dayTotals[(int)revenue.RevenueDate.DayOfWeek];
                m_view.UpdateRevenueTotal( dayTotal );
            }

            // Update the grand total.
            if ( m_grandTotal != null )
            {
                // The grand total sums every loaded row, so it is redrawn after any single change.
                m_view.UpdateRevenueTotal( m_grandTotal );
            }
        }

        /// <summary>
        /// Record the modified revenue within the Revenue groups.
        /// </summary>
        /// <param name="revenue"></param>
        private void RecordModified( Revenue revenue )
        {
            // The same row object edited twice is queued once, and only the first edit sets
            // RequiresSave on the view.
            if ( !m_updatedRevenue.Contains( revenue ) )
            {
                m_updatedRevenue.Add( revenue );
                m_view.RequiresSave = true;
            }
            // Rows loaded by DoDisplay are already in these totals; the checks stop a row from
            // being added twice, which would double its amount in the sums.
            if ( !m_grandTotal.Revenue.Contains( revenue ) )
            {
                m_grandTotal.Revenue.Add( revenue );
            }
            RevenueTotal dayTotal = m_dayTotals[(int)revenue.RevenueDate.DayOfWeek];
            if ( !dayTotal.Revenue.Contains( revenue ) )
            {
                dayTotal.Revenue.Add( revenue );
            }
        }

        /// <summary>
        /// Return the revenue totals for the specified revenue stream.
        /// </summary>
        /// <param name="revenueStream"></param>
        /// <returns></returns>
        private RevenueTotal GetRevenueTotal( Guid revenueStream )
        {
            // Returns null instead of throwing for an unknown stream, so the spread methods ignore
            // ids that were not loaded for this site and week.
            if ( m_revenueTotal.ContainsKey( revenueStream ) )
                return m_revenueTotal[revenueStream];
            return null;
        }

        /// <summary>
        /// Calculate the revenue distribution for a revenue stream group, from the total amount, 
        /// based on the number of days the site is open for.
        /// </summary>
        /// <param name="revenueStream"></param>
        /// <param name="totalAmount"></param>
        public void CalculateEstimatedRevenuePerDayFromTotal( Guid revenueStream, decimal totalAmount )
        {
            // Spreads a weekly figure evenly over the stream's working-day rows: with five working
            // days, 1000 becomes 200 on each row. Every row is then tagged, queued for saving and
            // redrawn along with its day total.
            RevenueTotal revenueTotal = GetRevenueTotal(revenueStream);
            if ( revenueTotal != null )
            {
                revenueTotal.CalculateEstimatedRevenuePerDayFromTotal( totalAmount );

                foreach ( Revenue revenue in revenueTotal.Revenue )
                {
                    // Overwrites any earlier system comment, such as a forecast template's
                    // description set by UpdateView.
                    revenue.SystemComments = "Fixed Weekly Amount";
                    RecordModified( revenue );

                    // Update it on the ListView
                    m_view.UpdateRevenue( revenue );

                    RevenueTotal dayTotal = m_dayTotals[(int)revenue.RevenueDate.DayOfWeek];
                    m_view.UpdateRevenueTotal( dayTotal );
                }

                if ( m_grandTotal != null )
                {
                    m_view.UpdateRevenueTotal( m_grandTotal );
                }
            }
        }

        /// <summary>
        /// Calculate the revenue distribution for a revenue stream group, from the total amount, 
        /// based on the number of days the site is open for.
        /// </summary>
        /// <param name="revenueStream"></param>
        /// <param name="totalAmount"></param>
        public void CalculateActualRevenuePerDayFromTotal( Guid revenueStream, decimal totalAmount )
        {
            // Same flow as the estimated spread, but it writes ActualRevenueAmount and leaves the
            // estimates untouched.
            RevenueTotal revenueTotal = GetRevenueTotal(revenueStream);
            if ( revenueTotal != null )
            {
                revenueTotal.CalculateActualRevenuePerDayFromTotal( totalAmount );

                foreach ( Revenue revenue in revenueTotal.Revenue )
                {
                    revenue.SystemComments = "Fixed Weekly Amount";
                    RecordModified( revenue );

                    // Update it on the ListView
                    m_view.UpdateRevenue( revenue );

                    RevenueTotal dayTotal = m_dayTotals[(int)revenue.RevenueDate.DayOfWeek];
                    m_view.UpdateRevenueTotal( dayTotal );
                }

                if ( m_grandTotal != null )
                {
                    m_view.UpdateRevenueTotal( m_grandTotal );
                }
            }
        }

        /// <summary>
        /// Filter the list.
        /// </summary>
        private void Filter()
        {
            // The finally block makes sure EndUpdate runs even if the view's Filter throws.
            this.m_view.BeginUpdate();
            try
            {
                m_view.Filter();
            }
            finally
            {
                this.m_view.EndUpdate();
            }
        }

        public bool IsDayOfWeekFilteringEnabled
        {
            get { return m_dayOfWeekFilterEnabled; }
            set
            {
                // Refilters only on a real change, so assigning the current value does no work.
                if ( m_dayOfWeekFilterEnabled != value )
                {
                    m_dayOfWeekFilterEnabled = value;
                    Filter();
                }
            }
        }

        public DayOfWeek DayOfWeekFilter
        {
            get { return m_filterDayOfWeek; }
            set
            {
                // Changing the day while filtering is off still refilters, although IsVisible
                // ignores the day then.
                if ( m_filterDayOfWeek != value )
                {
                    m_filterDayOfWeek = value;
                    Filter();
                }
            }
        }

        /// <summary>
        /// When a different site is selected, update the revenue listview
        /// </summary>
        /// <param name="siteId"></param>
        public void ChangeSite( Guid siteId )
        {
            // Guid.Empty and the site already selected are ignored, so reselecting the current
            // site does not reload and rebuild the rows.
            if ( ( siteId != m_currentSiteId ) && ( siteId != Guid.Empty ) )
            {
                m_currentSiteId = siteId;
                DoDisplay();
            }
        }

        /// <summary>
        /// Change the weekending date.
        /// </summary>
        /// <param name="weekending"></param>
        public void ChangeWeekending( DateTime weekending )
        {
            // Reloads only when the date actually changes.
            if ( weekending != m_currentDateTime )
            {
                m_currentDateTime = weekending;

                DoDisplay();
            }
        }

        /// <summary>
        /// Refresh the Revenue List.
        /// </summary>
        public void Refresh()
        {
            // Reloads unconditionally, unlike ChangeSite and ChangeWeekending.
            DoDisplay();
        }

        /// <summary>
        /// Display the revenue values for the currently selected site and weekending.
        /// </summary>
        private void DoDisplay()
        {
            // The whole rebuild runs between BeginUpdate and EndUpdate; the finally block ends the
            // update even if a service call throws part way.
            m_view.BeginUpdate();
            try
            {
                // Editing and import depend on the same access check; import also needs both
                // configuration switches to be on.
                m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.RevenueEntryEdit);
                m_view.IsRevenueImportEnabled = m_securityManager.HasAccessTo( SecurityFlag.RevenueEntryEdit ) && 
                    m_configuration.GetBoolean( SiteSettingConfigSwitches.GarlaZaIntegration ) &&
                    m_configuration.GetBoolean( SiteSettingConfigSwitches.GarlaZaManualRevenueLoad );
                // Resets the view's flag and drops the pending list m_updatedRevenue, whose rows
                // belong to the previous load.
                m_updatedRevenue.Clear();
                m_view.RequiresSave = false;

                //Rebuild the layout of the listview if we change sites as different sites will have
                //different profit centres setup
                m_displayedRevenueStreams.Clear();
                // Everything from the previous load is discarded (view rows, displayed streams,
                // day totals, stream totals and the grand total), because another site may have
                // different streams and working days.
                m_view.Clear();

                //Rebuild the days -- because we have changed sites
                //we now need to make sure to only display revenue streams to the valid
                //number of working days
                InitDayTotals();

                //Rebuild the totals -- because we have changed sites
                //we now need to make sure to only display revenue streams to the valid
                //number of working days
                this.m_revenueTotal.Clear();

                // A new grand total with an empty stream id collects every row added below.
                m_grandTotal = new RevenueTotal();
                m_grandTotal.RevenueStream = Guid.Empty;

                //First add the sites to the drop down
                Collection<Area> sites = m_areaManager.RetrieveSiteList( m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ) );
                // When no site is selected yet, the first site returned becomes the current one
                // and is marked selected in the list.
                foreach ( Area site in sites )
                {
                    if ( m_currentSiteId == Guid.Empty )
                        m_currentSiteId = site.Id;
                    m_view.AddSite( site, site.Id == m_currentSiteId );
                }

                // Fetch the parent revenue stream.
                RevenueStream parent = m_revenueStreamManager.RetrieveRevenueStreamList( m_currentSiteId );

                // Sort the revenue streams in alphabetical order for display.
                IOrderedEnumerable<RevenueStream> revenueStreams = parent.Children.AsEnumerable<RevenueStream>().OrderBy( o => o.Description );

                // Retrieve the SiteTarget for the site so we can determine which days of the 
                // week the site is open and working.
                SiteTarget siteTargets = m_siteTargetReader.RetrieveSiteTargetForArea( m_currentSiteId );

                // Stored revenue for the site and week; rows below are matched to it by weekday
                // and stream, not by exact date.
                List<Revenue> currentRevenue = new List<Revenue>( m_revenueManager.RetrieveListForWeekending( m_currentSiteId, m_currentDateTime ) );

                m_view.Weekending = m_currentDateTime;

                //For each profit centres, add a data entry line for each day of the forecast set
                foreach ( RevenueStream revenueStream in revenueStreams )
                {
                    // Sort the child revenue streams in alphabetical order for display.
                    foreach ( RevenueStream child in revenueStream.Children.OrderBy( o => o.Description ) )
                    {
                        // ValidDayCount is the number of working days, which equals the number of
                        // rows this loop adds when DaysWorking lists each weekday once, so an even
                        // spread sums back to the weekly figure.
                        RevenueTotal total = new RevenueTotal();
                        total.RevenueStream = child.Id;
                        total.ValidDayCount = siteTargets.DaysWorking.Count;
                        // Add throws on a duplicate key, so a child stream id must appear only
                        // once among the parent's children.
                        m_revenueTotal.Add( child.Id, total );

                        m_displayedRevenueStreams.Add( child );

                        // We must show the previous 7 days relative to the weekending date. 
                        for ( int days = 6; days >= 0; days-- )
                        {
                            // days runs from 6 down to 0, so rows go oldest first: for a Sunday
                            // week-ending the first row is Monday and the last is Sunday.
                            DateTime revenueDate = m_currentDateTime.AddDays( days * -1 );

                            // If the current site only works certain days of the week,
                            // 'trim' those days from the forecast and filter list.
                            if ( siteTargets.DaysWorking.IndexOf( revenueDate.DayOfWeek ) < 0 )
                            {
                                // Closed days get no row, no stream-total entry and no day-total
                                // entry.
                                continue;
                            }

                            // Matching by DayOfWeek is enough because the seven dates of one week
                            // each fall on a different weekday; Find returns the first match if
                            // several exist.
                            Revenue revenue = currentRevenue.Find(
                                o => o.RevenueDate.DayOfWeek.Equals( revenueDate.DayOfWeek ) &&
                                     o.RevenueStream.Id == child.Id );

                            if ( revenue == null )
                            {
                                // A missing row is created in memory only and is written only
                                // after an edit or forecast queues it through RecordModified.
                                revenue = new Revenue();
                                revenue.ActualInputTypeCode = RevenueActualInputMethod.Unknown;
                                revenue.EstimatedInputTypeCode = RevenueEstimatedInputMethod.Unknown;
                                revenue.RevenueStream = child;
                                revenue.RevenueDate = revenueDate;
                                revenue.AdjustmentIndicator = true;
                            }

                            // The same object goes into the stream, grand and day totals, so one
                            // change shows in all three sums.
                            total.Revenue.Add( revenue );
                            m_grandTotal.Revenue.Add( revenue );

                            m_dayTotals[(int)revenue.RevenueDate.DayOfWeek].Revenue.Add( revenue );

                            // The label joins the parent and child descriptions with the
                            // week-ending date.
                            string group = revenueStream.Description + " : " + child.Description + "\n\nWeek Ending " + m_currentDateTime.ToShortDateString();
                            m_view.AddRevenue( group, revenue );
                        }

                        // The stream's total row is added after its day rows.
                        m_view.AddRevenueGroupTotal( total );
                    }
                }

                // Add the Day Total groups to the bottom of the display.
                for ( int days = 6; days >= 0; days-- )
                {
                    // Day total rows follow the same oldest-first order as the revenue rows.
                    DateTime revenueDate = m_currentDateTime.AddDays( days * -1 );

                    // All seven day totals exist after InitDayTotals, so a match is always found,
                    // and closed days still get a total row that sums to zero over no rows.
                    RevenueTotal dayTotal = m_dayTotals.FirstOrDefault( o => o.DayOfWeek.Value == revenueDate.DayOfWeek );
                    if ( dayTotal != null )
                    {
                        m_view.AddRevenueGroupTotal( dayTotal );
                    }
                }

                // Add the Grand Total group to the bottom of the display.
                m_view.AddRevenueGroupTotal( m_grandTotal );

            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Return whether any record have been modified.
        /// </summary>
        /// <returns></returns>
        public bool RequiresSave()
        {
            // Counts pending rows only, independent of the view's RequiresSave flag.
            return (m_updatedRevenue.Count != 0);
        }

        /// <summary>
        /// Update the view with the forecasted revenue amounts.
        /// </summary>
        /// <param name="container"></param>
        private void UpdateView( RevenueForecastSiteMapping mapping, RevenueContainer container )
        {
            // The daily template's long description labels every forecast row as its source.
            string forecastId = mapping.DailyConfig.LongDescription;

            foreach ( Revenue r in container.DailyRevenue )
            {
                // Set the comments to reflect the forecast origin.
                r.SystemComments = forecastId;

                // Forecast rows for streams not loaded on screen are skipped here, but
                // ForecastRevenue still saves them.
                if ( m_revenueTotal.ContainsKey( r.RevenueStream.Id ) )
                {
                    // The on-screen row is matched by stream and weekday.
                    Revenue revenue = CollectionUtilities.Find( m_revenueTotal[r.RevenueStream.Id].Revenue, revenueInView => revenueInView.RevenueStream.Id == r.RevenueStream.Id
                        && r.RevenueDate.DayOfWeek == revenueInView.RevenueDate.DayOfWeek );
                    // Actuals flow from the screen into the forecast row before ForecastRevenue
                    // saves it, so a forecast keeps actuals entered on screen; only the estimate
                    // flows the other way.
                    if ( revenue != null )
                    {
                        // Keep the actual figures from the View Model in the forecast.
                        r.ActualRevenueAmount = revenue.ActualRevenueAmount;

                        // Copy the system comments into the View Model.
                        revenue.SystemComments = forecastId;

                        // Copy the forecast figures into the View Model.
                        revenue.EstimatedRevenueAmount = r.EstimatedRevenueAmount;

                        // Goes through UpdateRevenue so the row is queued and the stream, day and
                        // grand totals are redrawn.
                        UpdateRevenue( revenue );
                    }
                }
            }
        }

        /// <summary>
        /// Using the supplied forecasting defaults, generate a revenue forecast for all site's with revenue
        /// forecast mappings.
        /// </summary>
        /// <param name="defaults"></param>
        public void ForecastRevenue( IEnumerable<RevenueForecastSiteMapping> defaults )
        {
            try
            {
                // Each mapping is forecast for the current week-ending, whatever site it belongs
                // to; only the selected site's results change the view.
                foreach ( RevenueForecastSiteMapping config in defaults )
                {
                    RevenueContainer container = m_forecaster.Forecast( config, this.m_currentDateTime );

                    // After forecasting update the view.
                    if ( config.Site.SiteId == this.m_currentSiteId )
                    {
                        // Runs before saving so the on-screen actual amounts are copied into the
                        // forecast rows that are saved below.
                        UpdateView( config, container );
                    }

                    // Save the forecasted revenue amounts.
                    foreach ( Revenue revenueToSave in container.DailyRevenue )
                    {
                        // Rows are written straight from the forecast container, not from
                        // m_updatedRevenue.
                        m_revenueManager.Create( revenueToSave );
                    }

                    // Save the forecasted hourly revenue amounts.
                    foreach ( HourlyRevenue hourlyToSave in container.HourlyRevenue )
                    {
                        m_hourlyRevenueManager.Create( hourlyToSave );
                    }
                }
            }
            finally
            {
                // Clear the modified records.
                m_updatedRevenue.Clear();
                // Runs even when forecasting or saving throws; the pending list cleared above
                // includes rows UpdateView queued and any manual edits queued before the forecast.
                m_view.RequiresSave = false;
            }
        }

        /// <summary>
        /// Show the Revenue Editor Dialog for the user to edit revenue forecasts.
        /// </summary>
        public void Display( Area site, DateTime weekending )
        {
            // The view is attached only for the dialog's lifetime; RemovePresenter runs in finally
            // even if loading or the dialog throws.
            m_view.AttachPresenter( this );
            try
            {
                // Site and date are set directly, bypassing the checks in ChangeSite, so the load
                // always runs; a Guid.Empty site id makes DoDisplay pick the first site.
                m_currentSiteId = site.Id;
                m_currentDateTime = weekending;

                DoDisplay();

                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void Cancel()
        {
            // Drops the pending rows so nothing queued so far is saved.
            m_updatedRevenue.Clear();
        }

        /// <summary>
        /// Save all modified records from the page.
        /// </summary>
        public void Save()
        {
            // All queued rows are created inside one transaction; Complete is reached only after
            // every Create succeeds, so a failure rolls back the batch and leaves m_updatedRevenue
            // intact for another attempt.
            using ( TransactionScope scope = TransactionScopeBuilder.CreateDefault() )
            {
                foreach ( Revenue revenue in m_updatedRevenue )
                {
                    m_revenueManager.Create( revenue );
                }

                m_updatedRevenue.Clear();
                m_view.RequiresSave = false;
                scope.Complete();
            }
        }

        public void Dispose()
        {
            // Disposing the presenter disposes the view it was given.
            m_view.Dispose();
        }
    }
}

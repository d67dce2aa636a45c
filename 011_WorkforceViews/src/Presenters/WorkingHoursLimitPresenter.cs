/*
 * Lets a user edit the minimum and maximum weekly amounts for each category and roster cycle of
 * one working hours record. Display loads a fresh copy of the record and fills the view with one
 * category set per cycle plus the stored limits. It keeps that copy in m_workingHour only while
 * the view is shown. The update methods, Save and Cancel all read that field, so they work only
 * between the start of Display and its finally block. Changed limits collect in m_updated until
 * Save writes the whole record in one transaction or Cancel drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Security;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.Views.Presenters
{
    public class WorkingHoursLimitPresenter : IDisposable
    {
        #region Fields

        private IWorkingHoursLimitsView       m_view;
        private IWorkingHoursManager          m_workingHoursManager;
        private IConfiguration                m_configuration;
        /// <summary>
        /// Set by Display and reset to null in its finally block.
        /// </summary>
        private WorkingHours                  m_workingHour;
        /// <summary>
        /// Limits changed since the last Save or Cancel; the Contains check in the update methods
        /// keeps each instance in here once.
        /// </summary>
        private List<WorkingHoursLimit>       m_updated = new List<WorkingHoursLimit>();
        private SecurityManager               m_securityManager;

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor for WorkingHoursLimitsPresenter.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="configuration"></param>
        /// <param name="workingHoursManager"></param>
        /// <param name="securityManager"></param>
        public WorkingHoursLimitPresenter ( IWorkingHoursLimitsView view, 
                                            IConfiguration configuration,
                                            IWorkingHoursManager workingHoursManager, 
                                            SecurityManager securityManager )
        {
            if( null == view )
            {
                throw new ArgumentNullException( "view" );
            }
            m_view = view;

            if( null == workingHoursManager )
            {
              throw new ArgumentNullException( "workingHoursManager" );
            }
            m_workingHoursManager   = workingHoursManager;

            if( null == configuration )
            {
              throw new ArgumentNullException( "configuration" );
            }
            m_configuration = configuration;
            
            if( null == securityManager )
            {
                throw new ArgumentNullException( "securityManager" );
            }
            m_securityManager = securityManager;
        }

        #endregion
        #region Implementation
        /// <summary>
        /// Add the working hour categories to the associated view
        /// </summary>
        private void SetupCategories( int cycleCount )
        {
            var categories  = m_workingHoursManager.RetrieveCategories();
            // Cycles are numbered from 1 to cycleCount inclusive, each getting the same category
            // collection. A count of 2 sets up cycles 1 and 2, and a count of 0 leaves the view
            // without categories.
            for( int cycle = 1; cycle <= cycleCount; cycle++ )
            {
                m_view.SetupCategories( cycle, categories );
            }
        }

        /// <summary>
        /// Returns the stored limit that matches both the category and the cycle, or else a new
        /// limit carrying just those two keys. A new one is not attached to m_workingHour here, so
        /// an invalid entry never adds it.
        /// </summary>
        private WorkingHoursLimit FindLimits( Guid categoryId, int cycleId )
        {
            var limit   = ( from limits in m_workingHour.Limits
                            where limits.Category.Id == categoryId && limits.RosterCycleId == cycleId
                            select limits ).FirstOrDefault();
            if( null == limit )
            {
                limit               = new WorkingHoursLimit();
                limit.RosterCycleId = cycleId;
                limit.Category.Id   = categoryId;
            }
            return limit;
        }

        /// <summary>
        /// Update the Minimum working hour limit for the category for the week.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="cycleId"></param>
        /// <param name="value"></param>
        public void UpdateMinimumInWeek( Guid categoryId, int cycleId, int value )
        {
            var limit = FindLimits( categoryId, cycleId );
            // Out-of-range input leaves the limit unchanged, and UpdateLimit pushes its current
            // values back so the view drops the bad entry.
            if( !value.Between( 0, 7 ) )
            {
                m_view.DisplayInvalidFormatWarning();
                m_view.UpdateLimit( limit );
            }
            else
            {
                limit.MinimumAmountInWeek   = value;
                // Only the first change to a given limit records it, attaches it to the working
                // hours and flags a save; later edits to the same instance just change its value.
                if( !m_updated.Contains( limit ) )
                {
                    m_updated.Add( limit );
                    m_workingHour.AddLimit( limit );
                    m_view.RequiresSave = true;
                }
            }
        }

        /// <summary>
        /// Update the maximum working hours limit for the category for the week
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="cycleId"></param>
        /// <param name="value"></param>
        public void UpdateMaximumInWeek( Guid categoryId, int cycleId, int value )
        {
            var limit = FindLimits( categoryId, cycleId );
            // Same range check and handling as the minimum case.
            if( !value.Between( 0, 7 ) )
            {
                m_view.DisplayInvalidFormatWarning();
                m_view.UpdateLimit( limit );
            }
            else
            {
                limit.MaximumAmountInWeek = value;
                if( !m_updated.Contains( limit ) )
                {
                    m_updated.Add( limit );
                    m_workingHour.AddLimit( limit );
                    m_view.RequiresSave = true;
                }
            }
        }

        /// <summary>
        /// Save the changes
        /// </summary>
        public void Save()
        {
            using( var scope = TransactionScopeBuilder.CreateDefault() )
            {
                foreach( var limit in m_updated )
                {
                    // Each tracked limit is attached again before Update writes the whole working
                    // hours record, limits included.
                    m_workingHour.AddLimit( limit );
                }
                m_workingHoursManager.Update( m_workingHour.Id, m_workingHour );
                m_updated.Clear();
                m_view.RequiresSave = false;
                // Complete is reached only after the update and the clearing. If Update throws,
                // the scope ends without it and m_updated keeps its entries for another attempt.
                scope.Complete();
            }
        }

        /// <summary>
        /// Cancel the changes
        /// </summary>
        public void Cancel()
        {
            // Walks backwards so that removing an entry only shifts entries already visited; for
            // limits [saved, new, new] it removes index 2, then 1, and keeps 0.
            for( int loop = m_workingHour.Limits.Count() - 1 ; loop >= 0 ; loop-- )
            {
                var limit   = m_workingHour.Limits.ElementAt( loop );
                // An empty WorkingHourId marks a limit created in this session and not yet saved;
                // saved limits stay even if their values were edited.
                if( limit.WorkingHourId == Guid.Empty )
                {
                    m_workingHour.RemoveLimit( limit );
                }
            }
            m_updated.Clear();
        }

        #endregion
        #region Model methods
        /// <summary>
        /// Display the working hour limits
        /// </summary>
        /// <param name="workingHours">Working hour to limit.</param>
        /// <returns>UPdated copy of the working hour.</returns>
        public WorkingHours Display( WorkingHours workingHours )
        {
            // Works on a freshly retrieved copy, so edits never reach the caller's instance; that
            // copy is what gets returned.
            var  updated   = m_workingHoursManager.Retrieve(workingHours.Id);
            m_view.AttachPresenter( this );
            try
            {
                m_view.IsEditEnabled = m_securityManager.HasAccessTo( Permission.UpdateAnyWorkingHour );

                m_workingHour   = updated;
                m_view.BeginUpdate();
                m_view.Clear();
                SetupCategories( updated.WeekCycleCount );
                foreach( var cycle in updated.Limits )
                {
                    m_view.AddLimit( cycle );
                }
                m_view.EndUpdate();
                m_view.RequiresSave     = false;
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
                // With the field cleared after the view closes, later calls to the update methods,
                // Save or Cancel have no record to work on.
                m_workingHour   = null;
            }
            return updated;
        }

        /// <summary>
        /// Define dispose method
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
        #endregion
    }
}

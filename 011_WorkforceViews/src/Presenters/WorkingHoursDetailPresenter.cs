using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class WorkingHoursDetailPresenter : IDisposable
    {
        #region Fields

        private IWorkingHoursManager m_workingHoursManager;
        private IWorkTypeManager m_workTypeManager;
        private WorkingHours                               m_workingHour;
        private List<WorkingHoursDetail>                   m_workingHours = new List<WorkingHoursDetail>();
        private List<WorkingHoursDetail>                   m_addedWorkingHours = new List<WorkingHoursDetail>();
        private IConfiguration                             m_configuration;
        private int                                        m_currentRosterCycleId = 1;
        private WorkingHoursCategory                       m_currentCategory;
        private IWorkingHoursDetailView                    m_view;
        private SecurityManager                            m_securityManager;

        #endregion
        #region Constructors
                
        /// <summary>
        /// Constructor for the WorkingHourDetailPresenter.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="configuration"></param>
        /// <param name="workingHoursManager"></param>
        /// <param name="workTypeManager"></param>
        /// <param name="securityManager"></param>
        public WorkingHoursDetailPresenter ( IWorkingHoursDetailView view, 
                                             IConfiguration configuration,
                                             IWorkingHoursManager workingHoursManager, 
                                             IWorkTypeManager workTypeManager,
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

            if( null == workTypeManager )
            {
              throw new ArgumentNullException( "workTypeManager" );
            }
            m_workTypeManager   = workTypeManager;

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
        private void AddWorkingHourCategories()
        {
            var categories = new ReadOnlyCollection<WorkingHoursCategory>( m_workingHoursManager.RetrieveCategories() );
            m_view.SetupCategories( DayOfWeek.Sunday, categories );
            m_view.SetupCategories( DayOfWeek.Monday, categories );
            m_view.SetupCategories( DayOfWeek.Tuesday, categories );
            m_view.SetupCategories( DayOfWeek.Wednesday, categories );
            m_view.SetupCategories( DayOfWeek.Thursday, categories );
            m_view.SetupCategories( DayOfWeek.Friday, categories );
            m_view.SetupCategories( DayOfWeek.Saturday, categories );
        }
        
        /// <summary>
        /// Update the description
        /// </summary>
        /// <param name="description">The new description</param>
        public void UpdateDescription( string description )
        {
            if( null != m_workingHour )
            {
                // update the description of the working hours type
                m_workingHour.Description = description;
                m_view.RequiresSave = true;
            }
        }
        #endregion
        #region Model methods
        /// <summary>
        /// Create new Working Hours
        /// </summary>
        public WorkingHours Create()
        {
            return Edit( null );
        }
        
        /// <summary>
        /// Modify an existing working hour
        /// </summary>
        /// <param name="workingHours">Working hour to modify</param>
        /// <returns>updated working hour</returns>
        public WorkingHours Edit( WorkingHours workingHours )
        {
            m_view.AttachPresenter( this );
            try
            {
                m_view.BeginUpdate();
                try
                {
                    m_view.Clear();

                    if( null == workingHours ||
                      workingHours.Id == Guid.Empty )
                    {
                      m_workingHour = new WorkingHours();

                      m_view.IsReadOnly = !m_securityManager.HasAccessTo( Permission.CreateNewWorkingHoursRecord );
                    }
                    else
                    {
                      m_workingHour = m_workingHoursManager.Retrieve( workingHours.Id );

                      m_view.IsReadOnly = !m_securityManager.HasAccessTo( Permission.UpdateAnyWorkingHour );
                    }

                    m_view.SetRosterCycle( ( RosterCycle )m_configuration.GetInt( SiteSettingConfigSwitches.RosterCycleId, 0 ) );
                    DisplayWorkTypes();

                    if( null != m_workingHour )
                    {
                        SetWeekCycleCount( m_workingHour.WeekCycleCount );
                        m_view.Description  = m_workingHour.Description;
                        m_view.LeaveHoursPerDay = m_workingHour.LeaveHoursPerDay;
                        DisplayWorkingHours();                
                    }
                }
                finally
                {
                    m_view.EndUpdate();
                }
                m_view.RequiresSave     = false;
                m_view.Display();
                
                // return the updated OR new working hour
                return m_workingHour;
            }
            finally
            {
              m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Cancel updates
        /// </summary>
        public void Cancel()
        {
            m_addedWorkingHours.Clear();
            m_view.RequiresSave = false;
        }

        /// <summary>
        /// Save working hours to the database
        /// </summary>
        public void Save()
        {
            foreach( var detail in m_addedWorkingHours )
            {
                var existing    = m_workingHour.Details.FirstOrDefault( o => o.RosterCycleId == detail.RosterCycleId && o.Category.Id == detail.Category.Id && o.DayOfWeek == detail.DayOfWeek );
                if( null == existing )
                {
                    m_workingHour.AddDetail( detail );
                }
                else
                    existing    = detail;
            }
            if( m_workingHour.Id == Guid.Empty )
            {
                m_workingHoursManager.Create( m_workingHour );
            }
            else
            {
                m_workingHoursManager.Update( m_workingHour.Id, m_workingHour );
            }
            Cancel();
        }

        /// <summary>
        /// Display work types
        /// </summary>
        private void DisplayWorkTypes()
        {
            Collection<WorkType>    types = m_workTypeManager.RetrieveList();
            foreach( WorkType type in types )
            {
                m_view.AddWorkType( type, m_workingHour.WorkType.Id == type.Id );
            }
        }

        /// <summary>
        /// Load and display the working hours
        /// </summary>
        private void DisplayWorkingHours()
        {
            if( null != m_workingHour )
            {
                m_view.ClearWorkingHours();
                m_workingHours.Clear();
                AddWorkingHourCategories();
                m_view.DefaultWeeklyHours   = m_workingHour.DefaultHoursPerWeek;
                m_workingHours.AddRange( m_workingHour.Details.Where( o => o.RosterCycleId == m_currentRosterCycleId ) );
                m_workingHours.AddRange( m_addedWorkingHours.FindAll( o => o.RosterCycleId == m_currentRosterCycleId && !m_workingHours.Contains( o ) ) );
                foreach( WorkingHoursDetail working in m_workingHours )
                {
                    m_view.AddWorkingHour( working );
                }
                m_view.IsMinimumHoursVisible = m_workingHour.WorkType.Id == 3; // lump sum
                m_view.IsWorkTypeEditable    = m_workingHoursManager.EmployeeCount( m_workingHour ) == 0; // only editable if there are no linked employees
            }
        }

        /// <summary>
        /// Update the work type.
        /// </summary>
        /// <param name="newWorkType">New work type for the working hours.</param>
        public void UpdateWorkType( WorkType newWorkType )
        {
            if( 0 < m_workingHoursManager.EmployeeCount( m_workingHour ) )
                m_view.DisplayWarning( "This record is already linked to existing employees, cannot change the work type", "Can't change" );
            else
            {
                m_workingHour.WorkType = ( WorkType )newWorkType.Clone();
                m_view.RequiresSave = true;
            }
        }

        /// <summary>
        /// Change the currently selected working hours category.
        /// </summary>
        /// <param name="newCategory">New selected working hours category.</param>
        public void ChangeWorkingHoursCategory( WorkingHoursCategory newCategory )
        {
            m_view.BeginUpdate();
            try
            {
                m_currentCategory = newCategory;
                DisplayWorkingHours();
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Handles the situation where the roster cycle has been changed.
        /// </summary>
        /// <param name="newRosterCycle">The new roster cycle.</param>
        public void ChangeRosterCycle( int newRosterCycle )
        {
            m_view.BeginUpdate();
            try
            {
                m_currentRosterCycleId  = newRosterCycle;
                DisplayWorkingHours();
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Update the weekly hours for this working hours template.
        /// </summary>
        /// <param name="weeklyHours">New weekly hours.</param>
        public void SetWeeklyHours( double weeklyHours )
        {
            if( null != m_workingHour )
            {
                m_workingHour.DefaultHoursPerWeek = weeklyHours;
                m_view.RequiresSave = true;
            }
        }

        /// <summary>
        ///   Sets the hours which generated on each working day.
        /// </summary>
        /// <param name="hours"></param>
        public void SetLeaveHoursPerDay( decimal hours )
        {
          if( null != m_workingHour )
          {
            m_workingHour.LeaveHoursPerDay = hours;
            m_view.RequiresSave = true;
          }
        }
        
        /// <summary>
        /// Update the number of weeks in the cycle.
        /// </summary>
        /// <param name="newCycleCount">New value.</param>
        public void SetWeekCycleCount( short newCycleCount )
        {
            try
            {
                m_workingHour.WeekCycleCount = newCycleCount;
                m_view.SetCycleWeekCount( newCycleCount );
                m_currentRosterCycleId  = 1;
                DisplayWorkingHours();
                m_view.RequiresSave = true;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Find a working hours to update. OR create a new working hours record.
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        private WorkingHoursDetail FindWorkingHour( DayOfWeek dayOfWeek, WorkingHoursCategory category )
        {
            var detail  = m_workingHours.Find( o => o.DayOfWeek == dayOfWeek && o.RosterCycleId == m_currentRosterCycleId && o.Category.Id == category.Id );
            if( null == detail )
            {
                detail  = new WorkingHoursDetail();
                detail.DayOfWeek = dayOfWeek;
                detail.Category.Id  = category.Id;
                detail.RosterCycleId = m_currentRosterCycleId;
                m_workingHours.Add( detail );
            }
            return detail;
        }

        /// <summary>
        /// Add a working hours detail record to the tracked modifications
        /// </summary>
        /// <param name="workingHours"></param>
        private void ModifyWorkingHours( WorkingHoursDetail workingHours )
        {
            if( !m_addedWorkingHours.Contains( workingHours ) )
            {
                m_addedWorkingHours.Add( workingHours );
                m_view.RequiresSave = true;
            }
        }
        private static decimal ActualWorkingHours( decimal inputHours )
        {
            if( inputHours > ( decimal )24.0 )
                return ( decimal )24.0;
            else if( inputHours < ( decimal )0.0 )
                return ( decimal )0.0;
            else
                return inputHours;
        }

        /// <summary>
        /// Updates the normal working hours for the category on the provided day of week.
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <param name="category"></param>
        /// <param name="newHours"></param>
        public void UpdateNormalWorkingHours( DayOfWeek dayOfWeek, WorkingHoursCategory category, decimal newHours )
        {
            var detail  = FindWorkingHour( dayOfWeek, category );
            detail.NormalHours = ActualWorkingHours( newHours );
            m_view.UpdateWorkingHour( detail );
            ModifyWorkingHours( detail );
        }

        /// <summary>
        /// Updates the minimum working hours for the category on the provided day of the week.
        /// </summary> 
        public void UpdateMinimumWorkingHours( DayOfWeek dayOfWeek, WorkingHoursCategory category, decimal newHours )
        {
            var detail = FindWorkingHour( dayOfWeek, category );
            detail.MinimumHours = ActualWorkingHours( newHours );
            m_view.UpdateWorkingHour( detail );
            ModifyWorkingHours( detail );
        }

        /// <summary>
        /// Updates the leave hours for the category on the provided day of the week.
        /// </summary> 
        public void UpdateLeaveHours( DayOfWeek dayOfWeek, WorkingHoursCategory category, decimal newHours )
        {
            var detail = FindWorkingHour( dayOfWeek, category );
            detail.LeaveHours = ActualWorkingHours( newHours );
            m_view.UpdateWorkingHour( detail );
            ModifyWorkingHours( detail );
        }

        /// <summary>
        /// Updates the public holiday leave hours for the category on the provided day of the week.
        /// </summary> 
        public void UpdatePublicLeaveHours( DayOfWeek dayOfWeek, WorkingHoursCategory category, decimal newHours )
        {
            var detail = FindWorkingHour( dayOfWeek, category );
            detail.PublicHolidayLeaveHours = ActualWorkingHours( newHours );
            m_view.UpdateWorkingHour( detail );
            ModifyWorkingHours( detail );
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

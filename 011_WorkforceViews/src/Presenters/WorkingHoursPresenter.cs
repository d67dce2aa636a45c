/*
 * Lists every working hours record and deletes records on request, gating the add, edit and delete
 * actions by the user's permissions. Display fills the view once and keeps the presenter attached
 * only while the view is shown. Delete acts on the store straight away, with no separate save
 * step.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class WorkingHoursPresenter : IDisposable
    {
        #region Fields

        private IWorkingHoursView               m_view;
        private IWorkingHoursManager            m_workingHoursManager;
        private SecurityManager                 m_securityManager;
    
        #endregion
        #region Constructors
        
        /// <summary>
        /// Constructor for the working hour presenter.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="workingHoursManager"></param>
        /// <param name="securityManager"></param>
        public WorkingHoursPresenter(  IWorkingHoursView view, 
                                        IWorkingHoursManager workingHoursManager,
                                        SecurityManager securityManager )
        {
            if (null == view)
            {
                throw new ArgumentNullException("view");
            }
            m_view = view;

            if (null == workingHoursManager)
            {
              throw new ArgumentNullException("workingHoursManager");
            }
            m_workingHoursManager = workingHoursManager;

            if( null == securityManager )
            {
                throw new ArgumentNullException( "securityManager" );
            }
            m_securityManager = securityManager;
        }
        #endregion
        #region Model methods
        
        /// <summary>
        /// Retrieve the working hour information and display it.
        /// </summary>
        public void Display()
        {
            m_view.AttachPresenter( this );
            try
            {
                m_view.Clear();
                // Each action flag is set from its own permission before the list loads, so the
                // view opens with the actions the user may not run already disabled.
                m_view.IsAddEnabled = m_securityManager.HasAccessTo( Permission.CreateNewWorkingHoursRecord );
                m_view.IsDeleteEnabled = m_securityManager.HasAccessTo( Permission.DeleteAnyWorkingHours );
                m_view.IsEditEnabled = m_securityManager.HasAccessTo( Permission.UpdateAnyWorkingHour );
            
                Collection<WorkingHours>    workingHours = m_workingHoursManager.RetrieveList();
                foreach (WorkingHours working in workingHours)
                {
                    m_view.AddWorkingHour( working );
                }
                m_view.Display();
            }
            finally
            {
              m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Delete a working hours
        /// </summary>
        /// <param name="workingHours"></param>
        public void Delete( WorkingHours workingHours )
        {
          // The permission check comes before the null check, so a user without delete rights gets
          // AccessDeniedException even for a null argument.
          if( !m_securityManager.HasAccessTo( Permission.DeleteAnyWorkingHours ) )
            throw new AccessDeniedException( "User does not have permissions to remove working hours" );

          // A null record is ignored. Otherwise the record is removed by its Id at once, and the
          // view's list is not refreshed here.
          if( null != workingHours )
          {
            m_workingHoursManager.Delete( workingHours.Id );
          }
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

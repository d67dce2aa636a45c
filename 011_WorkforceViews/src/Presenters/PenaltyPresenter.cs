/*
 * Drives a penalty list view: it loads penalties from the penalty manager into the view, sets the
 * add, edit and delete switches from the security manager, and handles the view's requests to
 * create, edit, remove and filter entries. Create and edit open a separate edit presenter resolved
 * from the IoC container, then reload just the affected penalty from the manager and update its
 * row. A second entry point reuses the same view in selection mode and returns the penalties the
 * user picked.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class PenaltyPresenter : IDisposable
    {
        private IPenaltyView m_view;

        private IPenaltyManager m_mngr;
        private SecurityManager m_securityManager;
        /// <summary>
        /// When false, IsVisible passes only penalties whose IsActive is true; it starts false, so
        /// inactive penalties stay hidden until ShowInactivePenalties is called.
        /// </summary>
        private bool displayAll;

        public PenaltyPresenter(IPenaltyView view, IPenaltyManager manager, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;
            // From here on the view can call back into this presenter.
            m_view.AttachPresenter(this);

            if (manager == null) throw new ArgumentNullException("manager");
            m_mngr = manager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;
        }

        /// <summary>
        /// Find and display penalties
        /// </summary>
        public void Display()
        {
            System.Collections.ObjectModel.Collection<Penalty> penalties = m_mngr.RetrievePenalties();

            // The view is cleared before rows are added, so calling Display again does not stack a
            // second copy of every row.
            m_view.Clear();

            // Button states are recomputed from the current user's rights on each display, using
            // the same actions that EditPenalty, RemovePenalty and CreatePenalty check.
            m_view.IsEditEnabled = m_securityManager.HasAccessTo((int) Workforce.LorlaTor.Core.ApplicationAction.PenaltyEdit);
            m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PenaltyRemove);
            m_view.IsAddEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PenaltyCreate);

            foreach (Penalty penalty in penalties)
            {
                m_view.AddPenalty(penalty);
            }

            m_view.Display();
        }

        /// <summary>
        /// Find and display penalties
        /// </summary>
        public System.Collections.ObjectModel.Collection<Penalty> DisplayAvailableForEmployeeType(EmployeeType employeeType, IEnumerable<Penalty> currentPenalties)
        {
            System.Collections.ObjectModel.Collection<Penalty> selectedPenalties = new System.Collections.ObjectModel.Collection<Penalty>();
            // Selection mode is switched on before the list is filled; currentPenalties is passed
            // straight to the manager and is null when the one-argument overload is used.
            m_view.SetSelectionModeOn();
            m_view.Clear();
            System.Collections.ObjectModel.Collection<Penalty> penalties = m_mngr.RetrieveAllowableEmployeeTypeAllowances(employeeType, currentPenalties);
            foreach (Penalty penalty in penalties)
            {
                m_view.AddPenalty(penalty);
            }

            // Selections are copied only when Display returns true; otherwise the new empty
            // collection is returned, so callers get an empty result rather than null.
            if (m_view.Display())
            {
                selectedPenalties.AddRange(m_view.SelectedPenalties);
            }
            return selectedPenalties;
        }

        /// <summary>
        /// Find and display penalties
        /// </summary>
        public System.Collections.ObjectModel.Collection<Penalty> DisplayAvailableForEmployeeType(EmployeeType employeeType)
        {
            return DisplayAvailableForEmployeeType(employeeType, null);
        }

        public bool IsPenaltyInUse(Guid id)
        {
            return m_mngr.IsPenaltyInUse(id);
        }
        
        public void RemovePenalty(Guid id)
        {
            //Penalty specific permissions are used here
            if (!m_securityManager.HasAccessTo((int)ApplicationAction.PenaltyRemove))
                throw new AccessDeniedException("User does not have permissions to remove penalties");            
            
            // The record is removed through the manager before the row leaves the view, so if
            // Remove throws, the row stays on screen.
            m_mngr.Remove(id);
            m_view.RemovePenalty(id);
        }

        public void EditPenalty(Guid id)
        {
            //can't edit in base presenter view, so need to customise based 
            //on the penalty being displayed

            using (PenaltyEditPresenter penaltyEditPresenter = Workforce.LorlaTor.Services.IoC.Resolve<PenaltyEditPresenter>())
            {
                //Penalty specific permissions are used here
                if (m_securityManager.HasAccessTo((int)ApplicationAction.PenaltyEdit))
                {
                    // After an edit the row is reloaded from the manager via PenaltyChanged; users
                    // without edit rights get View instead, and the row is not refreshed.
                    penaltyEditPresenter.Edit(id);
                    PenaltyChanged(id);
                }
                else
                {
                    penaltyEditPresenter.View(id);
                }
            }
        }

        /// <summary>
        /// Create a new penalty and update the view
        /// </summary>
        public void CreatePenalty()
        {
            //Penalty specific permissions are used here
            if (!m_securityManager.HasAccessTo((int)ApplicationAction.PenaltyCreate))
                throw new AccessDeniedException("User does not have permissions to remove penalties");            
            // The edit presenter is disposed by the using block once Create returns.
            using (PenaltyEditPresenter penaltyEditPresenter = Workforce.LorlaTor.Services.IoC.Resolve<PenaltyEditPresenter>())
            {
                Guid id = penaltyEditPresenter.Create();
                // A Guid.Empty result adds nothing; any other id is reloaded from the manager and
                // appended as a new row.
                if (id != Guid.Empty)
                {
                    Penalty penalty = m_mngr.Retrieve(id);
                    m_view.AddPenalty(penalty);
                }
            }
        }

        /// <summary>
        /// Add or update view with latest version of penalty
        /// </summary>
        /// <param name="id"></param>
        public void PenaltyChanged(Guid id)
        {
            Penalty penalty = m_mngr.Retrieve(id);
            m_view.UpdatePenalty(penalty);
        }

        /// <summary>
        /// Per-penalty visibility rule: with displayAll true every penalty passes; otherwise only
        /// active ones do, so an inactive penalty is hidden until ShowInactivePenalties is called.
        /// </summary>
        public bool IsVisible(Penalty penalty)
        {
            if (displayAll)
            {
                return true;
            }
            else
            {
                return penalty.IsActive;
            }
        }

        /// <summary>
        /// Set the inactive penalties are shown
        /// </summary>
        public void ShowInactivePenalties()
        {
            // The flag is set before Filter runs, so any visibility check made during the
            // re-filter uses the new setting.
            displayAll = true;
            m_view.Filter();
        }

        /// <summary>
        /// Set the inactive penalties are hidden
        /// </summary>
        public void HideInactivePenalties()
        {
            displayAll = false;
            m_view.Filter();
        }

        /// <summary>
        /// Only the view is disposed; the managers given to the constructor are left alone.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

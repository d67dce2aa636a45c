using System;
using Workforce.LorlaTor;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    /// <summary>Manages a leave planner view</summary>
    public class LeavePlannerPresenter : IDisposable
    {
        private ILeavePlannerView mView;

        /// <summary>Achieves a new instance of LeavePlannerPresenter</summary>
        /// <param name="view">The view to manage</param>
        /// <param name="securityManager">The application security manager</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="view"/> or <paramref name="securityManager"/> is a null reference</exception>
        public LeavePlannerPresenter(ILeavePlannerView view, SecurityManager securityManager)
        {
            if(view == null) throw new ArgumentNullException("view");
            mView = view;

            if(securityManager == null) throw new ArgumentNullException("securityManager");
            mView.CanEdit = securityManager.HasAccessTo((int)SecuredFunctionName.LeavePlanner_Edit);
        }

        /// <summary>Displays the view</summary>
        public void Display()
        {
            Display(Guid.Empty);
        }

        /// <summary>Displays the view</summary>
        /// <param name="forSiteId">Specify a site Id to filter leave for a particular site</param>
        public void Display(Guid forSiteId)
        {
            mView.Display(forSiteId);
        }

        /// <summary>Closes the view</summary>
        public void Dispose()
        {
            mView.Dispose();
        }
    }
}

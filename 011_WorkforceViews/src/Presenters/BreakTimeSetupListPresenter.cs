using System;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Derived from, and using patterns from, Timecard list presenter.
    /// Uses its own class and its own single list view for BreakTimeSetup.
    /// Handles view interactions.
    /// </summary>
    public class BreakTimeSetupListPresenter : IDisposable
    {
        private readonly IBreakTimeSetupListView mView;
        private IBreakTimeSetupManager mBreakTimesManager;
        private SecurityUser mUser;

        /// <summary>
        /// Constructor simply sets up members.
        /// </summary>
        /// <param name="view">IBreakTimeSetupListView to use</param>
        /// <param name="user">Workforce.LorlaTor.Core.SecurityUser to use</param>
        /// <param name="breakTimeManager">IBreakTimeSetupManager to use</param>
        public BreakTimeSetupListPresenter(IBreakTimeSetupListView view, SecurityUser user, IBreakTimeSetupManager breakTimeManager)
        {
            if (view == null) {
                throw new ArgumentNullException("view");
            }
            this.mView = view;

            if (breakTimeManager == null) {
                throw new ArgumentNullException("breakTimeManager");
            }
            this.mBreakTimesManager = breakTimeManager;

            if (user == null) {
                throw new ArgumentNullException("user");
            }
            this.mUser = user;
        }

        /// <summary>
        /// Attach presenter to view and display view with authorized create/edit/delete
        /// </summary>
        public void Display()
        {
            this.mView.AttachPresenter(this);

            try
            {
                SecurityManager security = new SecurityManager(new WorkforcePermissionDictionary());
                security.SetUserToken(new UserToken(this.mUser.Group.AccessKey));
                this.mView.IsAddEnabled = security.HasAccessTo(WorkforcePermission.BreakTimeSetupAdd);
                this.mView.IsDeleteEnabled = security.HasAccessTo(WorkforcePermission.BreakTimeSetupDelete);
                this.mView.IsEditEnabled = security.HasAccessTo(WorkforcePermission.BreakTimeSetupEdit);

                // fill the view with records
                this.Refresh();

                this.mView.Display();
            }
            finally
            {
                this.mView.RemovePresenter();
            }
        }

        /// <summary>
        /// Fill list.
        /// </summary>
        public void Refresh()
        {
            // Tell the view to clear itself
            this.mView.Clear();

            // Rebuild the list view
            System.Collections.Generic.IEnumerable<BreakTimeSetup> orderedBreakTimeSetup = this.mBreakTimesManager.RetrieveList();
            foreach (BreakTimeSetup setup in orderedBreakTimeSetup)
            {
                this.mView.AddItem(setup);
            }
        }

        /// <summary>
        /// Retrieves BreakTimeSetup object from BreakTimeSetupManager and returns it.
        /// </summary>
        /// <param name="id">System.Guid to use to retrieve BreakTimeSetup</param>
        /// <returns>Workforce.LorlaTor.Core.BreakTimeSetup</returns>
        public BreakTimeSetup Retrieve(Guid id)
        {
            return this.mBreakTimesManager.Retrieve(id);
        }

        public void Remove(BreakTimeSetup setup)
        {
            if (setup != null)
            {
                this.mBreakTimesManager.Remove(setup.Id);
                this.Refresh();
            }
        }

        public bool IsLinkedToEmployeeType(BreakTimeSetup setup)
        {
            return  mBreakTimesManager.EmployeeTypeCount(setup.Id) > 0;
        }

        /// <summary>
        /// Dispose (Dispose View)
        /// </summary>
        public void Dispose()
        {
            this.mView.Dispose();
        }
    }
}

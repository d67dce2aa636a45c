using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Derived from, and using patterns from, Timecard editor presenter.
    /// Uses its own class and its own single view for BreakTimeSetup.
    /// Designed to be used from BreakTimeSetupList.
    /// Handles view interactions.
    /// </summary>
    public class BreakTimeSetupEditorPresenter : IDisposable
    {
        private readonly IBreakTimeSetupEditorView mView;
        private IBreakTimeSetupManager mBreakTimeSetupManager;

        /// <summary>
        /// Constructor simply sets up members.
        /// </summary>
        /// <param name="view">IBreakTimeSetupEditorView to use</param>
        /// <param name="breakTimeSetupManager">IBreakTimeSetupManager to use</param>
        public BreakTimeSetupEditorPresenter(IBreakTimeSetupEditorView view, IBreakTimeSetupManager breakTimeSetupManager)
        {
            if (view == null) {
                throw new ArgumentNullException("view");
            }
            this.mView = view;

            if (breakTimeSetupManager == null) {
                throw new ArgumentNullException("breakTimeSetupManager");
            }
            this.mBreakTimeSetupManager = breakTimeSetupManager;
        }

        
        private void Display(BreakTimeSetup setup)
        {
            this.mView.Description = setup.Description;
            this.mView.Break1 = setup.GetBreakSetup(1);
            this.mView.Break2 = setup.GetBreakSetup(2);
            this.mView.Break3 = setup.GetBreakSetup(3);
        }

        public void Edit(BreakTimeSetup setup)
        {
            this.mView.AttachPresenter(this);
            try
            {
                this.Display(setup);
                if (this.mView.Display())
                {
                    setup.Description = this.mView.Description;
                    setup.SetBreakSetup(1, this.mView.Break1);
                    setup.SetBreakSetup(2, this.mView.Break2);
                    setup.SetBreakSetup(3, this.mView.Break3);
                    this.mBreakTimeSetupManager.Persist(setup);
                }
            }
            finally
            {
                this.mView.RemovePresenter();
            }
        }

        public void Create()
        {
            this.Edit(new BreakTimeSetup());
        }

        public void Dispose()
        {
            this.mView.Dispose();
        }
    }
}

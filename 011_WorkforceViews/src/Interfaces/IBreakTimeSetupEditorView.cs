/*
 * Declares a disposable editor view for a break-time setup. It has a description and three fixed
 * BreakTimeSetupDetail slots that can be read and written, and Display returns a bool.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IBreakTimeSetupEditorView : IDisposable
    {
        bool Display();
        void AttachPresenter(BreakTimeSetupEditorPresenter presenter);
        void RemovePresenter();
        /// <summary>
        /// The number of breaks is fixed by Break1 to Break3, so supporting another break means
        /// adding a member here and in every implementation.
        /// </summary>
        BreakTimeSetupDetail Break1
        {
            get;
            set;
        }
        BreakTimeSetupDetail Break2
        {
            get;
            set;
        }
        BreakTimeSetupDetail Break3
        {
            get;
            set;
        }
        string Description
        {
            get;
            set;
        }
    }
}

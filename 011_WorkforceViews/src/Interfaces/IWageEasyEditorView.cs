/*
 * Holds a WageEasy database path, password and data provider, which the WageEasyEditorPresenter
 * sets or reads after attaching itself.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWageEasyEditorView : IDisposable
    {
        bool Display();

        void AttachPresenter(WageEasyEditorPresenter presenter);
        void RemovePresenter();

        string DatabasePath { get; set; }
        string DatabasePassword { get; set; }
        string DataProvider { get; set; }
    }
}

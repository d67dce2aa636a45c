/*
 * Declares the view contract for a list of wage awards, filled through AddWageAward between
 * BeginUpdate and EndUpdate. A WageAwardEditorPresenter attaches itself, sets the add, edit and
 * delete flags, and detaches through DetachPresenter.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface IWageAwardEditorView : IDisposable
    {
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsEditEnabled { get; set; }

        void Display();
        void AddWageAward(WageAward award);
        void AttachPresenter(WageAwardEditorPresenter presenter);
        void DetachPresenter();
        void BeginUpdate();
        void EndUpdate();
        void ClearView();
    }
}

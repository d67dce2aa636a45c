/*
 * Declares the view contract for a visa list that a VisaEditorPresenter fills with EmployeeVisa
 * items between BeginUpdate and EndUpdate, with add, edit and delete flags.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IVisaEditorListView : IDisposable
    {
        void Display();
        void ClearView();
        void AttachPresenter(VisaEditorPresenter presenter);
        void RemovePresenter();
        bool IsEditEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        void BeginUpdate();
        void EndUpdate();
        void AddVisa(EmployeeVisa visa);
    }
}

/*
 * Disposable grid contract for master and child codes, driven by an attached
 * NonStaticCodesPresenter. Master codes are pushed in through a set-only Collection. Child codes
 * and both current selections are read back through get-only members, and rows are added through
 * AddCodes with BeginUpdate and EndUpdate available for batching. Three parameterless error
 * methods report delete, integrity and invalid-entry problems without returning an answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using WorkforceManagement.Views.NonStaticCodesEditor;

namespace Workforce.Views.Interfaces
{
    public interface INonStaticCodesView : IDisposable
    {
        void BeginUpdate();
        void EndUpdate();
        void AddCodes(BaseCode code);
        void AttachPresenter(NonStaticCodesPresenter presenter);
        void ClearGrid();
        void Display();
        void DisplayErrorDelete();
        void DisplayIntegrityError();
        void DisplayInvalidEntry();

        Collection<ICode> MasterCodes { set; }
        IEnumerable<ICode> ChildCodes { get; }
            
        void RemoveSelectedRow();
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }

        ICode SelectedChildCode { get; }
        ICode SelectedMasterCode { get; }
    }
}

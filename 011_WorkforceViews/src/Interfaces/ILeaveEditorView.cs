/*
 * Disposable editor contract for one leave type's description and flags, driven by an attached
 * LeaveEditorPresenter. HasChanges is read-write, so the presenter can both set and query the
 * pending-change state. DisplayMessage takes a Windows Forms MessageBoxIcon, which ties the
 * contract to Windows Forms.
 */
using System;
using System.Windows.Forms;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveEditorView : IDisposable
    {
        void AttachPresenter(LeaveEditorPresenter presenter);
        string Description { get; set; }
        void DetachPresenter();
        bool Display();
        bool HasChanges { get; set; }
        bool IsActive { get; set; }
        bool IsPaidLeave { get; set; }
        bool IsLiability { get; set; }
        bool IsKioskLeaveRequest { get; set; }
        int ShowLiabilityAfterYears { get; set; }
        void DisplayMessage(string message, string caption, MessageBoxIcon icon);
    }
}

/*
 * Disposable list contract for DayType entries, driven by an attached LeaveSettingPresenter.
 * Entries are added with an isSelected flag, and Select changes the selection later. Filter takes
 * no arguments, so no filter criteria pass through this contract.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveSettingsView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        void Select(DayType dayType);
        void AddDayType(DayType dayType, bool isSelected);
        void AttachPresenter(LeaveSettingPresenter presenter);
        void DetachPresenter();
        void Clear();
        bool RequiresSave { get; set; }
        void Display();
        void BeginUpdate();
        void EndUpdate();
        void Filter();
    }
}

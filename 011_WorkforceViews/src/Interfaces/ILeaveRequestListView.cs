/*
 * Screen listing leave requests, driven by an attached presenter, with status and type filters.
 * BeginUpdate and EndUpdate bracket bulk loading: grid setup, filter lists, added rows, then
 * sorting and filtering. IsEditEnabled reflects the edit permission.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveRequestListView : IDisposable
    {
        bool IsEditEnabled { get; set; }

        void AddLeaveRequest(EmployeeLeaveRequest request);

        void AttachPresenter(LeaveRequestListPresenter presenter);

        void BeginUpdate();

        void DetachPresenter();

        void EndUpdate();

        void FilterGrid();

        void LoadRequestTypes(Collection<DayType> types);

        void LoadStatuses();

        void SetupGrid();

        void SortGrid();

        void UnselectAll();

        bool Display();
    }
}

/*
 * Dialog showing a request's reason with a selectable list of day types; Display returns the
 * dialog's outcome to the presenter.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveRequestReasonView : IDisposable
    {
        void AttachPresenter(LeaveRequestListPresenter presenter);

        void DetachPresenter();

        bool Display(EmployeeLeaveRequest request);

		void AddDayType(DayType dayType, bool isSelected);

    	void ClearDayTypes();
    }
}

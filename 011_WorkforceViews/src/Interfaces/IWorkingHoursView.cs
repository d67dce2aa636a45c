/*
 * Declares the working hours list view contract, linked to WorkingHoursPresenter, with add, edit
 * and delete flags. The read-only Selected property is how the caller reads the current
 * WorkingHours.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWorkingHoursView : IDisposable
    {
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsEditEnabled { get; set; }
        void AddWorkingHour(WorkingHours workingHour);
        void AttachPresenter(WorkingHoursPresenter presenter);
        void Clear();
        void DetachPresenter();
        WorkingHours Selected { get; }
        void UpdateWorkingHour(WorkingHours workingHour);
        bool Display();
    }
}

/*
 * Declares the view contract for working hours limits, linked to WorkingHoursLimitPresenter
 * through AttachPresenter and RemovePresenter. SetupCategories takes a roster cycle id together
 * with any enumerable of categories. Limits are added or updated one WorkingHoursLimit at a time.
 */
using System;
using System.Collections.Generic;

using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWorkingHoursLimitsView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        void AddLimit(WorkingHoursLimit limit);
        void AttachPresenter(WorkingHoursLimitPresenter presenter);
        void BeginUpdate();
        void Clear();
        void DisplayInvalidFormatWarning();
        void EndUpdate();
        void RemovePresenter();
        bool RequiresSave { get; set; }
        void SetupCategories(Int32 rosterCycleId, IEnumerable<WorkingHoursCategory> categories);
        void UpdateLimit(WorkingHoursLimit limit);
        bool Display();
    }
}

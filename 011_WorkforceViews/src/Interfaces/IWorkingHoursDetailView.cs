/*
 * Declares the view contract for editing working hours detail, coupled to
 * WorkingHoursDetailPresenter through AttachPresenter and DetachPresenter. Besides adding and
 * updating single rows, FindWorkingHourRow returns an int position for a given WorkingHoursDetail.
 * SetupCategories supplies categories for one day of the week at a time, and SetCycleWeekCount
 * sets the cycle length in weeks. CanCloseForm and Save both return bool, so a caller can stop
 * when either reports false.
 */
using System;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWorkingHoursDetailView : IDisposable
    {
        /// <summary>
        /// LeaveHoursPerDay is a decimal while DefaultWeeklyHours is a double, so values moved
        /// between them need an explicit conversion.
        /// </summary>
        decimal LeaveHoursPerDay { get; set; }
        bool IsReadOnly { get; set; }
        void AddWorkingHour(WorkingHoursDetail workingHour);
        void AddWorkType(WorkType workType, bool isSelected);
        void AttachPresenter(WorkingHoursDetailPresenter presenter);
        void BeginUpdate();
        bool CanCloseForm();
        void Clear();
        void ClearWorkingHours();
        double DefaultWeeklyHours { get; set; }
        string Description { get; set; }
        void DetachPresenter();
        void EndUpdate();
        int FindWorkingHourRow(WorkingHoursDetail workingHour);
        bool IsMinimumHoursVisible { get; set; }
        bool IsWorkTypeEditable { get; set; }
        bool RequiresSave { get; set; }
        bool Save();
        void SetCycleWeekCount(int cycleWeekCount);
        void SetupCategories(DayOfWeek dayOfWeek, ReadOnlyCollection<WorkingHoursCategory> categories);
        void SetupWorkingHoursGrid();
        void UpdateWorkingHour(WorkingHoursDetail workingHour);
        bool Display();
        void SetRosterCycle(RosterCycle rosterCycle);
        void DisplayWarning(string message, string title);
    }
}

/*
 * Declares a disposable weekly-hours grid view. The grid is set up, filled with weekly hour
 * records inside BeginUpdate and EndUpdate, and given a roster cycle end date. It has a highlight
 * colour that can be read and written and separate clears for rows and payroll.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.EmployeeWeeklyHours;
using System.Drawing;
using WorkforceManagement.Views.EmployeeWeeklyHours;

namespace Workforce.Views.Interfaces
{

    public interface IEmployeeWeeklyHoursView : IDisposable
    {
        void AddWeeklyHours(EmployeeWeeklyHoursRecord record);
        void AttachPresenter(EmployeeWeeklyHoursPresenter presenter);
        void BeginUpdate();
        void Clear();
        void ClearPayroll();
        void EndUpdate();
        /// <summary>
        /// Gets/Sets the cell background highlight colour
        /// </summary>
        Color HighlightColour
        {
            get;
            set;
        }
        void RemovePresenter();
        void SetupGrid();
        /// <summary>
        /// The end date comes with its RosterCycle, so the view receives both together in one call.
        /// </summary>
        void SetCycleEnding(DateTime endDate, RosterCycle cycle);
        bool Display();
    }

}

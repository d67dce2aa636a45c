using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the employee standard week view
    /// </summary>
    public interface IEmployeeStandardWeekView : IDisposable
    {     
        /// <summary>
        /// Attach the presenter
        /// </summary>
        /// <param name="presenter">presenter</param>
        void AttachPresenter(EmployeeStandardWeekPresenter presenter);
        /// <summary>
        /// Tick all controls
        /// </summary>
        void TickAll();
        /// <summary>
        /// Remove the presenter
        /// </summary>
        void RemovePresenter();
        /// <summary>
        /// Begin control update
        /// </summary>
        void BeginUpdate();
        /// <summary>
        /// End control update
        /// </summary>
        void EndUpdate();
        /// <summary>
        /// Display a prompt to the user
        /// </summary>
        bool ShowPrompt(string text, string title);
        /// <summary>
        /// Display a warning to the user
        /// </summary>
        void ShowWarning(string text, string title);
        /// <summary>
        /// Clear
        /// </summary>
        void Clear();
        /// <summary>
        /// Add an employee
        /// </summary>
        void AddEmployee(Employee employee);
        /// <summary>
        /// Gets/Sets the view date
        /// </summary>
        DateTime Date
        {
            get;
            set;
        }
        void UpdateEmployee(Employee employee, WorkingHoursCategory category, DayOfWeek dayOfWeek);
        /// <summary>
        /// Display the view
        /// </summary>
        void Display();
        /// <summary>
        /// Gets/Sets the fortnight message
        /// </summary>
        string FortnightlyCycle
        {
            set;
        }
        /// <summary>
        /// Gets the 4 weekly cycle message
        /// </summary>
        string FourWeeklyCycle
        {
            set;
        }
        /// <summary>
        /// Gets/Sets whether the data requires saving
        /// </summary>
        bool RequiresSave
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the number of standard working weeks
        /// </summary>
        int NumberOfStandardWorkingWeeks
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the selected standard working week
        /// </summary>
        int StandardWorkingWeek
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the weekly message
        /// </summary>
        string WeeklyCycle
        {
            set;
        }
        /// <summary>
        /// Gets/Sets whether edit mode is enabled
        /// </summary>
        bool IsEditEnabled
        {
            get;
            set;
        }
    }
}

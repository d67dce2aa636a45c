/*
 * Declares a disposable monthly employee calendar view. It has month and year setters, a year
 * range, previous and next switches, employee and working-hour category lists, and per-employee
 * availability entries that are added and then updated. Several text fields such as Note,
 * SystemNote and LeaveSettings are set-only. It also has cursor control, update bracketing,
 * prompts and warnings, and a configurable first day of the week.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IEmployeeCalendarView : IDisposable
    {
        bool IsEditEnabled
        {
            get;
            set;
        }
        bool IsWorkTypeSelectionVisible
        {
            get;
            set;
        }
        bool IsEmployeeSelectionAvailable
        {
            get;
            set;
        }
        /// <summary>
        /// Month and year are pushed separately as ints, and neither can be read back through this
        /// interface.
        /// </summary>
        void SetMonth(int month);
        void SetYear(int year);
        bool DisplayPrompt(string text, string caption);
        void DisplayWarning(string text, string caption);
        void AttachPresenter(EmployeeCalendarPresenter presenter);
        void RemovePresenter();
        void Clear();
        void ClearCalendar();
        void Display();
        /// <summary>
        /// LeaveSettings, Note and SystemNote are write-only strings: the view shows them but never
        /// hands them back.
        /// </summary>
        string LeaveSettings
        {
            set;
        }
        /// <summary>
        /// ClearCategories pairs with AddWorkingHourCategory, and ClearEmployees pairs with
        /// AddEmployee.
        /// </summary>
        void ClearCategories();
        /// <summary>
        /// Gets/Sets whether the category selection panel is visible
        /// </summary>
        bool IsDayTypeSelectionVisible
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the day type selection title
        /// </summary>
        string DayTypeSelectionTitle
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether a system note is enabled (e.g. Information about the selected date such as Holiday Name)
        /// </summary>
        bool IsSystemNoteEnabled
        {
            get;
            set;
        }
        string Note
        {
            set;
        }
        string SystemNote
        {
            set;
        }
        void BeginUpdate();
        void EndUpdate();
        void AddEmployee(Employee employee, bool isSelected);
        void ClearEmployees();
        /// <summary>
        /// Each employee entry carries an EmployeeAvailabilityType. UpdateCalendarEmployee takes
        /// the same pair of arguments, so an entry that is already shown can be changed without
        /// clearing the calendar.
        /// </summary>
        void AddCalendarEmployee(CalendarEmployee calendarEmployee, EmployeeAvailabilityType availability);
        void UpdateCalendarEmployee(CalendarEmployee calendarEmployee, EmployeeAvailabilityType availability);
        void AddWorkingHourCategory(WorkingHoursCategory category, bool isSelected);
        void SelecWorkingHourCategory(WorkingHoursCategory category);
        /// <summary>
        /// The start and end years are passed together, which lets the view bound its year choice
        /// in one call.
        /// </summary>
        void SetYearRange(int startYear, int endYear);
        /// <summary>
        /// IsPreviousEnabled and IsNextEnabled are separate switches, so the caller decides at each
        /// boundary which step is allowed.
        /// </summary>
        bool IsPreviousEnabled
        {
            get;
            set;
        }
        bool IsNextEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// WaitCursor and NormalCursor are declared as a pair around slow work.
        /// </summary>
        void WaitCursor();
        void NormalCursor();
        /// <summary>
        /// StartDayOfWeek can be read and written, so the grid layout can start on any
        /// System.DayOfWeek value.
        /// </summary>
        System.DayOfWeek StartDayOfWeek { get; set; }
    }

}

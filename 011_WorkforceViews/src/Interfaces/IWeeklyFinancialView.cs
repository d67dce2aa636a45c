/*
 * Declares the contract for the weekly financial screen, so a WeeklyFinancialPresenter can work
 * with it without depending on the form type. The presenter is handed in through AttachPresenter
 * and released through RemovePresenter. The view exposes members to add and clear areas, sites,
 * notes and payroll rows, with enabled and visible flags for each action and a status header,
 * label and colour. It also asks the user questions through DisplayError and
 * DisplayQuestionPrompt. It extends IDisposable, so whoever creates the view must dispose it.
 */
using System;
using System.Drawing;

using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWeeklyFinancialView : IDisposable
    {
        void AddArea(Area area, bool isSelected);
        void AddNote(string note);
        void AddPayroll(PayrollActivity payroll);
        void AddSite(Area site, bool isSelected);
        void AttachPresenter(WeeklyFinancialPresenter presenter);
        void BeginUpdate();
        void Clear();
        void ClearAreas();
        void ClearNotes();
        void ClearPayroll();
        void ClearSites();
        CostType CostType { get; set; }
        void DisplayError(string message, string title);
        /// <summary>
        /// Returns the user's answer as a bool, so the caller can branch on it directly.
        /// </summary>
        bool DisplayQuestionPrompt(string prompt, string title);
        void EndUpdate();
        void Filter();
        void HighLight(PayrollActivity payrollActivity);
        bool IsAutoIntegrationEnabled { get; set; }
        bool IsClearVisible { get; set; }
        bool IsFinaliseEnabled { get; set; }
        bool IsFinaliseVisible { get; set; }
        bool IsForecastEnabled { get; set; }
        bool IsPayrollApprovalEnabled { get; set; }
        bool IsProcessEnabled { get; set; }
        bool IsProcessVisible { get; set; }
        bool IsUnfinaliseEnabled { get; set; }
        bool IsUnFinaliseVisible { get; set; }
        bool IsWageAdjustmentsVisible { get; set; }
        bool IsEmailVisible { get; set; }
        bool IsWaitCursorEnabled { get; set; }
        void RemovePresenter();
        bool RequiresSave { get; set; }
        void SetupGrid();
        void SetupNoteGrid();
        /// <summary>
        /// Despite the Set prefix, these three are read-write properties, not methods.
        /// </summary>
        string SetWeeklyStatusHeader { get; set; }
        string SetWeeklyStatusLabel { get; set; }
        Color SetWeeklyStatusColour { get; set; }
        /// <summary>
        /// The weekending and its roster cycle are supplied in the same call.
        /// </summary>
        void SetWeekending(DateTime weekending, RosterCycle cycle);
        bool Display();
    }
}

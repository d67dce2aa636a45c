/*
 * Declares the view contract for the roster editor window driven by a RosterEditorPresenter. The
 * presenter attaches itself, sets the roster range and header text, pushes PayrollDetail rows
 * through AddDetail, UpdateDetail and RemoveDetail, and sends the weekly and daily money and hours
 * figures through the Set... methods. Visibility flags turn command buttons on or off, the colour
 * properties carry the shading for each kind of time, and BeginUpdate and EndUpdate are declared
 * as a pair for batching changes.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services.PayrollEngine;
    using Workforce.Views.Presenters;

    public interface IRosterEditorView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        void WaitCursorOn();
        void WaitCursorOff();
        int CurrentRowX { get; } //The x coordinate of the current cell that has focus. Used to reposition back after refresh.
        int CurrentRowY { get; } //The Y coordinate of the current cell that has focus. Used to reposition back after refresh.
        bool IsNotAvailableVisible { get; set; }

        bool IsWageAdjustmentsVisible { get; set; }

        bool IsOverlayButtonVisible { get; set; }

        bool IsPasteEnabled { get; set; }

        bool IsScheduledPictureVisible { get; set; }
        void AttachPresenter(RosterEditorPresenter presenter);
        void BeginUpdate();
        /// <summary>
        /// Takes a full DateTime rather than a DayOfWeek, so the view receives the calendar date as
        /// well as the weekday.
        /// </summary>
        void ChangeDayOfWeek(DateTime date);
        /// <summary>
        /// The flag lets one method serve both a first-time clear and a clear during a later
        /// refresh.
        /// </summary>
        void Clear(bool initialising);
        void DisplayWarning(string text, string caption);
        bool DisplayPrompt(string text, string caption);
        void EndUpdate();
        void RemovePresenter();
        string RosterDescription { get; set; }
        string RosterNotes { get; set; }
        /// <summary>
        /// The first three arguments are DateTimes and the last is a whole number of minutes; for
        /// example, an area open 8 hours passes 480.
        /// </summary>
        void SetRosterRange(DateTime rosterStart, DateTime rosterEnd, DateTime areaStartTime, int operationalMinutes);
        void SetPayrollDetailControlState(bool isEnabled);
        /// <summary>
        /// An int is large enough to hold all four 8-bit channels of the ARGB value the parameter
        /// name refers to, the same packing that System.Drawing.Color.ToArgb and Color.FromArgb
        /// use.
        /// </summary>
        void SetRosterCaptionForeColour(int argb);
        /// <summary>
        /// Displays the number of warnings next to the warning icon
        /// </summary>
        /// <param name="numberOfWarnings">The number of warnings to display</param>
        void SetWarningCount(int numberOfWarnings);
        /// <summary>
        /// Causes the roster window to close
        /// </summary>
        void CloseView();
        /// <summary>
        /// These two return the Windows Forms DialogResult rather than bool, so a caller can tell
        /// Cancel apart from No when PromptWithCancel is used.
        /// </summary>
        DialogResult Prompt(string message, string caption);
        DialogResult PromptWithCancel(string message, string caption);

        bool Show();

        bool IsOverlayLayerEnabled { get; set; }

        bool RequiresSave { get; set; }

        /// <summary>
        /// Total hours go in as a decimal, while SetTotalHoursForDay further down takes a
        /// preformatted string.
        /// </summary>
        void AddTotalHours(decimal totalHours);
        
        /// <summary>
        /// The wage cost, wage percentage and revenue setters come in Week and Day pairs, so a
        /// presenter sets each figure twice, once per scope.
        /// </summary>
        void SetWageCostWeek(decimal wageCost);
        void SetWageCostDay(decimal wageCost);
        void SetWageCostPercentWeek(decimal wageCostPercent);
        void SetWageCostPercentDay(decimal wageCostPercent);
        void SetTargetWageDescription(string description);
        void SetTargetWagePercentDescription(string description);
        void SetRevenueDay(decimal revenue);
        void SetRevenueWeek(decimal revenue);
        void SetRosterStatus(RosterStatus status);
        void SetRosterTitle(string title);
        void SetRosterCaption(string caption);
        void SetRosterHeaderDescription(string description);
        void SetRosterHeader(string description);

        /// <summary>
        /// Rows are added, updated and removed one PayrollDetail at a time, so the caller keeps the
        /// view in step with each change.
        /// </summary>
        void AddDetail(PayrollDetail payrollDetail);
        void UpdateDetail(PayrollDetail payrollDetail);
        void RemoveDetail(PayrollDetail payrollDetail);
        void ShowExtraDetails(bool isShown);
        bool IsActivateCommandVisible { get; set; }
        bool IsDeactivateCommandVisible { get; set; }
        bool IsCompleteCommandVisible { get; set; }
        bool IsFindCommandVisible { get; set; }
        bool IsReportsCommandVisible { get; set; }
        bool IsEmployeeCalendarCommandVisible { get; set; }
        bool IsPublicCalendarCommandVisible { get; set; }
        /// <summary>
        /// Receives the full set of EmployeeType values at once, before any details that might
        /// refer to them.
        /// </summary>
        void InitialiseEmployeeTypes(System.Collections.Generic.IEnumerable<EmployeeType> types);
        bool ViewRosterFinancials { get; set; }
        void SetTotalHoursForDay(string totalHours);
        /// <summary>
        /// Each colour is a System.Drawing.Color the presenter can both read and assign, one per
        /// kind of time shown on the roster.
        /// </summary>
        Color WorkingColour { get; set; }
        Color BreakColour { get; set; }
        Color PaidBreakColour { get; set; }
        Color UntilRequiredColour { get; set; }
        Color AuctionedColour { get; set; }
        Color UnapprovedColour { get; set; }
    }
}

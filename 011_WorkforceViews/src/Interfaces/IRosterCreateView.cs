/*
 * Declares the view contract for a roster-creation wizard. A RosterCreatePresenter attaches
 * itself, fills sites, areas and rosters, moves between steps through the Show... methods, and
 * sets the Next, Previous and Create button flags as the steps change. RosterSource,
 * FilteredRosterStatus and Weekending are read and written by the presenter to carry choices
 * between steps.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;
    using Workforce.Views.RosterCreateWizard;

    public interface IRosterCreateView : IDisposable
    {
        void AddArea(Area area, bool isSelected);
        void AddBaseRoster(Roster roster);
        void AddRoster(Roster roster);
        void AddSite(Area site, bool isSelected);
        void AttachPresenter(RosterCreatePresenter presenter);
        void BeginUpdate();
        void Clear();
        void ClearAreas();
        bool Display();
        bool DisplayPrompt(string text, string caption);
        void DisplayWarning(string text, string caption);
        void EndUpdate();
        RosterStatus FilteredRosterStatus { get; set; }
        /// <summary>
        /// Takes no argument; the criterion it can use is the FilteredRosterStatus property, so
        /// that property is set before this call.
        /// </summary>
        void FilterRosters();
        bool IsCreateButtonEnabled { get; set; }
        bool IsNextButtonEnabled { get; set; }
        bool IsPreviousButtonEnabled { get; set; }
        bool IsWeekendingVisible { get; set; }
        void RemovePresenter();
        RosterSource RosterSource { get; set; }
        void ShowRosterBase();
        void ShowRosterChoice();
        void ShowRosterSource();
        void ShowRosterTypeChoice();
        /// <summary>
        /// Area and createFrom arrive as strings, so the caller formats them before the summary
        /// step is shown.
        /// </summary>
        void ShowSummary(RosterType itemType, string area, string createFrom, DateTime weekending);
        DateTime Weekending { get; set; }
    }
}

/*
 * Declares the view contract for a per-week roster summary. A RosterSummaryPresenter attaches
 * itself, calls Setup with the week ending, RosterCycle and number of weeks, then adds
 * RosterSummary rows and sets the area, employee and weekly-status figures.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using WorkforceManagement.Views.RosterSummaryView;

    public interface IRosterSummaryView : IDisposable
    {
        void AddRosterSummary(RosterSummary summary);
        void AddSite(Area area, bool isSelected);
        void AttachPresenter(RosterSummaryPresenter presenter);
        void RemovePresenter();
        void BeginUpdate();
        void Clear();
        void EndUpdate();
        void Setup(DateTime weekending, RosterCycle rosterCycle, int numberOfWeeks);
        int ActiveAreaCount { get; set; }
        int ActiveEmployeeCount { get; set; }
        string WeeklyStatus { get; set; }
        /// <summary>
        /// Typed as object, so the contract does not constrain which container kind is assigned.
        /// </summary>
        object Parent { get; set; }
    }
}

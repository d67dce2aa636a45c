/*
 * Declares the view contract for browsing rosters. A RosterListPresenter attaches itself, fills
 * sites, areas, status modes and rosters, sets the DateFrom and DateTo window, and turns each
 * roster command on or off through its own flag. SelectedRoster is the only roster the presenter
 * reads back, and DetachPresenter is the release call paired with AttachPresenter.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;
using Workforce.Views.Presenters.RosterList;

namespace Workforce.Views.Interfaces
{
    public interface IRosterListView : IDisposable
    {
        bool CanUnlockRosters { get; set; }
        void AddArea(Area area);
        void AddRoster(Roster roster);
        void AddSite(Area site, bool isSelected);
        /// <summary>
        /// Statuses are RosterListMode values, the same type SetRosterMode takes, so an added entry
        /// can also be selected as the mode.
        /// </summary>
        void AddStatus(RosterListMode status, bool isSelected);
        void AttachPresenter(RosterListPresenter presenter);
        void BeginUpdate();
        void Clear();
        /// <summary>
        /// Both dates are settable on their own; nothing in the contract makes DateFrom precede
        /// DateTo.
        /// </summary>
        DateTime DateFrom { get; set; }
        DateTime DateTo { get; set; }
        void DetachPresenter();
        bool DisplayPrompt(string text, string title);
        void EndUpdate();
        void Filter();
        bool IsActivateCommandEnabled { get; set; }
        bool IsCommandToolbarVisible { get; set; }
        bool IsCompleteCommandEnabled { get; set; }
        bool IsDeleteCommandEnabled { get; set; }
        bool IsLockCommandEnabled { get; set; }
        bool IsRecalculateCommandEnabled { get; set; }
        bool IsSelectButtonEnabled { get; set; }
        bool IsUncompleteCommandEnabled { get; set; }
        bool IsUnlockCommandEnabled { get; set; }
        void Remove(Roster roster);
        /// <summary>
        /// Get-only, so the presenter cannot choose the selection through this property.
        /// </summary>
        Roster SelectedRoster { get; }
        void SetRosterMode(RosterListMode mode);
        void ShowValidationError(string message, string title);
        void WaitCursorOff();
        void WaitCursorOn();

        bool Display();
    }
}

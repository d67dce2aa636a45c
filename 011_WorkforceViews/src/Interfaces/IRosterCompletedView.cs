/*
 * Declares the view contract for a completed roster's summary. A RosterCompletedPresenter attaches
 * itself, sets the descriptive and money fields, adds RosterCompletedRecord rows, and can ask the
 * user questions or warn them.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.Views.Presenters;
    using Workforce.Views.RosterCompleted;

    public interface IRosterCompletedView : IDisposable
    {
        void AddRecord(RosterCompletedRecord record);
        string AreaDescription { get; set; }
        void AttachPresenter(RosterCompletedPresenter presenter);
        void CloseView();
        /// <summary>
        /// Returns bool, while DisplayWarning returns nothing, so only the prompt gives the caller
        /// a result to branch on.
        /// </summary>
        bool DisplayPrompt(string text, string title);
        void DisplayWarning(string text, string title);
        void RemovePresenter();
        decimal Revenue { get; set; }
        string RosterDescription { get; set; }
        decimal TargetDollar { get; set; }
        decimal WageCostDollar { get; set; }
        /// <summary>
        /// Revenue, TargetDollar, WageCostDollar and WageCostPercent are separate settable
        /// decimals; the contract does not derive any of them from the others.
        /// </summary>
        decimal WageCostPercent { get; set; }
        DateTime Weekending { get; set; }

        bool Display();
    }
}

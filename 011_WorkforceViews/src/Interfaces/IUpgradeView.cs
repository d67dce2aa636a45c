/*
 * Declares the view contract for a database upgrade run by a DatabaseUpgradePresenter: controls
 * can be disabled and re-enabled around the work, progress is reported as an int percentage, and
 * errors and prompts are shown.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IUpgradeView : IDisposable
    {
        void DisableControls();
        void EnableControls();
        /// <summary>
        /// A plain int, so nothing in the type itself limits it to 0 through 100.
        /// </summary>
        void SetProgress(int percentage);
        void DisplayError(string message, string title);
        bool DisplayPrompt(string message, string title);
        void AttachPresenter(DatabaseUpgradePresenter presenter);
        void RemovePresenter();
        void Display();

        string Title { get; set; }
    }
}

using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces 
{
    public interface IBackupView : IDisposable
    {
        /// <summary>
        /// Gets/Sets whether to show the final results of the backup or restore
        /// </summary>
        bool IsShowResults
        {
            get;
            set;
        }
        void AddLog(string message);
        void AttachPresenter(BackupPresenter presenter);
        void ClearLog();
        string Database
        {
            get; set;
        }
        void DisableBackupControls();
        void EnableBackupControls();
        string OutputFilename
        {
            get;
            set;
        }
        string Password
        {
            get;
            set;
        }
        string Server
        {
            get;
            set;
        }
        /// <summary>
        /// Sets whether the view is used for backup, restore or schema creation
        /// </summary>
        /// <param name="mode">backup mode</param>
        void SetMode(BackupMode mode);
        /// <summary>
        /// Sets the completion percentage (value between 0 and 100) for the current session
        /// </summary>
        /// <param name="percent">completion percentage (0-100)</param>
        void UpdateProgress(int percent);
        string Username
        {
            get;
            set;
        }
        void Display();
        void DetachPresenter();
    }
}

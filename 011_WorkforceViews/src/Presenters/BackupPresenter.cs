/*
 * Backs up or restores the database named in the view through SQL Server Management Objects.
 * DisplayView prefills server, database and credentials from the global connection string, pushes
 * the current mode and shows the view, detaching afterwards in a finally block. Backup checks the
 * three required fields, disables the controls, resets progress and log, then runs DoBackup or
 * DoRestore depending on BackupMode, and re-enables the controls at the end. The SMO
 * PercentComplete and Information events feed the view's progress bar and log while the operation
 * runs. Failures are logged and shown in a message box rather than rethrown.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;

using RENDALOR.Database.Core;
using RENDALOR.Common.Messaging;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

using log4net;

using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class BackupPresenter : IDisposable
    {
        /// <summary>
        /// Shared by all instances; exceptions and server messages are written at Warn level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (BackupPresenter));

        #region Members

        private IBackupView m_view;
        private SaveFileDialog m_saveDialog;
        private OpenFileDialog m_openDialog;
        /// <summary>
        /// Decides both which dialog LookForSaveLocation opens and which operation Backup runs;
        /// starts as Backup.
        /// </summary>
        private BackupMode m_mode;

        #endregion

        public BackupPresenter(IBackupView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;
            m_mode = BackupMode.Backup;

            // With AddExtension and DefaultExt set, a name typed without an extension gets one, so
            // "nightly" becomes "nightly.bak".
            m_saveDialog = new SaveFileDialog();
            m_saveDialog.CheckPathExists = true;
            m_saveDialog.AutoUpgradeEnabled = true;
            m_saveDialog.AddExtension = true;
            m_saveDialog.DefaultExt = ".bak";
            m_saveDialog.Filter = @"bak files (*.bak)|*.bak";
            m_saveDialog.FilterIndex = 1;

            // CheckFileExists makes the user pick a file that already exists, since a restore
            // reads from it.
            m_openDialog = new OpenFileDialog();
            m_openDialog.Filter = @"bak files (*.bak)|*.bak";
            m_openDialog.DefaultExt = ".bak";
            m_openDialog.AutoUpgradeEnabled = true;
            m_openDialog.FilterIndex = 1;
            m_openDialog.CheckFileExists = true;
            m_openDialog.CheckPathExists = true;
        }

        #region IBackupHandler Members

        /// <summary>
        /// update the view of the progress..
        /// </summary>
        private void bkp_PercentComplete(object sender, PercentCompleteEventArgs e)
        {
            // The percentage is passed through unchanged. Backup sets a 10 percent step, so it
            // reports 10, 20 and so on up to 100.
            m_view.UpdateProgress(e.Percent);
        }

        /// <summary>
        /// Checks server, database and file name in that order and stops at the first empty one, so
        /// at most one error box appears; null and empty count alike, and username and password are
        /// not checked.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(m_view.Server))
            {
                MessageBox.Show("Server name must be specified", "No Server", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (string.IsNullOrEmpty(m_view.Database))
            {
                MessageBox.Show("Database must be specified", "No Database", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (string.IsNullOrEmpty(m_view.OutputFilename))
            {
                MessageBox.Show("Output file must be specified", "No Output file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void DisabledBackupControls()
        {
            m_view.DisableBackupControls();
        }

        private void EnableBackupControls()
        {
            m_view.EnableBackupControls();
        }

        /// <summary>
        /// Starts in the folder of the current file name if one is set, otherwise in the
        /// executable's folder. The file name changes only on OK, so cancelling keeps the previous
        /// value.
        /// </summary>
        private void LookForRestore()
        {
            if (!string.IsNullOrEmpty(m_view.OutputFilename))
            {
                m_openDialog.InitialDirectory = Path.GetDirectoryName(m_view.OutputFilename);
            }
            else
            {
                m_openDialog.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            }

            if (m_openDialog.ShowDialog() == DialogResult.OK)
                m_view.OutputFilename = m_openDialog.FileName;

        }

        /// <summary>
        /// Same folder rule as LookForRestore, using the save dialog.
        /// </summary>
        private void LookForBackup()
        {
            if (!string.IsNullOrEmpty(m_view.OutputFilename))
            {
                m_saveDialog.InitialDirectory = Path.GetDirectoryName(m_view.OutputFilename);
            }
            else
            {
                m_saveDialog.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            }

            if (m_saveDialog.ShowDialog() == DialogResult.OK)
                m_view.OutputFilename = m_saveDialog.FileName;


        }

        /// <summary>
        /// Called by the view; restore mode needs an existing file to read, while backup mode picks
        /// a file to write.
        /// </summary>
        public void LookForSaveLocation()
        {
            if (m_mode == BackupMode.Restore)
                LookForRestore();
            else
                LookForBackup();
        }

        /// <summary>
        /// try to restore from a backup..
        /// </summary>
        private void DoRestore()
        {
            try
            {
                SqlConnection.ClearAllPools();  //  you HAVE to clear all the pools as the common restore doesn't truncate the db.

                Restore r = new Restore();

                // Restore connects with the server, user and password typed in the view, whereas
                // DoBackup uses the global connection string.
                Server server = new Server(
                new ServerConnection(
                    m_view.Server,  //  not the '.' you should use for the local db
                    m_view.Username, //  user
                    m_view.Password //  password
                    ));

                // Ends every session on the target database before the restore starts, after
                // pooled connections were already cleared above.
                server.KillAllProcesses(m_view.Database);

                r.Devices.AddDevice(m_view.OutputFilename, DeviceType.File);
                r.Database = m_view.Database;
                r.Action = RestoreActionType.Database;
                // Allows the restore to overwrite the existing database of the same name.
                r.ReplaceDatabase = true;

                // Handlers are attached before SqlRestore runs so that progress and server
                // messages reach the view while it runs.
                r.PercentComplete += bkp_PercentComplete;
                r.Information += bkp_Information;

                r.SqlRestore(server);

                MessageBox.Show("Restore Completed Successfully", "Restore Success", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);

            }
            catch (Exception x)
            {
                log.Warn(x.Message, x);

                // Only the inner exception's message goes to the log pane; the outer message is
                // the one shown in the box.
                if (x.InnerException != null)
                    m_view.AddLog(x.InnerException.Message);

                MessageBox.Show(string.Format(CultureInfo.InvariantCulture, "Error:\n{0}", x.Message), "Backup Failed",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void DoBackup()
        {
            try
            {
                Backup bkp = new Backup();

                Server server = new Server();
                // Only the database name and the file come from the view; the server and
                // credentials here come from the global connection string.
                server.ConnectionContext.ConnectionString = BaseDBManager.GlobalConnectionString;

                Database db = new Database();
                db = server.Databases[m_view.Database];

                bkp.Devices.AddDevice(m_view.OutputFilename, DeviceType.File);

                bkp.BackupSetName = "Workforce Manual Backup";
                bkp.BackupSetDescription = "Workforce Manual Backup";
                bkp.Database = m_view.Database;
                bkp.Action = BackupActionType.Database;

                bkp.Initialize = true;              // blow away any media
                bkp.Incremental = false;
                bkp.LogTruncation = BackupTruncateLogType.Truncate;

                // Sets the 10 percent step for PercentComplete events, which gives about ten
                // progress updates.
                bkp.PercentCompleteNotification = 10;

                bkp.PercentComplete += bkp_PercentComplete;
                bkp.Information += bkp_Information;

                bkp.SqlBackup(server);

                MessageBox.Show("Backup Completed Successfully", "Backup Success", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
            catch (Exception x)
            {
                log.Warn(x.Message, x);
                MessageBox.Show(string.Format(CultureInfo.InvariantCulture, "Error:\n{0}", x.Message), "Backup Failed",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each server message is logged and also appended to the view's log as it arrives.
        /// </summary>
        private void bkp_Information(object sender, ServerMessageEventArgs e)
        {
            log.Warn(e.Error.Message);
            m_view.AddLog(e.Error.Message);
        }

        /// <summary>
        /// Entry point for both operations. DoBackup and DoRestore catch their own exceptions, and
        /// the finally block still re-enables the controls if resetting progress or the log throws.
        /// </summary>
        public void Backup()
        {
            if (Validate())
            {
                m_view.DisableBackupControls();

                try
                {
                    // Sets the bar to 0 and adds a blank line, and ClearLog removes that line
                    // straight away.
                    UpdateProgress(0, string.Empty);
                    ClearLog();

                    if (m_mode == BackupMode.Backup)
                    {
                        DoBackup();
                    }
                    else
                    {
                        DoRestore();   
                    }
                   
                }
                finally
                {
                    m_view.EnableBackupControls();
                }
            }
        }

        /// <summary>
        /// Moves the bar and appends the message as its own line.
        /// </summary>
        private void UpdateProgress(int percent, string message)
        {
            m_view.UpdateProgress(percent);
            AddLog(message);
        }

        public void ClearLog()
        {
            m_view.ClearLog();
        }

        /// <summary>
        /// Adds a trailing newline so each message sits on its own line, so "Done" is added as
        /// "Done\n".
        /// </summary>
        public void AddLog(string message)
        {
            m_view.AddLog(string.Format(CultureInfo.InvariantCulture, "{0}\n", message));
        }

        #endregion

        #region Properties

        /// <summary>
        /// gets/sets the mode..
        /// </summary>
        public BackupMode BackupMode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        #endregion

        #region IDisposable Members

        public void DisplayView()
        {
            m_view.AttachPresenter(this);
            try
            {
                // Prefills the view from the global connection string, so "Data Source=srv;Initial
                // Catalog=wf" gives Server "srv" and Database "wf". A missing key comes back as an
                // empty string, which Validate then rejects for server and database.
                SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(BaseDBManager.GlobalConnectionString);

                m_view.Database = csBuilder.InitialCatalog;
                m_view.Server = csBuilder.DataSource;
                m_view.Username = csBuilder.UserID;
                m_view.Password = csBuilder.Password;
                
                m_view.ClearLog();
                m_view.IsShowResults = false;
                m_view.UpdateProgress(0);

                // Sends the mode set through BackupMode to the view before it is shown.
                m_view.SetMode(m_mode);

                m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }


        /// <summary>
        /// Disposes the view passed to the constructor and the file dialogs.
        /// </summary>
        public void Dispose()
        {
            m_saveDialog.Dispose();
            m_openDialog.Dispose();
            m_view.Dispose();
        }

        #endregion
    }
}

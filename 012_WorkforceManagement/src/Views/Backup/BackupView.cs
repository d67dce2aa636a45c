using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Backup
{
    /// <summary>
    /// A backup of the database to a file, or its restore from one: the server, database and login,
    /// the file, and the progress and messages of the run.
    /// </summary>
    public class BackupView : Form, IBackupView
    {
        private readonly RadioButton backup = new RadioButton { Text = "Back up", AutoSize = true, Checked = true };
        private readonly RadioButton restore = new RadioButton { Text = "Restore", AutoSize = true };
        private readonly TextBox server = new TextBox { Width = 260 };
        private readonly TextBox database = new TextBox { Width = 260 };
        private readonly TextBox username = new TextBox { Width = 160 };
        private readonly TextBox password = new TextBox { Width = 160, UseSystemPasswordChar = true };
        private readonly TextBox outputFilename = new TextBox { Width = 260 };
        private readonly Button browse = new Button { Text = "...", Width = 30 };
        private readonly ProgressBar progress = new ProgressBar { Width = 300, Maximum = 100 };
        private readonly TextBox log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        private readonly Button start = new Button { Text = "Start" };
        private readonly Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
        private BackupPresenter presenter;

        public BackupView()
        {
            Text = "Backup and Restore";
            ClientSize = new Size(460, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
            Add(fields, string.Empty, Row(backup, restore));
            Add(fields, "Server", server);
            Add(fields, "Database", database);
            Add(fields, "User name", username);
            Add(fields, "Password", password);
            Add(fields, "File", Row(outputFilename, browse));
            Add(fields, "Progress", progress);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, start });
            Controls.Add(log);
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = close;

            backup.CheckedChanged += (s, e) => { if (backup.Checked && presenter != null) presenter.BackupMode = BackupMode.Backup; };
            restore.CheckedChanged += (s, e) => { if (restore.Checked && presenter != null) presenter.BackupMode = BackupMode.Restore; };
            browse.Click += (s, e) => presenter.LookForSaveLocation();
            start.Click += (s, e) => presenter.Backup();
        }

        private static Control Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            row.Controls.AddRange(controls);
            return row;
        }

        private static void Add(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public bool IsShowResults { get; set; }

        public string Database
        {
            get { return database.Text; }
            set { database.Text = value; }
        }

        public string OutputFilename
        {
            get { return outputFilename.Text; }
            set { outputFilename.Text = value; }
        }

        public string Password
        {
            get { return password.Text; }
            set { password.Text = value; }
        }

        public string Server
        {
            get { return server.Text; }
            set { server.Text = value; }
        }

        public string Username
        {
            get { return username.Text; }
            set { username.Text = value; }
        }

        public void AttachPresenter(BackupPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void AddLog(string message)
        {
            log.AppendText(message.Replace("\n", Environment.NewLine));
        }

        public void ClearLog()
        {
            log.Clear();
        }

        public void DisableBackupControls()
        {
            SetControls(false);
        }

        public void EnableBackupControls()
        {
            SetControls(true);
        }

        public void SetMode(BackupMode mode)
        {
            backup.Checked = mode == BackupMode.Backup;
            restore.Checked = mode == BackupMode.Restore;
        }

        public void UpdateProgress(int percent)
        {
            progress.Value = percent;
        }

        private void SetControls(bool enabled)
        {
            foreach (Control control in new Control[] { backup, restore, server, database, username, password, outputFilename, browse, start, close })
            {
                control.Enabled = enabled;
            }
        }
    }
}

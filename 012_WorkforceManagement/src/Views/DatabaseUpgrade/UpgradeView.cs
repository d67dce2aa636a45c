using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.DatabaseUpgrade
{
    /// <summary>
    /// The database install or upgrade: Start runs it in the background and the bar shows how far
    /// it has come.
    /// </summary>
    public class UpgradeView : Form, IUpgradeView
    {
        private readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Top, Height = 24, Maximum = 100 };
        private readonly Button start = new Button { Text = "Start" };
        private readonly Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
        private DatabaseUpgradePresenter presenter;

        public UpgradeView()
        {
            Text = "Database Upgrade";
            ClientSize = new Size(440, 84);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            Padding = new Padding(8);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, start });
            Controls.Add(progress);
            Controls.Add(buttons);
            CancelButton = close;

            // The window stays open while the upgrade runs; the presenter enables the controls
            // again when it ends.
            start.Click += (s, e) =>
            {
                DisableControls();
                close.Enabled = false;
                presenter.Start();
            };
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public void AttachPresenter(DatabaseUpgradePresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void DisableControls()
        {
            start.Enabled = false;
        }

        public void EnableControls()
        {
            start.Enabled = true;
            close.Enabled = true;
        }

        public void SetProgress(int percentage)
        {
            progress.Value = percentage;
        }

        public void DisplayError(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public bool DisplayPrompt(string message, string title)
        {
            return MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}

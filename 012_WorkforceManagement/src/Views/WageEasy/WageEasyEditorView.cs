using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageEasy
{
    /// <summary>
    /// The WageEasy database that the WageEasy screens read: its file, password and OLE DB provider,
    /// saved on OK.
    /// </summary>
    public class WageEasyEditorView : Form, IWageEasyEditorView
    {
        private readonly TextBox databasePath = new TextBox { Width = 260 };
        private readonly TextBox databasePassword = new TextBox { Width = 160, UseSystemPasswordChar = true };
        private readonly TextBox dataProvider = new TextBox { Width = 260 };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private WageEasyEditorPresenter presenter;

        public WageEasyEditorView()
        {
            Text = "WageEasy Database";
            ClientSize = new Size(460, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var browse = new Button { Text = "Browse...", AutoSize = true };
            var pathPanel = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
            pathPanel.Controls.AddRange(new Control[] { databasePath, browse });
            Add("Database", pathPanel);
            Add("Password", databasePassword);
            Add("Provider", dataProvider);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            browse.Click += OnBrowse;
            ok.Click += (s, e) =>
            {
                presenter.SetDatabasePath(databasePath.Text);
                presenter.SetDatabasePassword(databasePassword.Text);
                presenter.SetDataProvider(dataProvider.Text);
            };
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public string DatabasePath
        {
            get { return databasePath.Text; }
            set { databasePath.Text = value; }
        }

        public string DatabasePassword
        {
            get { return databasePassword.Text; }
            set { databasePassword.Text = value; }
        }

        public string DataProvider
        {
            get { return dataProvider.Text; }
            set { dataProvider.Text = value; }
        }

        public void AttachPresenter(WageEasyEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "WageEasy database (*.mdb)|*.mdb|All files (*.*)|*.*", FileName = databasePath.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    databasePath.Text = dialog.FileName;
                }
            }
        }
    }
}

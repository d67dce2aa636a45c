using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.KibanaSync
{
    /// <summary>
    /// The settings of the upload of hourly wages and revenue to Kibana; the presenter saves each
    /// setting as it is changed.
    /// </summary>
    public class KibanaSyncEditorView : Form, IKibanaSyncEditorView
    {
        private readonly CheckBox enabled = new CheckBox { Text = "Upload to Kibana", AutoSize = true };
        private readonly TextBox uri = new TextBox { Width = 260 };
        private readonly TextBox username = new TextBox { Width = 160 };
        private readonly TextBox password = new TextBox { Width = 160, UseSystemPasswordChar = true };
        private readonly NumericUpDown requestTimeout = Number();
        private readonly NumericUpDown maxRetries = Number();
        private readonly NumericUpDown maxOperations = Number();
        private readonly CheckBox useHttps = new CheckBox { Text = "Use HTTPS", AutoSize = true };
        private readonly NumericUpDown uploadInterval = Number();
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private KibanaSyncEditorPresenter presenter;

        public KibanaSyncEditorView()
        {
            Text = "Kibana Sync";
            ClientSize = new Size(420, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            Add(string.Empty, enabled);
            Add("Address", uri);
            Add(string.Empty, useHttps);
            Add("User name", username);
            Add("Password", password);
            Add("Request timeout", requestTimeout);
            Add("Retries", maxRetries);
            Add("Operations per upload", maxOperations);
            Add("Upload interval", uploadInterval);

            var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = close;
            CancelButton = close;

            enabled.CheckedChanged += (s, e) => presenter?.SetKibanaSyncEnabled(enabled.Checked);
            useHttps.CheckedChanged += (s, e) => presenter?.SetUseHttps(useHttps.Checked);
            uri.Validated += (s, e) => presenter?.SetUrl(uri.Text);
            username.Validated += (s, e) => presenter?.SetUsername(username.Text);
            password.Validated += (s, e) => presenter?.SetPassword(password.Text);
            requestTimeout.ValueChanged += (s, e) => presenter?.SetRequestTimeout((int)requestTimeout.Value);
            maxRetries.ValueChanged += (s, e) => presenter?.SetMaxRetries((int)maxRetries.Value);
            maxOperations.ValueChanged += (s, e) => presenter?.SetMaxOperations((int)maxOperations.Value);
            uploadInterval.ValueChanged += (s, e) => presenter?.SetUploadInterval((int)uploadInterval.Value);

            // A text still being typed is saved when the window closes.
            FormClosing += (s, e) =>
            {
                presenter?.SetUrl(uri.Text);
                presenter?.SetUsername(username.Text);
                presenter?.SetPassword(password.Text);
            };
        }

        private static NumericUpDown Number()
        {
            return new NumberBox { Maximum = int.MaxValue, Width = 100 };
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AttachPresenter(KibanaSyncEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool KibanaSyncEnabled { get { return enabled.Checked; } set { enabled.Checked = value; } }
        public string Uri { get { return uri.Text; } set { uri.Text = value; } }
        public string Username { get { return username.Text; } set { username.Text = value; } }
        public string Password { get { return password.Text; } set { password.Text = value; } }
        public int RequestTimeout { get { return (int)requestTimeout.Value; } set { requestTimeout.Value = value; } }
        public int MaxRetries { get { return (int)maxRetries.Value; } set { maxRetries.Value = value; } }
        public int MaxOperations { get { return (int)maxOperations.Value; } set { maxOperations.Value = value; } }
        public bool UseHttps { get { return useHttps.Checked; } set { useHttps.Checked = value; } }
        public int UploadInterval { get { return (int)uploadInterval.Value; } set { uploadInterval.Value = value; } }
    }
}

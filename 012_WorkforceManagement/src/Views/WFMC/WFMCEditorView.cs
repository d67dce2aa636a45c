using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WFMC
{
    /// <summary>
    /// The settings of the WFMC events: whether they are sent, the environment, and the Auth0 client
    /// and subscription they are sent with; the presenter saves each setting as it is changed.
    /// </summary>
    public class WFMCEditorView : Form, IWFMCEditorView
    {
        private readonly CheckBox enabled = new CheckBox { Text = "Send WFMC events", AutoSize = true };
        private readonly NumericUpDown environment = new NumberBox { Maximum = int.MaxValue, Width = 100 };
        private readonly TextBox clientId = new TextBox { Width = 260 };
        private readonly TextBox clientSecret = new TextBox { Width = 260, UseSystemPasswordChar = true };
        private readonly TextBox subscriptionId = new TextBox { Width = 260 };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private WFMCEditorPresenter presenter;

        public WFMCEditorView()
        {
            Text = "WFMC Settings";
            ClientSize = new Size(420, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            Add(string.Empty, enabled);
            Add("Environment", environment);
            Add("Client id", clientId);
            Add("Client secret", clientSecret);
            Add("Subscription id", subscriptionId);

            var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = close;
            CancelButton = close;

            enabled.CheckedChanged += (s, e) => presenter?.SetWFMCEventsEnabled(enabled.Checked);
            environment.ValueChanged += (s, e) => presenter?.SetEventsEnvironment((int)environment.Value);
            clientId.Validated += (s, e) => presenter?.SetEventsClientId(clientId.Text);
            clientSecret.Validated += (s, e) => presenter?.SetEventsClientSecret(clientSecret.Text);
            subscriptionId.Validated += (s, e) => presenter?.SetEventsSubscriptionId(subscriptionId.Text);

            // A text still being typed is saved when the window closes.
            FormClosing += (s, e) =>
            {
                presenter?.SetEventsClientId(clientId.Text);
                presenter?.SetEventsClientSecret(clientSecret.Text);
                presenter?.SetEventsSubscriptionId(subscriptionId.Text);
            };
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

        public void AttachPresenter(WFMCEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool WFMCEventsEnabled { get { return enabled.Checked; } set { enabled.Checked = value; } }
        public int EventsEnvironment { get { return (int)environment.Value; } set { environment.Value = value; } }
        public string EventsClientId { get { return clientId.Text; } set { clientId.Text = value; } }
        public string EventsClientSecret { get { return clientSecret.Text; } set { clientSecret.Text = value; } }
        public string EventsSubscriptionId { get { return subscriptionId.Text; } set { subscriptionId.Text = value; } }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Security
{
    /// <summary>
    /// The logged-in user's new password, typed twice; OK saves it.
    /// </summary>
    public class UserPasswordEditorView : Form, IUserPasswordEditorView
    {
        private readonly Label username = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
        private readonly TextBox password = new TextBox { Width = 200, UseSystemPasswordChar = true, MaxLength = SecurityUser.MaxPasswordLength };
        private readonly TextBox confirm = new TextBox { Width = 200, UseSystemPasswordChar = true, MaxLength = SecurityUser.MaxPasswordLength };
        private UserPasswordEditorPresenter presenter;

        public UserPasswordEditorView()
        {
            Text = "Change Password";
            ClientSize = new Size(360, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            fields.Controls.Add(new Label { Text = "User name", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(username);
            fields.Controls.Add(new Label { Text = "New password", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(password);
            fields.Controls.Add(new Label { Text = "Confirm password", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(confirm);

            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ok.Click += OnOk;
        }

        public string Username
        {
            get { return username.Text; }
            set { username.Text = value; }
        }

        public string Password
        {
            get { return password.Text; }
            set
            {
                password.Text = value;
                confirm.Text = value;
            }
        }

        public void AttachPresenter(UserPasswordEditorPresenter presenter)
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

        private void OnOk(object sender, EventArgs e)
        {
            string message = null;
            if (password.Text.Length < SecurityUser.MinPasswordLength)
            {
                message = "Type the new password.";
            }
            else if (password.Text != confirm.Text)
            {
                message = "The passwords do not match.";
            }

            if (message != null)
            {
                MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            presenter.Save(password.Text);
            DialogResult = DialogResult.OK;
        }
    }
}

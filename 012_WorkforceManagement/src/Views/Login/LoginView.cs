using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Login
{
    /// <summary>
    /// The login dialog: the group (site) to work in, and the user name and password when the
    /// group's security is on.
    /// </summary>
    public class LoginView : Form, ILoginView
    {
        private readonly ComboBox groups = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 100, Top = 15, Width = 200 };
        private readonly TextBox username = new TextBox { Left = 100, Top = 50, Width = 200 };
        private readonly TextBox password = new TextBox { Left = 100, Top = 85, Width = 200, UseSystemPasswordChar = true };
        private LoginPresenter presenter;

        public LoginView()
        {
            Text = "Workforce Management - Login";
            ClientSize = new Size(320, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            var ok = new Button { Text = "Login", Left = 140, Top = 120, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 225, Top = 120, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += OnLogin;
            groups.SelectedIndexChanged += (s, e) => presenter?.ChangeGroup(groups.SelectedItem as Area);

            Controls.AddRange(new Control[]
            {
                new Label { Text = "Site", Left = 15, Top = 18, Width = 80 }, groups,
                new Label { Text = "User name", Left = 15, Top = 53, Width = 80 }, username,
                new Label { Text = "Password", Left = 15, Top = 88, Width = 80 }, password,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Username
        {
            get { return username.Text; }
            set { username.Text = value; }
        }

        public string Password
        {
            get { return password.Text; }
            set { password.Text = value; }
        }

        public bool IsSecurityEnabled
        {
            get { return username.Enabled; }
            set { username.Enabled = password.Enabled = value; }
        }

        public void Display()
        {
            ShowDialog();
        }

        public void AttachPresenter(LoginPresenter presenter)
        {
            this.presenter = presenter;
            presenter.ChangeGroup(groups.SelectedItem as Area);
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void ClearGroups()
        {
            groups.Items.Clear();
        }

        public void AddGroup(Area group, bool isSelected)
        {
            groups.Items.Add(group);
            if (isSelected)
            {
                groups.SelectedItem = group;
            }
        }

        private void OnLogin(object sender, EventArgs e)
        {
            if (presenter.AttemptLogin(Username, Password))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(this, "The user name or password is not correct.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                password.Clear();
            }
        }
    }
}

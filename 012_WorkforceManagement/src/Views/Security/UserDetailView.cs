using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Security
{
    /// <summary>
    /// One user: name, password (twice), security group, e-mail, whether active, the point-of-sale
    /// user it stands for, and the departments it is limited to and the areas it is told about,
    /// each picked in the area picker.
    /// </summary>
    public class UserDetailView : Form, IUserDetailView
    {
        private readonly TextBox userName = new TextBox { Width = 220, MaxLength = SecurityUser.MaxUserNameLength };
        private readonly TextBox password = new TextBox { Width = 220, UseSystemPasswordChar = true, MaxLength = SecurityUser.MaxPasswordLength };
        private readonly TextBox confirm = new TextBox { Width = 220, UseSystemPasswordChar = true, MaxLength = SecurityUser.MaxPasswordLength };
        private readonly Label passwordNote = new Label { AutoSize = true, ForeColor = SystemColors.GrayText };
        private readonly ComboBox group = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DisplayMember = "Description" };
        private readonly TextBox email = new TextBox { Width = 220 };
        private readonly CheckBox isActive = new CheckBox { Text = "Active", AutoSize = true };
        private readonly ComboBox pointOfSaleUser = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DisplayMember = "ShortName" };
        private readonly CheckBox areaSecurity = new CheckBox { Text = "Limited to departments", AutoSize = true };
        private readonly Button departments = new Button { Text = "Departments...", AutoSize = true };
        private readonly CheckBox areaNotification = new CheckBox { Text = "Notified of areas", AutoSize = true };
        private readonly Button notificationAreas = new Button { Text = "Areas...", AutoSize = true };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly Button ok = new Button { Text = "OK" };
        private bool isEditEnabled = true;
        private bool setting;
        private UserDetailsPresenter presenter;

        public UserDetailView()
        {
            Text = "User";
            ClientSize = new Size(420, 380);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            Add("User name", userName);
            Add("Password", password);
            Add("Confirm password", confirm);
            Add(string.Empty, passwordNote);
            Add("Security group", group);
            Add("E-mail", email);
            Add(string.Empty, isActive);
            Add("Point-of-sale user", pointOfSaleUser);
            Add(string.Empty, Row(areaSecurity, departments));
            Add(string.Empty, Row(areaNotification, notificationAreas));

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ok.Click += OnOk;
            departments.Click += OnDepartments;
            notificationAreas.Click += OnNotificationAreas;
            areaSecurity.CheckedChanged += (s, e) =>
            {
                if (!setting && !areaSecurity.Checked) presenter?.SelectAreas(new Area[0]);
                EnableControls();
            };
            areaNotification.CheckedChanged += (s, e) =>
            {
                if (!setting && !areaNotification.Checked) presenter?.SelectNotificationAreas(new Area[0]);
                EnableControls();
            };
            EnableControls();
        }

        private static Control Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            row.Controls.AddRange(controls);
            return row;
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public bool IsActive
        {
            get { return isActive.Checked; }
            set { isActive.Checked = value; }
        }

        public PointOfSaleUser PointOfSaleUser
        {
            get { return (PointOfSaleUser)pointOfSaleUser.SelectedItem ?? new PointOfSaleUser(); }
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set
            {
                isEditEnabled = value;
                EnableControls();
            }
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Confirm
        {
            get { return confirm.Text; }
            set { confirm.Text = value; }
        }

        public bool AreaSecurity
        {
            get { return areaSecurity.Checked; }
            set { Set(areaSecurity, value); }
        }

        public bool AreaNotification
        {
            get { return areaNotification.Checked; }
            set { Set(areaNotification, value); }
        }

        public SecurityGroup Group
        {
            get { return (SecurityGroup)group.SelectedItem; }
            set { SelectGroup(value == null ? Guid.Empty : value.Id); }
        }

        public string Password
        {
            get { return password.Text; }
            set { password.Text = value; }
        }

        public string UserName
        {
            get { return userName.Text; }
            set { userName.Text = value; }
        }

        public string Email
        {
            get { return email.Text; }
            set { email.Text = value; }
        }

        public void AttachPresenter(UserDetailsPresenter presenter)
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

        public void Clear()
        {
            userName.Text = string.Empty;
            password.Text = string.Empty;
            confirm.Text = string.Empty;
            email.Text = string.Empty;
            group.SelectedIndex = -1;
            pointOfSaleUser.SelectedIndex = pointOfSaleUser.Items.Count == 0 ? -1 : 0;
            Set(isActive, true);
            Set(areaSecurity, false);
            Set(areaNotification, false);
        }

        public void FillGroupCombo(Collection<SecurityGroup> g)
        {
            group.Items.Clear();
            foreach (SecurityGroup securityGroup in g)
            {
                group.Items.Add(securityGroup);
            }
        }

        public void SelectGroup(Guid groupId)
        {
            group.SelectedItem = group.Items.Cast<SecurityGroup>().FirstOrDefault(o => o.Id == groupId);
        }

        /// <summary>
        /// An existing user keeps the password when both password boxes are left empty.
        /// </summary>
        public void SetEditDisplay()
        {
            passwordNote.Text = "Leave the password empty to keep it.";
        }

        public void SetUserList(IEnumerable<PointOfSaleUser> users, Guid selectedId)
        {
            pointOfSaleUser.Items.Clear();
            foreach (PointOfSaleUser user in users)
            {
                pointOfSaleUser.Items.Add(user);
            }

            pointOfSaleUser.SelectedItem = pointOfSaleUser.Items.Cast<PointOfSaleUser>().FirstOrDefault(o => o.Id == selectedId);
        }

        private void Set(CheckBox box, bool value)
        {
            setting = true;
            try
            {
                box.Checked = value;
            }
            finally
            {
                setting = false;
            }
        }

        private void EnableControls()
        {
            foreach (Control control in new Control[] { userName, password, confirm, group, email, isActive, pointOfSaleUser, areaSecurity, areaNotification })
            {
                control.Enabled = isEditEnabled;
            }

            departments.Enabled = isEditEnabled && areaSecurity.Checked;
            notificationAreas.Enabled = isEditEnabled && areaNotification.Checked;
        }

        private void OnDepartments(object sender, EventArgs e)
        {
            PickAreas("Departments", picker => presenter.SelectAreas(picker.Display(Guid.Empty, presenter.RetrieveAreas())));
        }

        private void OnNotificationAreas(object sender, EventArgs e)
        {
            PickAreas("Notified Areas", picker => presenter.SelectNotificationAreas(picker.Display(presenter.RetrieveNotificationAreas())));
        }

        private void PickAreas(string title, Action<AreaTreeSelectPresenter> pick)
        {
            try
            {
                using (var picker = IoC.Resolve<AreaTreeSelectPresenter>())
                {
                    picker.Title = title;
                    pick(picker);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            string message = null;
            if (userName.Text.Trim().Length < SecurityUser.MinUserNameLength)
            {
                message = "The user needs a name.";
            }
            else if (group.SelectedItem == null)
            {
                message = "The user needs a security group.";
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

            DialogResult = DialogResult.OK;
        }
    }
}

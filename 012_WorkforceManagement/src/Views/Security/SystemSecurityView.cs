using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Security
{
    /// <summary>
    /// The security groups and the users of the selected group: add, edit and delete of each, the
    /// groups in the security group editor and the users in the user editor.
    /// </summary>
    public class SystemSecurityView : Form, ISystemSecurityView
    {
        private readonly ListView groupList = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly ListView userList = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button addGroup = new Button { Text = "Add" };
        private readonly Button editGroup = new Button { Text = "Edit" };
        private readonly Button deleteGroup = new Button { Text = "Delete" };
        private readonly Button addUser = new Button { Text = "Add" };
        private readonly Button editUser = new Button { Text = "Edit" };
        private readonly Button deleteUser = new Button { Text = "Delete" };
        private readonly CheckBox showAll = new CheckBox { Text = "Show inactive users", AutoSize = true };
        private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
        private bool isAddEnabled = true;
        private bool isEditEnabled = true;
        private bool isDeleteEnabled = true;
        private SystemSecurityPresenter presenter;
        private bool loading;

        public SystemSecurityView()
        {
            Text = "Users and Groups";
            ClientSize = new Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            groupList.Columns.Add("Security group", 220);
            userList.Columns.Add("User name", 200);
            userList.Columns.Add("E-mail", 200);
            userList.Columns.Add("Active", 60);

            var groupButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            groupButtons.Controls.AddRange(new Control[] { addGroup, editGroup, deleteGroup });
            var groupBox = new GroupBox { Text = "Groups", Dock = DockStyle.Left, Width = 260, Padding = new Padding(6) };
            groupBox.Controls.Add(groupList);
            groupBox.Controls.Add(groupButtons);

            var userButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            userButtons.Controls.AddRange(new Control[] { addUser, editUser, deleteUser, showAll });
            var userBox = new GroupBox { Text = "Users", Dock = DockStyle.Fill, Padding = new Padding(6) };
            userBox.Controls.Add(userList);
            userBox.Controls.Add(userButtons);

            var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(status);
            Controls.Add(userBox);
            Controls.Add(groupBox);
            Controls.Add(buttons);
            Controls.Add(statusStrip);
            CancelButton = close;

            groupList.SelectedIndexChanged += (s, e) => { if (!loading) OnGroupSelected(); };
            userList.SelectedIndexChanged += (s, e) => EnableButtons();
            groupList.DoubleClick += (s, e) => { if (editGroup.Enabled) OnEditGroup(s, e); };
            userList.DoubleClick += (s, e) => { if (editUser.Enabled) OnEditUser(s, e); };
            addGroup.Click += OnAddGroup;
            editGroup.Click += OnEditGroup;
            deleteGroup.Click += OnDeleteGroup;
            addUser.Click += OnAddUser;
            editUser.Click += OnEditUser;
            deleteUser.Click += OnDeleteUser;
            showAll.CheckedChanged += (s, e) => presenter?.ToggleDisplayAll();
        }

        public bool IsAddEnabled
        {
            get { return isAddEnabled; }
            set { isAddEnabled = value; EnableButtons(); }
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set { isEditEnabled = value; EnableButtons(); }
        }

        public bool IsDeleteEnabled
        {
            get { return isDeleteEnabled; }
            set { isDeleteEnabled = value; EnableButtons(); }
        }

        public string Status
        {
            get { return status.Text; }
            set { status.Text = value; }
        }

        public void AttachPresenter(SystemSecurityPresenter presenter)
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

        public void LoadUserGroup(Collection<SecurityGroup> groupList, int index)
        {
            loading = true;
            this.groupList.Items.Clear();
            foreach (SecurityGroup group in groupList)
            {
                this.groupList.Items.Add(new ListViewItem(group.Description) { Tag = group });
            }

            if (index >= 0 && index < this.groupList.Items.Count)
            {
                this.groupList.Items[index].Selected = true;
            }

            loading = false;

            OnGroupSelected();
        }

        public void LoadUser(IEnumerable<SecurityUser> userList, int index)
        {
            this.userList.Items.Clear();
            foreach (SecurityUser user in userList)
            {
                var row = new ListViewItem(user.UserName) { Tag = user };
                row.SubItems.Add(user.Email);
                row.SubItems.Add(user.IsActive ? "Yes" : "No");
                this.userList.Items.Add(row);
            }

            if (index >= 0 && index < this.userList.Items.Count)
            {
                this.userList.Items[index].Selected = true;
            }

            EnableButtons();
        }

        public SecurityGroup SelectedGroup()
        {
            return groupList.SelectedItems.Count == 0 ? null : (SecurityGroup)groupList.SelectedItems[0].Tag;
        }

        private SecurityUser SelectedUser
        {
            get { return userList.SelectedItems.Count == 0 ? null : (SecurityUser)userList.SelectedItems[0].Tag; }
        }

        private int GroupIndex
        {
            get { return groupList.SelectedIndices.Count == 0 ? 0 : groupList.SelectedIndices[0]; }
        }

        private int UserIndex
        {
            get { return userList.SelectedIndices.Count == 0 ? 0 : userList.SelectedIndices[0]; }
        }

        private void OnGroupSelected()
        {
            SecurityGroup group = SelectedGroup();
            if (group == null)
            {
                userList.Items.Clear();
            }
            else
            {
                presenter?.DisplayUsers(group, 0);
            }

            EnableButtons();
        }

        /// <summary>
        /// The Admin group and the support user are locked: they are neither edited nor deleted.
        /// </summary>
        private void EnableButtons()
        {
            SecurityGroup group = SelectedGroup();
            SecurityUser user = SelectedUser;
            bool groupLocked = presenter == null || presenter.IsLocked(group);
            bool userLocked = presenter == null || presenter.IsLocked(user);

            addGroup.Enabled = isAddEnabled;
            editGroup.Enabled = isEditEnabled && !groupLocked;
            deleteGroup.Enabled = isDeleteEnabled && !groupLocked;
            addUser.Enabled = isAddEnabled && group != null;
            editUser.Enabled = isEditEnabled && !userLocked;
            deleteUser.Enabled = isDeleteEnabled && !userLocked;
        }

        private void OnAddGroup(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<UserGroupPresenter>())
            {
                if (editor.Add())
                {
                    presenter.DisplayUserGroup(GroupIndex);
                }
            }
        }

        private void OnEditGroup(object sender, EventArgs e)
        {
            SecurityGroup group = SelectedGroup();
            if (group == null)
            {
                return;
            }

            int index = GroupIndex;
            using (var editor = IoC.Resolve<UserGroupPresenter>())
            {
                editor.Edit(group);
            }

            presenter.DisplayUserGroup(index);
        }

        private void OnDeleteGroup(object sender, EventArgs e)
        {
            SecurityGroup group = SelectedGroup();
            if (group == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<UserGroupPresenter>())
            {
                if (editor.HasChildren(group.Id))
                {
                    MessageBox.Show(this, "The group '" + group.Description + "' has users and cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (MessageBox.Show(this, "Delete the group '" + group.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    editor.Delete(group);
                    presenter.DisplayUserGroup(0);
                }
            }
        }

        private void OnAddUser(object sender, EventArgs e)
        {
            SecurityGroup group = SelectedGroup();
            using (var editor = IoC.Resolve<UserDetailsPresenter>())
            {
                editor.Add(group);
            }

            presenter.DisplayUsers(group, UserIndex);
        }

        private void OnEditUser(object sender, EventArgs e)
        {
            SecurityUser user = SelectedUser;
            if (user == null)
            {
                return;
            }

            int index = UserIndex;
            using (var editor = IoC.Resolve<UserDetailsPresenter>())
            {
                editor.Edit(user);
            }

            presenter.DisplayUsers(SelectedGroup(), index);
        }

        private void OnDeleteUser(object sender, EventArgs e)
        {
            SecurityUser user = SelectedUser;
            if (user == null)
            {
                return;
            }

            if (MessageBox.Show(this, "Delete the user '" + user.UserName + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                using (var editor = IoC.Resolve<UserDetailsPresenter>())
                {
                    editor.Delete(user);
                }

                presenter.DisplayUsers(SelectedGroup(), 0);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Security
{
    /// <summary>
    /// One security group: its description and its rights, the bits of its access key, as a tree
    /// of the program's permissions (WorkforcePermissionDictionary): each group and item may have
    /// an "all" right, each item its add, edit, view, delete or execute rights.
    /// </summary>
    public class UserGroupView : Form, IUserGroupView
    {
        private readonly TextBox description = new TextBox { Width = 300, MaxLength = SecurityGroup.MaxDescriptionLength };
        private readonly TreeView rights = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private byte[] accessKey = new byte[128];
        private bool isEditEnabled = true;
        private bool setting;
        private UserGroupPresenter presenter;

        public UserGroupView()
        {
            Text = "Security Group";
            ClientSize = new Size(460, 520);
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Description", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(description);

            foreach (PermissionGroup group in new WorkforcePermissionDictionary().Groups)
            {
                TreeNode groupNode = Node(group.Description, group.AllSecurityBit);
                foreach (PermissionItem item in group.Permissions)
                {
                    // A right of one flag (no add, edit, view... of its own) is the item itself.
                    PermissionItemEntry[] entries = item.Entries.ToArray();
                    bool single = item.AllSecurityBit == 0 && entries.Length == 1 && entries[0].Flag == PermissionFlag.None;
                    TreeNode itemNode = Node(Words(item.Description), single ? entries[0].SecurityBit : item.AllSecurityBit);
                    foreach (PermissionItemEntry entry in single ? new PermissionItemEntry[0] : entries)
                    {
                        itemNode.Nodes.Add(Node(entry.Flag.ToString(), entry.SecurityBit));
                    }

                    groupNode.Nodes.Add(itemNode);
                }

                rights.Nodes.Add(groupNode);
            }

            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            var box = new GroupBox { Text = "Rights", Dock = DockStyle.Fill, Padding = new Padding(6) };
            box.Controls.Add(rights);
            Controls.Add(box);
            Controls.Add(top);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ok.Click += OnOk;
            rights.BeforeCheck += (s, e) => { if (!isEditEnabled && !setting) e.Cancel = true; };
            rights.AfterCheck += OnAfterCheck;
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set
            {
                isEditEnabled = value;
                description.ReadOnly = !value;
            }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public void AttachPresenter(UserGroupPresenter presenter)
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

        public void SetAccessKey(byte[] accessKey)
        {
            this.accessKey = (byte[])accessKey.Clone();
            setting = true;
            try
            {
                foreach (TreeNode node in AllNodes(rights.Nodes))
                {
                    node.Checked = node.Tag != null && IsSet((int)node.Tag);
                }
            }
            finally
            {
                setting = false;
            }
        }

        /// <summary>
        /// The key given, with the bit of each right in the tree as it is ticked.
        /// </summary>
        public byte[] GetAccessKey()
        {
            var key = (byte[])accessKey.Clone();
            foreach (TreeNode node in AllNodes(rights.Nodes).Where(o => o.Tag != null))
            {
                int bit = (int)node.Tag;
                byte mask = (byte)(1 << (bit % 8));
                key[bit / 8] = node.Checked ? (byte)(key[bit / 8] | mask) : (byte)(key[bit / 8] & ~mask);
            }

            return key;
        }

        private bool IsSet(int bit)
        {
            return (accessKey[bit / 8] & (1 << (bit % 8))) != 0;
        }

        private static TreeNode Node(string text, int bit)
        {
            return new TreeNode(text) { Tag = bit == 0 ? (object)null : bit };
        }

        /// <summary>
        /// "EmployeeDetails" -> "Employee Details".
        /// </summary>
        private static string Words(string name)
        {
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// A node that is no right itself (a heading) ticks or unticks what is under it.
        /// </summary>
        private void OnAfterCheck(object sender, TreeViewEventArgs e)
        {
            if (setting || e.Action == TreeViewAction.Unknown || e.Node.Tag != null)
            {
                return;
            }

            setting = true;
            try
            {
                foreach (TreeNode node in AllNodes(e.Node.Nodes))
                {
                    node.Checked = e.Node.Checked;
                }
            }
            finally
            {
                setting = false;
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (isEditEnabled && description.Text.Trim().Length < SecurityGroup.MinDescriptionLength)
            {
                MessageBox.Show(this, "The group needs a description.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                description.Focus();
                return;
            }

            DialogResult = DialogResult.OK;
        }
    }
}

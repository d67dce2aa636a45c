using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace WorkforceManagement.Views.Calendars
{
    /// <summary>
    /// The calendars as a tree (a calendar below the one it derives from): add one at the top or
    /// below the selected one, rename it, move it below another, remove it; Save keeps the changes.
    /// Closing with changes not saved asks whether to save them.
    /// </summary>
    public class CalendarEditorView : Form, ICalendarEditorView
    {
        private const string NewCalendarDescription = "New Calendar";

        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox description = new TextBox { Width = 220, MaxLength = 50 };
        private readonly ComboBox parent = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DisplayMember = "Description" };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button addBelow = new Button { Text = "Add Below", Width = 80 };
        private readonly Button remove = new Button { Text = "Remove" };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private bool isEditEnabled = true;
        private CalendarEditorPresenter presenter;

        public CalendarEditorView()
        {
            Text = "Calendars";
            ClientSize = new Size(620, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 1, Dock = DockStyle.Right, Width = 250, Padding = new Padding(8) };
            fields.Controls.Add(new Label { Text = "Description", AutoSize = true });
            fields.Controls.Add(description);
            fields.Controls.Add(new Label { Text = "Below calendar", AutoSize = true });
            fields.Controls.Add(parent);

            var close = new Button { Text = "Close" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, remove, addBelow, add });
            Controls.Add(tree);
            Controls.Add(fields);
            Controls.Add(buttons);

            tree.AfterSelect += (s, e) => ShowSelected();
            description.Validated += OnDescriptionChanged;
            parent.SelectionChangeCommitted += OnParentChanged;
            add.Click += (s, e) => AddNew(null);
            addBelow.Click += (s, e) => { if (tree.SelectedNode != null) AddNew(tree.SelectedNode); };
            remove.Click += OnRemove;
            save.Click += (s, e) => presenter.Save();
            close.Click += (s, e) => Close();
            FormClosing += OnFormClosing;
            ShowSelected();
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set
            {
                add.Enabled = value;
                addBelow.Enabled = value;
            }
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set
            {
                isEditEnabled = value;
                ShowSelected();
            }
        }

        public bool IsDeleteEnabled
        {
            get { return remove.Enabled; }
            set { remove.Enabled = value; }
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public void AttachPresenter(CalendarEditorPresenter presenter)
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

        public void AddCalendar(Calendar calendar)
        {
            tree.Nodes.Add(NewNode(calendar));
            tree.ExpandAll();
        }

        public void RemoveCalendar(Calendar calendar)
        {
            TreeNode node = Find(tree.Nodes, calendar.Id);
            if (node != null)
            {
                node.Remove();
            }
        }

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string title)
        {
            MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Clear()
        {
            tree.Nodes.Clear();
        }

        public void BeginUpdate()
        {
            tree.BeginUpdate();
        }

        public void EndUpdate()
        {
            tree.EndUpdate();
        }

        private static TreeNode NewNode(Calendar calendar)
        {
            var node = new TreeNode(calendar.Description) { Tag = calendar };
            foreach (Calendar child in calendar.Children)
            {
                node.Nodes.Add(NewNode(child));
            }

            return node;
        }

        private static TreeNode Find(TreeNodeCollection nodes, Guid id)
        {
            foreach (TreeNode node in nodes)
            {
                if (((Calendar)node.Tag).Id == id)
                {
                    return node;
                }

                TreeNode found = Find(node.Nodes, id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in All(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        private Calendar Selected
        {
            get { return tree.SelectedNode == null ? null : (Calendar)tree.SelectedNode.Tag; }
        }

        /// <summary>
        /// Shows the selected calendar's description and the calendars it may be moved below (not
        /// itself nor those below it).
        /// </summary>
        private void ShowSelected()
        {
            Calendar selected = Selected;
            description.Text = selected == null ? string.Empty : selected.Description;
            parent.Items.Clear();
            parent.Items.Add(new Calendar(Guid.Empty, "(none)", Guid.Empty));
            parent.SelectedIndex = 0;
            if (selected != null)
            {
                foreach (TreeNode node in All(tree.Nodes))
                {
                    var calendar = (Calendar)node.Tag;
                    if (!IsWithin(node, tree.SelectedNode))
                    {
                        parent.Items.Add(calendar);
                        if (calendar.Id == selected.SuperCalendarId)
                        {
                            parent.SelectedItem = calendar;
                        }
                    }
                }
            }

            description.Enabled = selected != null && isEditEnabled;
            parent.Enabled = selected != null && isEditEnabled;
        }

        private static bool IsWithin(TreeNode node, TreeNode ancestor)
        {
            for (TreeNode n = node; n != null; n = n.Parent)
            {
                if (n == ancestor)
                {
                    return true;
                }
            }

            return false;
        }

        private void AddNew(TreeNode parentNode)
        {
            Calendar calendar = presenter.NewCalendar(NewCalendarDescription, parentNode == null ? Guid.Empty : ((Calendar)parentNode.Tag).Id);
            var node = new TreeNode(calendar.Description) { Tag = calendar };
            (parentNode == null ? tree.Nodes : parentNode.Nodes).Add(node);
            tree.SelectedNode = node;
            description.Focus();
            description.SelectAll();
        }

        private void OnDescriptionChanged(object sender, EventArgs e)
        {
            Calendar selected = Selected;
            if (selected != null && description.Text != selected.Description)
            {
                presenter.SetDescription(selected, description.Text);
                tree.SelectedNode.Text = selected.Description;
            }
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            Calendar selected = Selected;
            if (selected == null)
            {
                return;
            }

            Guid newParent = ((Calendar)parent.SelectedItem).Id;
            presenter.SetParent(selected, newParent);

            TreeNode node = tree.SelectedNode;
            node.Remove();
            (newParent == Guid.Empty ? tree.Nodes : Find(tree.Nodes, newParent).Nodes).Add(node);
            tree.SelectedNode = node;
        }

        private void OnRemove(object sender, EventArgs e)
        {
            Calendar selected = Selected;
            if (selected != null && presenter.Remove(selected))
            {
                RemoveCalendar(selected);
                ShowSelected();
            }
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!RequiresSave || presenter == null)
            {
                return;
            }

            switch (MessageBox.Show(this, "Save the changes to the calendars?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    presenter.Save();
                    break;
                case DialogResult.No:
                    presenter.Cancel();
                    break;
                default:
                    e.Cancel = true;
                    break;
            }
        }
    }
}

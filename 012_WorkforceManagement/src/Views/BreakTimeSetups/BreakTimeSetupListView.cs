using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.BreakTimeSetups
{
    /// <summary>
    /// The break time setups: their list, and add, edit and delete, each opening the break time
    /// setup editor.
    /// </summary>
    public class BreakTimeSetupListView : Form, IBreakTimeSetupListView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button delete = new Button { Text = "Delete" };
        private BreakTimeSetupListPresenter presenter;

        public BreakTimeSetupListView()
        {
            Text = "Break Time Setups";
            ClientSize = new Size(700, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 200);
            list.Columns.Add("Break 1", 160);
            list.Columns.Add("Break 2", 160);
            list.Columns.Add("Break 3", 160);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, edit, add });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += OnAdd;
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public bool IsDeleteEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public void AttachPresenter(BreakTimeSetupListPresenter presenter)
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

        public void AddItem(BreakTimeSetup item)
        {
            var row = new ListViewItem(item.Description) { Tag = item };
            for (int breakNumber = 1; breakNumber <= 3; breakNumber++)
            {
                row.SubItems.Add(Describe(item.GetBreakSetup(breakNumber)));
            }

            list.Items.Add(row);
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        private static string Describe(BreakTimeSetupDetail detail)
        {
            if (!detail.IsEnabled)
            {
                return string.Empty;
            }

            return string.Format("{0} min{1} after {2} min", detail.Entitlement, detail.IsPaid ? " paid" : string.Empty, detail.MinutesWorked);
        }

        private BreakTimeSetup Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (BreakTimeSetup)list.SelectedItems[0].Tag; }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<BreakTimeSetupEditorPresenter>())
            {
                editor.Create();
            }

            presenter.Refresh();
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<BreakTimeSetupEditorPresenter>())
            {
                editor.Edit(presenter.Retrieve(selected.Id));
            }

            presenter.Refresh();
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            if (presenter.IsLinkedToEmployeeType(selected))
            {
                MessageBox.Show(this, "This break time setup is used by an employee type and cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (MessageBox.Show(this, "Delete the break time setup '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Remove(selected);
            }
        }
    }
}

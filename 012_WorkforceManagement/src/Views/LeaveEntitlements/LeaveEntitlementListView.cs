using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveEntitlements
{
    /// <summary>
    /// The leave entitlements: their list, and add and edit through the leave entitlement editor,
    /// and delete (an entitlement that employees have cannot be deleted).
    /// </summary>
    public class LeaveEntitlementListView : Form, ILeaveEntitlementListView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private LeaveEntitlementListPresenter presenter;

        public LeaveEntitlementListView()
        {
            Text = "Leave Entitlements";
            ClientSize = new Size(640, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 200);
            list.Columns.Add("Leave type", 150);
            list.Columns.Add("Rule", 170);
            list.Columns.Add("Amount", 80);

            var add = new Button { Text = "Add" };
            var edit = new Button { Text = "Edit" };
            var delete = new Button { Text = "Delete" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, edit, add });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += OnAdd;
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            list.DoubleClick += OnEdit;
        }

        public void AttachPresenter(LeaveEntitlementListPresenter presenter)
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

        public void SetLeaveEntitlementList(IEnumerable<LeaveEntitlement> entitlements)
        {
            list.BeginUpdate();
            list.Items.Clear();
            foreach (LeaveEntitlement entitlement in entitlements)
            {
                var row = new ListViewItem(entitlement.Description) { Tag = entitlement };
                row.SubItems.Add(entitlement.DayType.Description);
                row.SubItems.Add(LeaveEntitlementEditorView.RuleName(entitlement.RuleType));
                row.SubItems.Add(entitlement.RuleAmount.ToString("0.####"));
                list.Items.Add(row);
            }

            list.EndUpdate();
        }

        private LeaveEntitlement Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (LeaveEntitlement)list.SelectedItems[0].Tag; }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<LeaveEntitlementEditorPresenter>())
            {
                editor.AddNew();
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

            using (var editor = IoC.Resolve<LeaveEntitlementEditorPresenter>())
            {
                editor.EditExisting(selected);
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

            if (presenter.IsLinked(selected))
            {
                MessageBox.Show(this, "Employees have this leave entitlement, so it cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (MessageBox.Show(this, "Delete the leave entitlement '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Delete(selected);
            }
        }
    }
}

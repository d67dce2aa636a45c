using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageAwards
{
    /// <summary>
    /// The wage awards: their list, and add, edit and delete (an award that wage rates belong to
    /// cannot be deleted).
    /// </summary>
    public class WageAwardEditorView : Form, IWageAwardEditorView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button delete = new Button { Text = "Delete" };
        private WageAwardEditorPresenter presenter;

        public WageAwardEditorView()
        {
            Text = "Wage Awards";
            ClientSize = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 380);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, edit, add });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += (s, e) => presenter.AddWageAward();
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsDeleteEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public void Display()
        {
            ShowDialog();
        }

        public void AddWageAward(WageAward award)
        {
            list.Items.Add(new ListViewItem(award.Description) { Tag = award });
        }

        public void AttachPresenter(WageAwardEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void ClearView()
        {
            list.Items.Clear();
        }

        private WageAward Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (WageAward)list.SelectedItems[0].Tag; }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            if (Selected != null)
            {
                presenter.EditWageAward(Selected);
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            if (!presenter.CanDeleteWageAward(selected.Id))
            {
                MessageBox.Show(this, "Wage rates belong to this award, so it cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (MessageBox.Show(this, "Delete the wage award '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.DeleteWageAward(selected);
            }
        }
    }
}

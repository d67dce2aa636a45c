using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The penalties and allowances: their list, with add, edit and delete through the penalty
    /// editor; in selection mode, the penalties that can be chosen for an employee type.
    /// </summary>
    public class PenaltyView : Form, IPenaltyView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly List<Penalty> penalties = new List<Penalty>();
        private readonly CheckBox showInactive = new CheckBox { Text = "Show inactive", AutoSize = true };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button delete = new Button { Text = "Delete" };
        private readonly Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Visible = false };
        private readonly Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
        private PenaltyPresenter presenter;

        public PenaltyView()
        {
            Text = "Penalties and Allowances";
            ClientSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 260);
            list.Columns.Add("Penalty type", 250);
            list.Columns.Add("Active", 80);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, ok, delete, edit, add, showInactive });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += (s, e) => CreatePenalty();
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            list.DoubleClick += (s, e) => { if (edit.Visible && edit.Enabled) OnEdit(s, e); };
            showInactive.CheckedChanged += (s, e) =>
            {
                if (showInactive.Checked) presenter.ShowInactivePenalties();
                else presenter.HideInactivePenalties();
            };
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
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

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AddPenalty(Penalty penalty)
        {
            penalties.Add(penalty);
            if (presenter.IsVisible(penalty))
            {
                list.Items.Add(Row(penalty));
            }
        }

        public void AttachPresenter(PenaltyPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Clear()
        {
            penalties.Clear();
            list.Items.Clear();
        }

        public void CreatePenalty()
        {
            presenter.CreatePenalty();
        }

        public void Filter()
        {
            list.BeginUpdate();
            try
            {
                list.Items.Clear();
                foreach (Penalty penalty in penalties.Where(presenter.IsVisible))
                {
                    list.Items.Add(Row(penalty));
                }
            }
            finally
            {
                list.EndUpdate();
            }
        }

        public void RemovePenalty(Guid id)
        {
            penalties.RemoveAll(o => o.Id == id);
            foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Where(o => ((Penalty)o.Tag).Id == id).ToList())
            {
                list.Items.Remove(row);
            }
        }

        public IEnumerable<Penalty> SelectedPenalties
        {
            get { return list.SelectedItems.Cast<ListViewItem>().Select(o => (Penalty)o.Tag).ToList(); }
        }

        /// <summary>
        /// The list becomes a choice of one or more penalties, taken with OK.
        /// </summary>
        public void SetSelectionModeOn()
        {
            Text = "Select Penalties and Allowances";
            list.MultiSelect = true;
            add.Visible = edit.Visible = delete.Visible = showInactive.Visible = false;
            ok.Visible = true;
            close.Text = "Cancel";
            AcceptButton = ok;
        }

        public void UpdatePenalty(Penalty penalty)
        {
            int index = penalties.FindIndex(o => o.Id == penalty.Id);
            if (index < 0)
            {
                penalties.Add(penalty);
            }
            else
            {
                penalties[index] = penalty;
            }

            Filter();
        }

        private static ListViewItem Row(Penalty penalty)
        {
            var row = new ListViewItem(penalty.Description) { Tag = penalty };
            row.SubItems.Add(penalty.PenaltyType.Description);
            row.SubItems.Add(penalty.IsActive ? "Yes" : "No");
            return row;
        }

        private Penalty Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (Penalty)list.SelectedItems[0].Tag; }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected != null)
            {
                presenter.EditPenalty(selected.Id);
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            if (presenter.IsPenaltyInUse(selected.Id))
            {
                MessageBox.Show(this, "The penalty '" + selected.Description + "' is in use and cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (MessageBox.Show(this, "Delete the penalty '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.RemovePenalty(selected.Id);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveTypes
{
    /// <summary>
    /// The day and leave types: their list (the inactive ones shown on request), whether each
    /// leave is paid, changed in the list and saved together, and add and edit through the day
    /// type editor. Closing with changes not saved asks whether to save them.
    /// </summary>
    public class LeaveSettingsView : Form, ILeaveSettingsView
    {
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            MultiSelect = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        private readonly CheckBox showAll = new CheckBox { Text = "Show inactive", AutoSize = true };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private LeaveSettingPresenter presenter;

        public LeaveSettingsView()
        {
            Text = "Day and Leave Types";
            ClientSize = new Size(620, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Description", Width = 240, ReadOnly = true });
            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Leave", Width = 70, ReadOnly = true });
            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Paid leave", Width = 80 });
            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Kiosk request", Width = 90, ReadOnly = true });
            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Active", Width = 70, ReadOnly = true });

            var close = new Button { Text = "Close" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, edit, add, showAll });
            Controls.Add(grid);
            Controls.Add(buttons);

            add.Click += (s, e) => presenter.CreateDayType();
            edit.Click += OnEdit;
            save.Click += (s, e) => presenter.Save();
            close.Click += (s, e) => Close();
            showAll.CheckedChanged += (s, e) => presenter.SetShowAll(showAll.Checked);
            grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0 && edit.Enabled) OnEdit(s, e); };
            grid.CurrentCellDirtyStateChanged += (s, e) => { if (grid.IsCurrentCellDirty) grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            grid.CellValueChanged += OnCellValueChanged;
            FormClosing += OnFormClosing;
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set
            {
                edit.Enabled = value;
                grid.Columns[2].ReadOnly = !value;
            }
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public void AttachPresenter(LeaveSettingPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void BeginUpdate()
        {
            grid.SuspendLayout();
        }

        public void EndUpdate()
        {
            grid.ResumeLayout();
        }

        public void Clear()
        {
            grid.Rows.Clear();
        }

        public void AddDayType(DayType dayType, bool isSelected)
        {
            int index = grid.Rows.Add(dayType.Description, dayType.IsLeave, dayType.IsLeavePaid, dayType.IsKioskLeaveRequest, dayType.Active);
            grid.Rows[index].Tag = dayType;
            grid.Rows[index].Selected = isSelected;
        }

        public void Select(DayType dayType)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (((DayType)row.Tag).Id == dayType.Id && row.Visible)
                {
                    grid.CurrentCell = row.Cells[0];
                    row.Selected = true;
                }
            }
        }

        public void Filter()
        {
            grid.CurrentCell = null;
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Visible = presenter.IsVisible((DayType)row.Tag);
            }
        }

        private DayType Selected
        {
            get { return grid.SelectedRows.Count == 0 ? null : (DayType)grid.SelectedRows[0].Tag; }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            if (Selected != null)
            {
                presenter.EditDayType(Selected);
            }
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A row being added has no day type yet.
            if (presenter != null && e.RowIndex >= 0 && e.ColumnIndex == 2 && grid.Rows[e.RowIndex].Tag is DayType)
            {
                DataGridViewRow row = grid.Rows[e.RowIndex];
                presenter.UpdateDayTypeIsLeavePaid((DayType)row.Tag, true.Equals(row.Cells[2].Value));
            }
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!RequiresSave || presenter == null)
            {
                return;
            }

            switch (MessageBox.Show(this, "Save the changes to the day types?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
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

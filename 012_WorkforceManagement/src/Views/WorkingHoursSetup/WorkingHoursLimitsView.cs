using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WorkingHoursSetup
{
    /// <summary>
    /// The weekly limits of a working hours pattern: for each week of its cycle and each day
    /// category, the fewest and most days of that category in the week (0 to 7).
    /// </summary>
    public class WorkingHoursLimitsView : Form, IWorkingHoursLimitsView
    {
        private const int MinimumColumn = 2;
        private const int MaximumColumn = 3;

        private readonly DataGridView limits = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.CellSelect
        };
        private readonly Button ok = new Button { Text = "OK" };
        private WorkingHoursLimitPresenter presenter;
        private object valueBeforeEdit;
        private bool requiresSave;
        private int updating;

        public WorkingHoursLimitsView()
        {
            Text = "Weekly Limits";
            ClientSize = new Size(480, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            limits.Columns.Add("Week", "Week");
            limits.Columns.Add("Category", "Category");
            limits.Columns.Add("Minimum", "Fewest days");
            limits.Columns.Add("Maximum", "Most days");
            foreach (DataGridViewColumn column in limits.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.Width = 110;
            }

            limits.Columns[0].ReadOnly = limits.Columns[1].ReadOnly = true;

            var cancel = new Button { Text = "Cancel" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(limits);
            Controls.Add(buttons);
            CancelButton = cancel;

            limits.CellBeginEdit += (s, e) => valueBeforeEdit = limits.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            limits.CellEndEdit += OnCellEndEdit;
            ok.Click += (s, e) =>
            {
                limits.EndEdit();
                if (requiresSave)
                {
                    presenter.Save();
                }

                DialogResult = DialogResult.OK;
            };
            cancel.Click += (s, e) =>
            {
                presenter.Cancel();
                DialogResult = DialogResult.Cancel;
            };
        }

        public bool IsEditEnabled
        {
            get { return !limits.ReadOnly; }
            set
            {
                limits.ReadOnly = !value;
                limits.Columns[0].ReadOnly = limits.Columns[1].ReadOnly = true;
                ok.Enabled = value;
            }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = value; }
        }

        public void AttachPresenter(WorkingHoursLimitPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void BeginUpdate()
        {
            updating++;
        }

        public void EndUpdate()
        {
            if (updating > 0)
            {
                updating--;
            }
        }

        public void Clear()
        {
            limits.Rows.Clear();
        }

        /// <summary>
        /// Adds a row for each category in the week of the cycle, with no limits yet.
        /// </summary>
        public void SetupCategories(int rosterCycleId, IEnumerable<WorkingHoursCategory> categories)
        {
            foreach (var category in categories)
            {
                var limit = new WorkingHoursLimit { RosterCycleId = rosterCycleId, Category = category };
                int index = limits.Rows.Add(rosterCycleId.ToString(CultureInfo.CurrentCulture), category.Description);
                Show(limits.Rows[index], limit);
            }
        }

        public void AddLimit(WorkingHoursLimit limit)
        {
            UpdateLimit(limit);
        }

        public void UpdateLimit(WorkingHoursLimit limit)
        {
            foreach (DataGridViewRow row in limits.Rows)
            {
                var shown = (WorkingHoursLimit)row.Tag;
                if (shown.RosterCycleId == limit.RosterCycleId && shown.Category.Id == limit.Category.Id)
                {
                    Show(row, limit);
                }
            }
        }

        public void DisplayInvalidFormatWarning()
        {
            MessageBox.Show(this, "Please give a number of days from 0 to 7.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private static void Show(DataGridViewRow row, WorkingHoursLimit limit)
        {
            row.Tag = limit;
            row.Cells[MinimumColumn].Value = limit.MinimumAmountInWeek.ToString(CultureInfo.CurrentCulture);
            row.Cells[MaximumColumn].Value = limit.MaximumAmountInWeek.ToString(CultureInfo.CurrentCulture);
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < MinimumColumn || updating != 0)
            {
                return;
            }

            var row = limits.Rows[e.RowIndex];
            var shown = (WorkingHoursLimit)row.Tag;
            int value;
            if (!int.TryParse(Convert.ToString(row.Cells[e.ColumnIndex].Value, CultureInfo.CurrentCulture), NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
            {
                DisplayInvalidFormatWarning();
                row.Cells[e.ColumnIndex].Value = valueBeforeEdit;
                return;
            }

            if (e.ColumnIndex == MinimumColumn)
            {
                presenter.UpdateMinimumInWeek(shown.Category.Id, shown.RosterCycleId, value);
            }
            else
            {
                presenter.UpdateMaximumInWeek(shown.Category.Id, shown.RosterCycleId, value);
            }
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WorkingHoursSetup
{
    /// <summary>
    /// One working hours pattern: its description, work type, weeks in the cycle, hours a week and
    /// leave hours a day, and for the week of the cycle shown the hours of each day in each day
    /// category (normal, minimum for lump sum, leave and public holiday leave).
    /// </summary>
    public class WorkingHoursDetailView : Form, IWorkingHoursDetailView
    {
        private const int NormalColumn = 2;
        private const int MinimumColumn = 3;
        private const int LeaveColumn = 4;
        private const int PublicHolidayColumn = 5;

        private readonly TextBox description = new TextBox { Left = 150, Top = 12, Width = 260 };
        private readonly ComboBox workType = new ComboBox { Left = 150, Top = 42, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown weekCycleCount = new NumberBox { Left = 150, Top = 72, Width = 60, Minimum = 1, Maximum = 52 };
        private readonly ComboBox week = new ComboBox { Left = 340, Top = 72, Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label rosterCycle = new Label { Left = 430, Top = 75, Width = 180 };
        private readonly NumericUpDown defaultWeeklyHours = new NumberBox { Left = 150, Top = 102, Width = 80, Maximum = 168, DecimalPlaces = 2 };
        private readonly NumericUpDown leaveHoursPerDay = new NumberBox { Left = 365, Top = 102, Width = 80, Maximum = 24, DecimalPlaces = 2 };
        private readonly DataGridView hours = new DataGridView
        {
            Left = 15, Top = 135, Width = 610, Height = 340,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.CellSelect
        };
        private readonly Button ok = new Button { Text = "OK", Left = 470, Top = 485, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private WorkingHoursDetailPresenter presenter;
        private bool isReadOnly;
        private bool isWorkTypeEditable = true;
        private bool requiresSave;
        private bool closing;
        private int updating;

        public WorkingHoursDetailView()
        {
            Text = "Working Hours";
            ClientSize = new Size(640, 520);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            SetupWorkingHoursGrid();
            var cancel = new Button { Text = "Cancel", Left = 550, Top = 485, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Description", Left = 15, Top = 15, Width = 130 }, description,
                new Label { Text = "Work type", Left = 15, Top = 45, Width = 130 }, workType,
                new Label { Text = "Weeks in cycle", Left = 15, Top = 75, Width = 130 }, weekCycleCount,
                new Label { Text = "Week", Left = 250, Top = 75, Width = 85 }, week, rosterCycle,
                new Label { Text = "Hours a week", Left = 15, Top = 105, Width = 130 }, defaultWeeklyHours,
                new Label { Text = "Leave hours a day", Left = 250, Top = 105, Width = 110 }, leaveHoursPerDay,
                hours, ok, cancel
            });
            CancelButton = cancel;

            description.TextChanged += (s, e) => { if (updating == 0) presenter.UpdateDescription(description.Text); };
            workType.SelectedIndexChanged += (s, e) =>
            {
                if (updating == 0 && workType.SelectedItem != null)
                {
                    presenter.UpdateWorkType((WorkType)workType.SelectedItem);
                }
            };
            weekCycleCount.ValueChanged += (s, e) => { if (updating == 0) presenter.SetWeekCycleCount((short)weekCycleCount.Value); };
            week.SelectedIndexChanged += (s, e) => { if (updating == 0 && week.SelectedIndex >= 0) presenter.ChangeRosterCycle(week.SelectedIndex + 1); };
            defaultWeeklyHours.ValueChanged += (s, e) => { if (updating == 0) presenter.SetWeeklyHours((double)defaultWeeklyHours.Value); };
            leaveHoursPerDay.ValueChanged += (s, e) => { if (updating == 0) presenter.SetLeaveHoursPerDay(leaveHoursPerDay.Value); };
            hours.CellEndEdit += OnCellEndEdit;

            ok.Click += (s, e) =>
            {
                hours.EndEdit();
                if (!requiresSave || Save())
                {
                    closing = true;
                    DialogResult = DialogResult.OK;
                }
            };
            cancel.Click += (s, e) =>
            {
                presenter.Cancel();
                closing = true;
                DialogResult = DialogResult.Cancel;
            };
            FormClosing += (s, e) =>
            {
                if (!closing && !CanCloseForm())
                {
                    e.Cancel = true;
                }

                closing = false;
            };
        }

        public decimal LeaveHoursPerDay
        {
            get { return leaveHoursPerDay.Value; }
            set { Quietly(() => leaveHoursPerDay.Value = Math.Max(leaveHoursPerDay.Minimum, Math.Min(leaveHoursPerDay.Maximum, value))); }
        }

        public double DefaultWeeklyHours
        {
            get { return (double)defaultWeeklyHours.Value; }
            set { Quietly(() => defaultWeeklyHours.Value = Math.Max(defaultWeeklyHours.Minimum, Math.Min(defaultWeeklyHours.Maximum, (decimal)value))); }
        }

        public string Description
        {
            get { return description.Text; }
            set { Quietly(() => description.Text = value); }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                description.ReadOnly = value;
                weekCycleCount.Enabled = defaultWeeklyHours.Enabled = leaveHoursPerDay.Enabled = !value;
                workType.Enabled = isWorkTypeEditable && !value;
                hours.ReadOnly = value;
                SetReadOnlyColumns();
                ok.Enabled = !value;
            }
        }

        public bool IsWorkTypeEditable
        {
            get { return isWorkTypeEditable; }
            set
            {
                isWorkTypeEditable = value;
                workType.Enabled = value && !isReadOnly;
            }
        }

        public bool IsMinimumHoursVisible
        {
            get { return hours.Columns[MinimumColumn].Visible; }
            set { hours.Columns[MinimumColumn].Visible = value; }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = value; }
        }

        public void AttachPresenter(WorkingHoursDetailPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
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
            Quietly(() =>
            {
                description.Text = string.Empty;
                workType.Items.Clear();
                week.Items.Clear();
                weekCycleCount.Value = 1;
                defaultWeeklyHours.Value = 0;
                leaveHoursPerDay.Value = 0;
            });
            ClearWorkingHours();
        }

        public void ClearWorkingHours()
        {
            hours.Rows.Clear();
        }

        public void AddWorkType(WorkType workType, bool isSelected)
        {
            Quietly(() =>
            {
                this.workType.Items.Add(workType);
                if (isSelected)
                {
                    this.workType.SelectedItem = workType;
                }
            });
        }

        public void SetupWorkingHoursGrid()
        {
            hours.Columns.Clear();
            hours.Columns.Add("Day", "Day");
            hours.Columns.Add("Category", "Category");
            hours.Columns.Add("Normal", "Normal hours");
            hours.Columns.Add("Minimum", "Minimum hours");
            hours.Columns.Add("Leave", "Leave hours");
            hours.Columns.Add("PublicHoliday", "Public holiday leave hours");
            foreach (DataGridViewColumn column in hours.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.Width = column.Index < NormalColumn ? 100 : 95;
            }

            SetReadOnlyColumns();
        }

        /// <summary>
        /// Adds a row for each category on the day, with no hours yet.
        /// </summary>
        public void SetupCategories(DayOfWeek dayOfWeek, ReadOnlyCollection<WorkingHoursCategory> categories)
        {
            foreach (var category in categories)
            {
                int index = hours.Rows.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dayOfWeek), category.Description);
                Show(hours.Rows[index], new WorkingHoursDetail { DayOfWeek = dayOfWeek, Category = category });
            }
        }

        public void AddWorkingHour(WorkingHoursDetail workingHour)
        {
            UpdateWorkingHour(workingHour);
        }

        public void UpdateWorkingHour(WorkingHoursDetail workingHour)
        {
            int index = FindWorkingHourRow(workingHour);
            if (index < 0)
            {
                return;
            }

            Show(hours.Rows[index], workingHour);
        }

        /// <summary>
        /// Shows the hours in the row, which keeps them to put back a value that is not a number.
        /// </summary>
        private static void Show(DataGridViewRow row, WorkingHoursDetail workingHour)
        {
            row.Tag = workingHour;
            row.Cells[NormalColumn].Value = Format(workingHour.NormalHours);
            row.Cells[MinimumColumn].Value = Format(workingHour.MinimumHours);
            row.Cells[LeaveColumn].Value = Format(workingHour.LeaveHours);
            row.Cells[PublicHolidayColumn].Value = Format(workingHour.PublicHolidayLeaveHours);
        }

        private static string Format(decimal value)
        {
            return value.ToString("0.##", CultureInfo.CurrentCulture);
        }

        public int FindWorkingHourRow(WorkingHoursDetail workingHour)
        {
            foreach (DataGridViewRow row in hours.Rows)
            {
                var shown = (WorkingHoursDetail)row.Tag;
                if (shown.DayOfWeek == workingHour.DayOfWeek && shown.Category.Id == workingHour.Category.Id)
                {
                    return row.Index;
                }
            }

            return -1;
        }

        public void SetCycleWeekCount(int cycleWeekCount)
        {
            Quietly(() =>
            {
                weekCycleCount.Value = Math.Max(weekCycleCount.Minimum, Math.Min(weekCycleCount.Maximum, cycleWeekCount));
                week.Items.Clear();
                for (int number = 1; number <= cycleWeekCount; number++)
                {
                    week.Items.Add(number);
                }

                week.SelectedIndex = 0;
            });
        }

        public void SetRosterCycle(RosterCycle rosterCycle)
        {
            this.rosterCycle.Text = "Roster cycle: " + rosterCycle.GetStringValue();
        }

        public void DisplayWarning(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool Save()
        {
            presenter.Save();
            return true;
        }

        /// <summary>
        /// Whether the form may close: unsaved changes are saved, dropped or kept open as the user
        /// chooses.
        /// </summary>
        public bool CanCloseForm()
        {
            if (!requiresSave || isReadOnly)
            {
                return true;
            }

            switch (MessageBox.Show(this, "Save the changes to these working hours?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    return Save();
                case DialogResult.No:
                    presenter.Cancel();
                    return true;
                default:
                    return false;
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private void Quietly(Action change)
        {
            updating++;
            try
            {
                change();
            }
            finally
            {
                updating--;
            }
        }

        private void SetReadOnlyColumns()
        {
            if (hours.Columns.Count != 0)
            {
                hours.Columns[0].ReadOnly = hours.Columns[1].ReadOnly = true;
            }
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < NormalColumn || updating != 0)
            {
                return;
            }

            var row = hours.Rows[e.RowIndex];
            var shown = (WorkingHoursDetail)row.Tag;
            decimal value;
            if (!decimal.TryParse(Convert.ToString(row.Cells[e.ColumnIndex].Value, CultureInfo.CurrentCulture), NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                Show(row, shown);
                return;
            }

            switch (e.ColumnIndex)
            {
                case NormalColumn:
                    presenter.UpdateNormalWorkingHours(shown.DayOfWeek, shown.Category, value);
                    break;
                case MinimumColumn:
                    presenter.UpdateMinimumWorkingHours(shown.DayOfWeek, shown.Category, value);
                    break;
                case LeaveColumn:
                    presenter.UpdateLeaveHours(shown.DayOfWeek, shown.Category, value);
                    break;
                case PublicHolidayColumn:
                    presenter.UpdatePublicLeaveHours(shown.DayOfWeek, shown.Category, value);
                    break;
            }
        }
    }
}

using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeCalendar
{
    /// <summary>
    /// An employee's calendar a month at a time: the days of leave and unavailability with how
    /// available the employee is, the month and year chosen or stepped through, the employee
    /// switched to where the calendar allows it, and the working hours categories.
    /// </summary>
    public class EmployeeCalendarView : Form, IEmployeeCalendarView
    {
        private readonly ComboBox employees = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly ComboBox month = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        private readonly NumericUpDown year = new NumberBox { Width = 70 };
        private readonly Button previous = new Button { Text = "<", Width = 30 };
        private readonly Button next = new Button { Text = ">", Width = 30 };
        private readonly ListView days = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly GroupBox categoryPanel = new GroupBox { Text = "Categories", Dock = DockStyle.Right, Width = 160 };
        private readonly ListBox categories = new ListBox { Dock = DockStyle.Fill };
        private readonly Label leaveSettings = new Label { AutoSize = true };
        private readonly Label note = new Label { AutoSize = true };
        private readonly Label systemNote = new Label { AutoSize = true };
        private EmployeeCalendarPresenter presenter;
        private bool updating;

        public EmployeeCalendarView()
        {
            Text = "Employee Calendar";
            ClientSize = new Size(820, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            month.Items.AddRange(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames.Take(12).ToArray());
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(4) };
            top.Controls.AddRange(new Control[]
            {
                new Label { Text = "Employee", AutoSize = true, Margin = new Padding(3, 7, 3, 0) }, employees,
                previous, month, year, next
            });

            days.Columns.Add("Date", 110);
            days.Columns.Add("Leave", 120);
            days.Columns.Add("Time", 90);
            days.Columns.Add("Availability", 110);
            days.Columns.Add("Status", 80);
            days.Columns.Add("Category", 80);
            days.Columns.Add("Comments", 140);
            categoryPanel.Controls.Add(categories);

            var notes = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 26, Padding = new Padding(4) };
            notes.Controls.AddRange(new Control[] { leaveSettings, note, systemNote });
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(days);
            Controls.Add(categoryPanel);
            Controls.Add(top);
            Controls.Add(notes);
            Controls.Add(buttons);
            CancelButton = close;

            employees.SelectedIndexChanged += (s, e) => { if (!updating) presenter.ChangeEmployee((Employee)employees.SelectedItem); };
            month.SelectedIndexChanged += (s, e) => { if (!updating) presenter.SetMonth(month.SelectedIndex + 1); };
            year.ValueChanged += (s, e) => { if (!updating) presenter.SetYear((int)year.Value); };
            previous.Click += (s, e) => presenter.Previous();
            next.Click += (s, e) => presenter.Next();
        }

        public bool IsEditEnabled { get; set; }

        public bool IsWorkTypeSelectionVisible { get; set; }

        public bool IsEmployeeSelectionAvailable
        {
            get { return employees.Enabled; }
            set { employees.Enabled = value; }
        }

        public bool IsDayTypeSelectionVisible
        {
            get { return categoryPanel.Visible; }
            set { categoryPanel.Visible = value; }
        }

        public string DayTypeSelectionTitle
        {
            get { return categoryPanel.Text; }
            set { categoryPanel.Text = value; }
        }

        public bool IsSystemNoteEnabled
        {
            get { return systemNote.Visible; }
            set { systemNote.Visible = value; }
        }

        public string LeaveSettings
        {
            set { leaveSettings.Text = value; }
        }

        public string Note
        {
            set { note.Text = value; }
        }

        public string SystemNote
        {
            set { systemNote.Text = value; }
        }

        public bool IsPreviousEnabled
        {
            get { return previous.Enabled; }
            set { previous.Enabled = value; }
        }

        public bool IsNextEnabled
        {
            get { return next.Enabled; }
            set { next.Enabled = value; }
        }

        public DayOfWeek StartDayOfWeek { get; set; }

        public void AttachPresenter(EmployeeCalendarPresenter presenter)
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

        public void BeginUpdate()
        {
            updating = true;
            days.BeginUpdate();
        }

        public void EndUpdate()
        {
            days.EndUpdate();
            updating = false;
        }

        public void SetMonth(int month)
        {
            Updating(() => this.month.SelectedIndex = month - 1);
        }

        public void SetYear(int year)
        {
            Updating(() => this.year.Value = year);
        }

        public void SetYearRange(int startYear, int endYear)
        {
            Updating(() =>
            {
                year.Minimum = startYear;
                year.Maximum = endYear;
            });
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Clear()
        {
            ClearCalendar();
            leaveSettings.Text = note.Text = systemNote.Text = string.Empty;
        }

        public void ClearCalendar()
        {
            days.Items.Clear();
        }

        public void ClearCategories()
        {
            categories.Items.Clear();
        }

        public void ClearEmployees()
        {
            Updating(() => employees.Items.Clear());
        }

        public void AddEmployee(Employee employee, bool isSelected)
        {
            Updating(() =>
            {
                employees.Items.Add(employee);
                if (isSelected)
                {
                    employees.SelectedItem = employee;
                }
            });
        }

        public void AddCalendarEmployee(CalendarEmployee calendarEmployee, EmployeeAvailabilityType availability)
        {
            var row = new ListViewItem { Tag = calendarEmployee };
            row.SubItems.AddRange(new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
            Show(row, calendarEmployee, availability);
            days.Items.Add(row);
        }

        public void UpdateCalendarEmployee(CalendarEmployee calendarEmployee, EmployeeAvailabilityType availability)
        {
            ListViewItem row = days.Items.Cast<ListViewItem>().FirstOrDefault(o => ((CalendarEmployee)o.Tag).CalendarDate.Date == calendarEmployee.CalendarDate.Date);
            if (row == null)
            {
                AddCalendarEmployee(calendarEmployee, availability);
            }
            else
            {
                row.Tag = calendarEmployee;
                Show(row, calendarEmployee, availability);
            }
        }

        public void AddWorkingHourCategory(WorkingHoursCategory category, bool isSelected)
        {
            categories.Items.Add(category);
            if (isSelected)
            {
                categories.SelectedItem = category;
            }
        }

        public void SelecWorkingHourCategory(WorkingHoursCategory category)
        {
            categories.SelectedItem = categories.Items.Cast<WorkingHoursCategory>().FirstOrDefault(o => o.Id == category.Id);
        }

        public void WaitCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void NormalCursor()
        {
            Cursor = Cursors.Default;
        }

        private void Show(ListViewItem row, CalendarEmployee day, EmployeeAvailabilityType availability)
        {
            Leave leave = day.NotAvailable;
            row.Text = day.CalendarDate.ToString("ddd d MMM yyyy");
            row.SubItems[1].Text = leave.DayType.Description;
            row.SubItems[2].Text = leave.DayType.Id == 0 ? string.Empty : leave.IsFullDay ? "Full day" : string.Format("{0:00}:{1:00}-{2:00}:{3:00}", leave.StartTime / 100, leave.StartTime % 100, leave.EndTime / 100, leave.EndTime % 100);
            row.SubItems[3].Text = availability.ToString();
            row.SubItems[4].Text = day.Status.ToString();
            WorkingHoursCategory category = categories.Items.Cast<WorkingHoursCategory>().FirstOrDefault(o => o.Id == day.Category.Id);
            row.SubItems[5].Text = category == null ? day.Category.Description : category.Description;
            row.SubItems[6].Text = day.UserComments;
        }

        private void Updating(Action action)
        {
            bool was = updating;
            updating = true;
            try
            {
                action();
            }
            finally
            {
                updating = was;
            }
        }
    }
}

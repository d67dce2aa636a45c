using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeStandardWeeks
{
    /// <summary>
    /// The employees' standard working weeks for the week ending chosen: for each employee the
    /// working hours category of each day of the standard week shown (double-click a day to change
    /// it), whether the employee's calendar has the week (ticked), Save, and the week applied to the
    /// calendars of the selected or of all employees.
    /// </summary>
    public class EmployeeStandardWeekView : Form, IEmployeeStandardWeekView
    {
        private readonly DateTimePicker date = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly ComboBox week = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };
        private readonly Label weeklyCycle = new Label { AutoSize = true };
        private readonly Label fortnightlyCycle = new Label { AutoSize = true };
        private readonly Label fourWeeklyCycle = new Label { AutoSize = true };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button save = new Button { Text = "Save" };
        private readonly Button apply = new Button { Text = "Apply to Calendar", AutoSize = true };
        private readonly Button applyAll = new Button { Text = "Apply All", AutoSize = true };
        private readonly DayOfWeek[] columnDays = new DayOfWeek[7];
        private readonly Dictionary<Guid, string> categoryNames = new Dictionary<Guid, string>();
        private EmployeeStandardWeekPresenter presenter;
        private bool requiresSave;
        private bool updating;

        public EmployeeStandardWeekView()
        {
            Text = "Standard Working Week";
            ClientSize = new Size(900, 460);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(4) };
            top.Controls.AddRange(new Control[]
            {
                new Label { Text = "Week ending", AutoSize = true, Margin = new Padding(3, 7, 3, 0) }, date,
                new Label { Text = "Standard week", AutoSize = true, Margin = new Padding(12, 7, 3, 0) }, week
            });
            var cycles = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 24, Padding = new Padding(4, 0, 4, 0) };
            cycles.Controls.AddRange(new Control[] { weeklyCycle, fortnightlyCycle, fourWeeklyCycle });

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, applyAll, apply, save });
            Controls.Add(list);
            Controls.Add(cycles);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            date.ValueChanged += (s, e) => { if (!updating && Confirmed()) presenter.ChangeWeekending(date.Value.Date); };
            week.SelectedIndexChanged += (s, e) => { if (!updating && week.SelectedIndex >= 0) presenter.StandardWorkingWeek = week.SelectedIndex + 1; };
            list.MouseDoubleClick += OnDoubleClick;
            save.Click += (s, e) => presenter.Save();
            apply.Click += (s, e) => { if (Selected != null) { presenter.ApplyToCalendar(Selected); Tick(list.SelectedItems[0]); } };
            applyAll.Click += (s, e) => presenter.ApplyToCalendar();
            FormClosing += (s, e) => e.Cancel = !Confirmed();
        }

        public DateTime Date
        {
            get { return date.Value.Date; }
            set { Updating(() => date.Value = value); }
        }

        public string WeeklyCycle
        {
            set { weeklyCycle.Text = "Weekly: " + value; }
        }

        public string FortnightlyCycle
        {
            set { fortnightlyCycle.Text = "Fortnightly: " + value; }
        }

        public string FourWeeklyCycle
        {
            set { fourWeeklyCycle.Text = "4 weekly: " + value; }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = value; }
        }

        public int NumberOfStandardWorkingWeeks
        {
            get { return week.Items.Count; }
            set
            {
                Updating(() =>
                {
                    week.Items.Clear();
                    for (int i = 1; i <= value; i++)
                    {
                        week.Items.Add(i);
                    }
                });
            }
        }

        public int StandardWorkingWeek
        {
            get { return week.SelectedIndex + 1; }
            set { Updating(() => week.SelectedIndex = Math.Min(value, week.Items.Count) - 1); }
        }

        public bool IsEditEnabled
        {
            get { return save.Enabled; }
            set { save.Enabled = apply.Enabled = applyAll.Enabled = value; }
        }

        public void AttachPresenter(EmployeeStandardWeekPresenter presenter)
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
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
            updating = false;
        }

        public bool ShowPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void ShowWarning(string text, string title)
        {
            MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Clear()
        {
            list.Items.Clear();
            if (list.Columns.Count == 0)
            {
                list.Columns.Add("Employee", 150);
                for (int i = 0; i < 7; i++)
                {
                    columnDays[i] = (DayOfWeek)(((int)presenter.StartDayOfWeek + i) % 7);
                    list.Columns.Add(columnDays[i].ToString().Substring(0, 3), 60);
                }

                list.Columns.Add("Working hours", 200);
                list.Columns.Add("In calendar", 80);
            }
        }

        public void AddEmployee(Employee employee)
        {
            var row = new ListViewItem(employee.ToString()) { Tag = employee };
            for (int i = 0; i < 7; i++)
            {
                EmployeeStandardWeek day = employee.EmployeeStandardWeek.Find(o => o.WeekNumber == StandardWorkingWeek && o.DayOfWeek == columnDays[i]);
                row.SubItems.Add(day == null ? string.Empty : Describe(day.Category));
            }

            row.SubItems.Add(presenter.GetWorkingHoursDescription(employee));
            row.SubItems.Add(string.Empty);
            Tick(row);
            list.Items.Add(row);
        }

        public void UpdateEmployee(Employee employee, WorkingHoursCategory category, DayOfWeek dayOfWeek)
        {
            ListViewItem row = list.Items.Cast<ListViewItem>().FirstOrDefault(o => ((Employee)o.Tag).Id == employee.Id);
            if (row != null)
            {
                row.SubItems[Array.IndexOf(columnDays, dayOfWeek) + 1].Text = Describe(category);
            }
        }

        public void TickAll()
        {
            foreach (ListViewItem row in list.Items)
            {
                Tick(row);
            }
        }

        /// <summary>
        /// The category's description; a standard day read with its category's Id only is named
        /// from the working hours categories.
        /// </summary>
        private string Describe(WorkingHoursCategory category)
        {
            if (!string.IsNullOrEmpty(category.Description))
            {
                return category.Description;
            }

            if (categoryNames.Count == 0)
            {
                foreach (WorkingHoursCategory known in presenter.GetWorkingHoursCatgories())
                {
                    categoryNames[known.Id] = known.Description;
                }
            }

            string name;
            return categoryNames.TryGetValue(category.Id, out name) ? name : string.Empty;
        }

        private Employee Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (Employee)list.SelectedItems[0].Tag; }
        }

        private void Tick(ListViewItem row)
        {
            row.SubItems[9].Text = presenter.HasConfiguredCalendar((Employee)row.Tag) ? "Yes" : string.Empty;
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

        /// <summary>
        /// True when there is nothing to save, or the user saves or drops the changes.
        /// </summary>
        private bool Confirmed()
        {
            if (presenter == null || !RequiresSave)
            {
                return true;
            }

            DialogResult answer = MessageBox.Show(this, "Save the changes to the standard working weeks?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (answer == DialogResult.Yes)
            {
                presenter.Save();
            }
            else if (answer == DialogResult.No)
            {
                presenter.Cancel();
            }

            return answer != DialogResult.Cancel;
        }

        /// <summary>
        /// Offers the working hours categories of the employee for the day double-clicked.
        /// </summary>
        private void OnDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewItem row = list.GetItemAt(e.X, e.Y);
            int column = 0;
            for (int left = 0; column < list.Columns.Count && left + list.Columns[column].Width <= e.X; column++)
            {
                left += list.Columns[column].Width;
            }

            if (!IsEditEnabled || row == null || column < 1 || column > 7)
            {
                return;
            }

            var employee = (Employee)row.Tag;
            DayOfWeek day = columnDays[column - 1];
            var menu = new ContextMenuStrip();
            foreach (WorkingHoursCategory category in presenter.GetWorkingHoursCatgories(employee))
            {
                WorkingHoursCategory chosen = category;
                menu.Items.Add(category.Description, null, (s, a) => presenter.SetEmployeeStandardDay(employee, chosen, day));
            }

            menu.Show(list, e.Location);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeavePlanner
{
    /// <summary>
    /// The leave of the group's employees (of one site, when given) four weeks at a time, an
    /// employee a row and a day a column, leave not yet approved in its own colour. Who may edit
    /// enters leave for the selected days of an employee through the leave wizard and approves
    /// the leave selected; the employee's calendar opens from the selected day.
    /// </summary>
    public class LeavePlannerView : Form, ILeavePlannerView
    {
        private const int Days = 28;

        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.CellSelect
        };
        private readonly DateTimePicker from = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly Button enterLeave = new Button { Text = "Enter Leave...", Width = 100 };
        private readonly Button approve = new Button { Text = "Approve" };
        private readonly ICalendarManager calendarManager;
        private readonly IEmployeeManager employeeManager;
        private readonly SecurityUser user;
        private readonly Guid groupId;
        private readonly DayOfWeek startDayOfWeek;
        private readonly Color leaveColour;
        private readonly Color unapprovedColour;
        private Guid siteId;

        public LeavePlannerView(ICalendarManager calendarManager, IEmployeeManager employeeManager, IConfiguration configuration, SecurityUser user)
        {
            this.calendarManager = calendarManager;
            this.employeeManager = employeeManager;
            this.user = user;
            groupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            startDayOfWeek = configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
            leaveColour = Color.FromArgb(configuration.GetInt(SiteSettingConfigSwitches.NotAvailableColour));
            unapprovedColour = Color.FromArgb(configuration.GetInt(SiteSettingConfigSwitches.UnapprovedColour));

            Text = "Leave Planner";
            ClientSize = new Size(1000, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var previous = new Button { Text = "<", Width = 30 };
            var next = new Button { Text = ">", Width = 30 };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.Add(new Label { Text = "From", AutoSize = true, Margin = new Padding(0, 6, 4, 0) });
            top.Controls.AddRange(new Control[] { previous, from, next });
            top.Controls.Add(new Label { Text = "Not approved", AutoSize = true, BackColor = unapprovedColour, Margin = new Padding(24, 6, 4, 0) });
            top.Controls.Add(new Label { Text = "Approved", AutoSize = true, BackColor = leaveColour, Margin = new Padding(4, 6, 4, 0) });

            var employeeCalendar = new Button { Text = "Employee Calendar...", Width = 130 };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, employeeCalendar, approve, enterLeave });
            Controls.Add(grid);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            previous.Click += (s, e) => from.Value = from.Value.AddDays(-Days);
            next.Click += (s, e) => from.Value = from.Value.AddDays(Days);
            from.ValueChanged += (s, e) => LoadLeave();
            enterLeave.Click += OnEnterLeave;
            grid.CellDoubleClick += (s, e) => { if (enterLeave.Enabled && e.RowIndex >= 0 && e.ColumnIndex > 0) OnEnterLeave(s, e); };
            approve.Click += OnApprove;
            employeeCalendar.Click += OnEmployeeCalendar;
        }

        public bool CanEdit
        {
            get { return enterLeave.Enabled; }
            set
            {
                enterLeave.Enabled = value;
                approve.Enabled = value;
            }
        }

        /// <summary>
        /// Shows the leave from the start of this week.
        /// </summary>
        public void Display(Guid forSiteId)
        {
            siteId = forSiteId;
            DateTime firstDay = DateUtilities.Weekending(DateTime.Today, startDayOfWeek).AddDays(-6);
            if (from.Value.Date == firstDay)
            {
                LoadLeave();
            }
            else
            {
                from.Value = firstDay;
            }

            ShowDialog();
        }

        private IEnumerable<Employee> RetrieveEmployees()
        {
            if (siteId == Guid.Empty)
            {
                return employeeManager.RetrieveList(groupId, user.Id, false);
            }

            return employeeManager.RetrieveListBySiteId(siteId, groupId, user.Id, from.Value.Date);
        }

        private void LoadLeave()
        {
            DateTime firstDay = from.Value.Date;
            List<CalendarEmployee> leave = calendarManager.RetrieveEmployeeCalendars(groupId, firstDay, firstDay.AddDays(Days - 1))
                .Where(o => o.NotAvailable.DayType.Id != 0).ToList();

            grid.SuspendLayout();
            grid.Rows.Clear();
            grid.Columns.Clear();
            grid.Columns.Add("Employee", "Employee");
            grid.Columns[0].Width = 160;
            grid.Columns[0].Frozen = true;
            for (int day = 0; day < Days; day++)
            {
                int column = grid.Columns.Add("Day" + day, firstDay.AddDays(day).ToString("ddd d"));
                grid.Columns[column].Width = 60;
                grid.Columns[column].Tag = firstDay.AddDays(day);
            }

            foreach (Employee employee in RetrieveEmployees())
            {
                DataGridViewRow row = grid.Rows[grid.Rows.Add(employee.ToString())];
                row.Tag = employee;
                foreach (CalendarEmployee day in leave.Where(o => o.EmployeeId == employee.Id))
                {
                    DataGridViewCell cell = row.Cells[(day.CalendarDate.Date - firstDay).Days + 1];
                    cell.Value = day.NotAvailable.DayType.Description;
                    cell.ToolTipText = day.NotAvailable.Description(day.CalendarDate);
                    cell.Style.BackColor = day.IsApproved ? leaveColour : unapprovedColour;
                    cell.Tag = day;
                }
            }

            grid.ResumeLayout();
        }

        /// <summary>
        /// The selected day cells of the employee of the current cell.
        /// </summary>
        private List<DataGridViewCell> SelectedDays()
        {
            if (grid.CurrentCell == null)
            {
                return new List<DataGridViewCell>();
            }

            int rowIndex = grid.CurrentCell.RowIndex;
            return grid.SelectedCells.Cast<DataGridViewCell>()
                .Where(o => o.RowIndex == rowIndex && o.ColumnIndex > 0)
                .OrderBy(o => o.ColumnIndex).ToList();
        }

        private void OnEnterLeave(object sender, EventArgs e)
        {
            List<DataGridViewCell> cells = SelectedDays();
            if (cells.Count == 0)
            {
                return;
            }

            var employee = employeeManager.Retrieve(((Employee)grid.Rows[cells[0].RowIndex].Tag).Id);
            List<DateTime> dates = cells.Select(o => (DateTime)grid.Columns[o.ColumnIndex].Tag).ToList();
            var current = cells[0].Tag as CalendarEmployee;

            Leave leave;
            using (var wizard = IoC.Resolve<LeaveWizardPresenter>())
            {
                leave = wizard.Edit(dates, current == null ? new Leave() : current.NotAvailable, employee);
            }

            if (leave == null)
            {
                return;
            }

            foreach (DateTime date in dates)
            {
                calendarManager.UpdateInsertEmployeeCalendar(new CalendarEmployee
                {
                    CalendarDate = date,
                    EmployeeId = employee.Id,
                    NotAvailable = (Leave)leave.Clone(),
                    Status = EmployeeLeaveRequestApprovalStatus.Approved,
                    ApprovedBy = user,
                    ApprovedDate = DateTime.Now,
                    ProcessedInWeekending = DateUtilities.Weekending(date, startDayOfWeek)
                });
            }

            LoadLeave();
        }

        private void OnApprove(object sender, EventArgs e)
        {
            foreach (CalendarEmployee day in grid.SelectedCells.Cast<DataGridViewCell>().Select(o => o.Tag).OfType<CalendarEmployee>().Where(o => !o.IsApproved))
            {
                day.Status = EmployeeLeaveRequestApprovalStatus.Approved;
                day.ApprovedBy = user;
                day.ApprovedDate = DateTime.Now;
                calendarManager.UpdateInsertEmployeeCalendar(day);
            }

            LoadLeave();
        }

        private void OnEmployeeCalendar(object sender, EventArgs e)
        {
            List<DataGridViewCell> cells = SelectedDays();
            if (cells.Count == 0)
            {
                return;
            }

            using (var calendar = IoC.Resolve<EmployeeCalendarPresenter>())
            {
                calendar.Display(((Employee)grid.Rows[cells[0].RowIndex].Tag).Id, (DateTime)grid.Columns[cells[0].ColumnIndex].Tag);
            }

            LoadLeave();
        }
    }
}

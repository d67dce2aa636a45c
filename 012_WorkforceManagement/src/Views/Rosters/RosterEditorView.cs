using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// The roster editor: a day of the roster's week at a time (a tab for each day), a row for each
    /// shift with its employee, times, breaks, hours, cost and warnings, and the wage cost and
    /// revenue of the day and the week. A shift's times are set from the times chosen (worked,
    /// break, not worked) or moved; employees are added from those available on the day; an
    /// employee's shifts are changed, and the employee's record, calendar and availability opened.
    /// </summary>
    public class RosterEditorView : Form, IRosterEditorView
    {
        private readonly Label header = new Label { Left = 10, Top = 8, AutoSize = true, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label headerDescription = new Label { Left = 90, Top = 8, Width = 300 };
        private readonly Label status = new Label { Left = 400, Top = 8, Width = 150 };
        private readonly Label scheduledPicture = new Label { Left = 560, Top = 8, Width = 80, Text = "[Scheduled]", ForeColor = Color.DarkGreen };
        private readonly TextBox description = new TextBox { Left = 90, Top = 32, Width = 300 };
        private readonly TextBox notes = new TextBox { Left = 450, Top = 32, Width = 420 };
        private readonly FlowLayoutPanel toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
        private readonly Button save = new Button { Text = "Save" };
        private readonly Button reload = new Button { Text = "Refresh" };
        private readonly Button activate = new Button { Text = "Activate" };
        private readonly Button deactivate = new Button { Text = "Deactivate" };
        private readonly Button complete = new Button { Text = "Complete" };
        private readonly Button recalculate = new Button { Text = "Recalculate Costs", Width = 115 };
        private readonly Button timesheet = new Button { Text = "Timesheet" };
        private readonly Button close = new Button { Text = "Close" };
        private readonly CheckBox extraDetails = new CheckBox { Text = "Details", AutoSize = true, Appearance = Appearance.Button };
        private readonly CheckBox overlay = new CheckBox { Text = "Scheduled times", AutoSize = true, Appearance = Appearance.Button };
        private readonly ComboBox sortBy = new ComboBox { Width = 110, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox reverse = new CheckBox { Text = "Reverse", AutoSize = true };
        private readonly TabControl days = new TabControl { Dock = DockStyle.Top, Height = 24 };
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 22, Padding = new Padding(4), Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly ListView grid = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill, ShowItemToolTips = true };
        private readonly FlowLayoutPanel side = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 250, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly DateTimePicker timeFrom = new DateTimePicker { Width = 70, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, Value = DateTime.Today.AddHours(9) };
        private readonly DateTimePicker timeTo = new DateTimePicker { Width = 70, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, Value = DateTime.Today.AddHours(17) };
        private readonly GroupBox timesGroup = new GroupBox { Text = "Shift times", Width = 230, Height = 225 };
        private readonly GroupBox employeeGroup = new GroupBox { Text = "Employees", Width = 230, Height = 125 };
        private readonly GroupBox copyGroup = new GroupBox { Text = "Copy", Width = 230, Height = 110 };
        private readonly GroupBox shiftGroup = new GroupBox { Text = "Employee type", Width = 230, Height = 110 };
        private readonly Button pasteTimes = new Button { Text = "Paste Times", Width = 105 };
        private readonly Button calendar = new Button { Text = "Calendar...", Width = 105 };
        private readonly Button auction = new Button { Text = "Auction", Width = 105 };
        private readonly Button closeAuction = new Button { Text = "Close Auction", Width = 105 };
        private readonly ComboBox employeeType = new ComboBox { Width = 210, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox classification = new ComboBox { Width = 210, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label totalHours = new Label { AutoSize = true };
        private readonly Label wageCostDay = new Label { AutoSize = true };
        private readonly Label wageCostWeek = new Label { AutoSize = true };
        private readonly Label revenueDay = new Label { AutoSize = true };
        private readonly Label revenueWeek = new Label { AutoSize = true };
        private readonly Label wagePercentDay = new Label { AutoSize = true };
        private readonly Label wagePercentWeek = new Label { AutoSize = true };
        private readonly Label targetWage = new Label { AutoSize = true };
        private readonly Label targetWagePercent = new Label { AutoSize = true };
        private readonly Label warningCount = new Label { AutoSize = true, ForeColor = Color.DarkRed };
        private readonly FlowLayoutPanel financials = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
        private RosterEditorPresenter presenter;
        private DateTime areaStartOfDay;
        private RosterStatus rosterStatus;
        private bool requiresSave;
        private bool isOverlayLayerEnabled;
        private bool updating;
        private string title = "Roster";

        public RosterEditorView()
        {
            Text = title;
            ClientSize = new Size(1180, 680);
            StartPosition = FormStartPosition.CenterParent;

            grid.Columns.Add("Employee", 130);
            grid.Columns.Add("Classification", 150);
            grid.Columns.Add("Duty", 60);
            grid.Columns.Add("Start", 50);
            grid.Columns.Add("End", 50);
            grid.Columns.Add("Breaks", 110);
            grid.Columns.Add("Hours", 50, HorizontalAlignment.Right);
            grid.Columns.Add("Cost", 85, HorizontalAlignment.Right);
            grid.Columns.Add("Warnings", 300);
            grid.Columns.Add("Scheduled", 0);
            grid.Columns.Add("Rate", 0, HorizontalAlignment.Right);
            grid.Columns.Add("Area", 0);

            var top = new Panel { Dock = DockStyle.Top, Height = 60 };
            top.Controls.AddRange(new Control[] { header, headerDescription, status, scheduledPicture,
                new Label { Text = "Description", Left = 10, Top = 35, Width = 75 }, description,
                new Label { Text = "Notes", Left = 400, Top = 35, Width = 45 }, notes });

            sortBy.Items.AddRange(new object[] { "By start time", "By employee", "By duty" });
            sortBy.SelectedIndex = 0;
            toolbar.Controls.AddRange(new Control[] { save, reload, activate, deactivate, complete, recalculate, timesheet, extraDetails, overlay,
                new Label { Text = "Sort", AutoSize = true, Padding = new Padding(6, 6, 0, 0) }, sortBy, reverse, close });

            BuildSide();

            financials.Controls.AddRange(new Control[] { wageCostDay, wageCostWeek, revenueDay, revenueWeek, wagePercentDay, wagePercentWeek });
            var footer = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 52, FlowDirection = FlowDirection.LeftToRight };
            footer.Controls.AddRange(new Control[] { totalHours, financials, warningCount, targetWage, targetWagePercent });
            foreach (Control label in footer.Controls.Cast<Control>().Concat(financials.Controls.Cast<Control>()))
            {
                label.Padding = new Padding(4);
            }

            Controls.Add(grid);
            Controls.Add(side);
            Controls.Add(caption);
            Controls.Add(days);
            Controls.Add(toolbar);
            Controls.Add(top);
            Controls.Add(footer);

            description.Leave += (s, e) =>
            {
                if (presenter != null && presenter.Roster != null && description.Text != presenter.Roster.Description) presenter.SetRosterDescription(description.Text);
            };
            notes.Leave += (s, e) =>
            {
                if (presenter != null && presenter.Roster != null && notes.Text != (presenter.Roster.Notes ?? string.Empty)) presenter.SetRosterNote(notes.Text);
            };
            days.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && days.SelectedTab != null) presenter.ChangeDate((DateTime)days.SelectedTab.Tag);
            };
            grid.SelectedIndexChanged += (s, e) => ShowSelected();
            grid.DoubleClick += (s, e) => WithEmployee(employee => EditShift());

            save.Click += (s, e) => presenter.Save();
            reload.Click += (s, e) => presenter.Reload();
            activate.Click += (s, e) => presenter.ActivateRoster();
            deactivate.Click += (s, e) => presenter.DeactivateRoster();
            complete.Click += (s, e) => presenter.CompleteRoster();
            recalculate.Click += (s, e) => presenter.CalculateCosts();
            timesheet.Click += (s, e) => presenter.OpenTAGrid();
            close.Click += (s, e) => Close();
            extraDetails.Click += (s, e) => presenter.ToggleExtraDetails();
            overlay.Click += (s, e) => presenter.ToggleOverlayLayer();
            sortBy.SelectionChangeCommitted += (s, e) =>
            {
                presenter.SortByEmployee = sortBy.SelectedIndex == 1;
                presenter.SortByDuty = sortBy.SelectedIndex == 2;
                presenter.ChangeDate(presenter.CurrentDate);
            };
            reverse.Click += (s, e) =>
            {
                presenter.ToggleSortOrder();
                presenter.ChangeDate(presenter.CurrentDate);
            };

            FormClosing += OnClosing;
        }

        private void BuildSide()
        {
            var times = new FlowLayoutPanel { Dock = DockStyle.Fill };
            times.Controls.AddRange(new Control[]
            {
                new Label { Text = "From", Width = 35, Padding = new Padding(0, 6, 0, 0) }, timeFrom,
                new Label { Text = "to", Width = 20, Padding = new Padding(0, 6, 0, 0) }, timeTo,
                Command("Working", d => presenter.ScheduledAsWorked(d, From, To)),
                Command("Not Worked", d => presenter.ScheduleAsNotWorked(d, From, To)),
                Command("Break", d => presenter.ScheduleAsBreak(d, From, To, false)),
                Command("Paid Break", d => presenter.ScheduleAsBreak(d, From, To, true)),
                Command("Earlier", d => presenter.MoveWorkedTimeIn(d, presenter.RosterPayIncrement)),
                Command("Later", d => presenter.MoveWorkedTimeOut(d, presenter.RosterPayIncrement)),
                Command("Clear", d => presenter.ClearDay(d)),
                Command("Until Required", d => presenter.ToggleUntilRequired(d)),
                Command("Approve", d => presenter.ToggleDetailRecordApproval(d)),
                Commands("As Rostered", rows => presenter.ScheduledToActuals(rows.ToArray())),
                Command("Remove", d => presenter.RemovePayroll(d))
            });
            timesGroup.Controls.Add(times);

            var employees = new FlowLayoutPanel { Dock = DockStyle.Fill };
            employees.Controls.AddRange(new Control[]
            {
                MakeButton("Add Employees...", AddEmployees),
                EmployeeCommand("Change Shifts...", employee => presenter.ChangeEmployeeShift(employee.Id)),
                EmployeeCommand("Shift...", employee => EditShift()),
                EmployeeCommand("Employee...", employee => presenter.EditEmployeeDetails(employee)),
                calendar, EmployeeCommand("Availability...", employee => presenter.EditEmployeeAvailability(employee)),
                auction, closeAuction
            });
            calendar.Click += (s, e) => WithEmployee(employee => presenter.EditEmployeeCalendar(employee));
            auction.Click += (s, e) => WithSelected(d => presenter.AuctionShift(d));
            closeAuction.Click += (s, e) => WithSelected(d => presenter.CloseAuction(d));
            employeeGroup.Controls.Add(employees);

            var copy = new FlowLayoutPanel { Dock = DockStyle.Fill };
            copy.Controls.AddRange(new Control[]
            {
                Commands("Copy", rows => presenter.Copy(rows)),
                Commands("Cut", rows => presenter.Cut(rows)),
                MakeButton("Paste", () => presenter.Paste(presenter.CurrentDate)),
                Command("Copy Times", d => presenter.CopyTime(d)),
                pasteTimes
            });
            pasteTimes.Click += (s, e) => WithSelected(d => presenter.PasteTimeInto(d));
            copyGroup.Controls.Add(copy);

            var shift = new FlowLayoutPanel { Dock = DockStyle.Fill };
            shift.Controls.AddRange(new Control[] { MakeButton("Add Employee Type", () => presenter.AddShiftPayroll()), employeeType, classification });
            employeeType.SelectionChangeCommitted += (s, e) => WithSelected(d =>
            {
                presenter.SelectEmployeeType(d, (EmployeeType)employeeType.SelectedItem);
                ShowClassifications(d);
                UpdateDetail(d);
            });
            classification.SelectionChangeCommitted += (s, e) => WithSelected(d =>
            {
                presenter.SelectClassification(d, (WageClassification)classification.SelectedItem);
                UpdateDetail(d);
            });
            shiftGroup.Controls.Add(shift);

            side.Controls.AddRange(new Control[] { timesGroup, employeeGroup, copyGroup, shiftGroup });
        }

        private Button MakeButton(string text, Action action)
        {
            var button = new Button { Text = text, Width = 105 };
            button.Click += (s, e) => action();
            return button;
        }

        /// <summary>
        /// A button acting on the shift selected.
        /// </summary>
        private Button Command(string text, Action<PayrollDetail> action)
        {
            return MakeButton(text, () => WithSelected(action));
        }

        /// <summary>
        /// A button acting on the employee of the shift selected.
        /// </summary>
        private Button EmployeeCommand(string text, Action<Employee> action)
        {
            return MakeButton(text, () => WithEmployee(action));
        }

        /// <summary>
        /// A button acting on the shifts selected.
        /// </summary>
        private Button Commands(string text, Action<IEnumerable<PayrollDetail>> action)
        {
            return MakeButton(text, () =>
            {
                List<PayrollDetail> rows = grid.SelectedItems.Cast<ListViewItem>().Select(o => (PayrollDetail)o.Tag).ToList();
                if (rows.Any()) action(rows);
            });
        }

        #region IRosterEditorView

        public bool IsEditEnabled
        {
            get { return timesGroup.Enabled; }
            set { timesGroup.Enabled = copyGroup.Enabled = shiftGroup.Enabled = save.Enabled = value; }
        }

        public int CurrentRowX
        {
            get { return CurrentRowLocation.X; }
        }

        public int CurrentRowY
        {
            get { return CurrentRowLocation.Y; }
        }

        private Point CurrentRowLocation
        {
            get
            {
                Rectangle bounds = grid.SelectedItems.Count == 0 ? new Rectangle() : grid.SelectedItems[0].Bounds;
                return grid.PointToScreen(new Point(bounds.Left, bounds.Bottom));
            }
        }

        public bool IsNotAvailableVisible { get; set; }

        public bool IsWageAdjustmentsVisible { get; set; }

        public bool IsOverlayButtonVisible
        {
            get { return overlay.Visible; }
            set { overlay.Visible = value; }
        }

        public bool IsPasteEnabled
        {
            get { return pasteTimes.Enabled; }
            set { pasteTimes.Enabled = value; }
        }

        public bool IsScheduledPictureVisible
        {
            get { return scheduledPicture.Visible; }
            set { scheduledPicture.Visible = value; }
        }

        public string RosterDescription
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public string RosterNotes
        {
            get { return notes.Text; }
            set { notes.Text = value; }
        }

        public bool IsOverlayLayerEnabled
        {
            get { return isOverlayLayerEnabled; }
            set
            {
                isOverlayLayerEnabled = value;
                overlay.Checked = value;
                grid.Columns[9].Width = value ? 90 : 0;
            }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set
            {
                requiresSave = value;
                reload.Enabled = !value;
                base.Text = value ? title + " *" : title;
            }
        }

        public bool IsActivateCommandVisible
        {
            get { return activate.Visible; }
            set { activate.Visible = value; }
        }

        public bool IsDeactivateCommandVisible
        {
            get { return deactivate.Visible; }
            set { deactivate.Visible = value; }
        }

        public bool IsCompleteCommandVisible
        {
            get { return complete.Visible; }
            set { complete.Visible = value; }
        }

        public bool IsFindCommandVisible { get; set; }

        public bool IsReportsCommandVisible { get; set; }

        public bool IsEmployeeCalendarCommandVisible
        {
            get { return calendar.Visible; }
            set { calendar.Visible = value; }
        }

        public bool IsPublicCalendarCommandVisible { get; set; }

        public bool ViewRosterFinancials
        {
            get { return financials.Visible; }
            set
            {
                financials.Visible = value;
                grid.Columns[7].Width = value ? 85 : 0;
            }
        }

        public Color WorkingColour { get; set; }

        public Color BreakColour { get; set; }

        public Color PaidBreakColour { get; set; }

        public Color UntilRequiredColour { get; set; }

        public Color AuctionedColour { get; set; }

        public Color UnapprovedColour { get; set; }

        public void AttachPresenter(RosterEditorPresenter presenter)
        {
            this.presenter = presenter;
            auction.Visible = closeAuction.Visible = presenter.IsShiftAuctionsEnabled;
            employeeGroup.Height = presenter.IsShiftAuctionsEnabled ? 155 : 125;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void WaitCursorOn()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void WaitCursorOff()
        {
            Cursor = Cursors.Default;
        }

        public void BeginUpdate()
        {
            grid.BeginUpdate();
        }

        public void EndUpdate()
        {
            grid.EndUpdate();
        }

        public void ChangeDayOfWeek(DateTime date)
        {
            updating = true;
            days.SelectedTab = days.TabPages.Cast<TabPage>().FirstOrDefault(o => ((DateTime)o.Tag).Date == date.Date);
            updating = false;
        }

        public void Clear(bool initialising)
        {
            grid.Items.Clear();
        }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public DialogResult Prompt(string message, string caption)
        {
            return MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public DialogResult PromptWithCancel(string message, string caption)
        {
            return MessageBox.Show(this, message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        /// <summary>
        /// A tab for each day of the roster's week; times chosen before the area's start of day
        /// fall on the next day.
        /// </summary>
        public void SetRosterRange(DateTime rosterStart, DateTime rosterEnd, DateTime areaStartTime, int operationalMinutes)
        {
            updating = true;
            areaStartOfDay = areaStartTime;
            days.TabPages.Clear();
            for (int day = 0; day < 7; day++)
            {
                DateTime date = rosterStart.Date.AddDays(day);
                days.TabPages.Add(new TabPage(date.ToString("ddd dd/MM")) { Tag = date });
            }

            updating = false;
        }

        public void SetPayrollDetailControlState(bool isEnabled)
        {
            grid.Enabled = isEnabled;
        }

        public void SetRosterCaptionForeColour(int argb)
        {
            caption.ForeColor = Color.FromArgb(argb);
        }

        public void SetWarningCount(int numberOfWarnings)
        {
            warningCount.Text = string.Format("Warnings: {0}", numberOfWarnings);
        }

        public void CloseView()
        {
            Close();
        }

        bool IRosterEditorView.Show()
        {
            return ShowDialog() != DialogResult.Abort;
        }

        public void AddTotalHours(decimal totalHours)
        {
            this.totalHours.Text = string.Format("Hours: {0:0.00}", totalHours);
        }

        public void SetTotalHoursForDay(string totalHours)
        {
            this.totalHours.Text = "Hours: " + totalHours;
        }

        public void SetWageCostWeek(decimal wageCost)
        {
            wageCostWeek.Text = string.Format("Wages week: {0:c}", wageCost);
        }

        public void SetWageCostDay(decimal wageCost)
        {
            wageCostDay.Text = string.Format("Wages day: {0:c}", wageCost);
        }

        public void SetWageCostPercentWeek(decimal wageCostPercent)
        {
            wagePercentWeek.Text = string.Format("Wages/revenue week: {0:0.00%}", wageCostPercent);
        }

        public void SetWageCostPercentDay(decimal wageCostPercent)
        {
            wagePercentDay.Text = string.Format("Wages/revenue day: {0:0.00%}", wageCostPercent);
        }

        public void SetTargetWageDescription(string description)
        {
            targetWage.Text = description;
        }

        public void SetTargetWagePercentDescription(string description)
        {
            targetWagePercent.Text = description;
        }

        public void SetRevenueDay(decimal revenue)
        {
            revenueDay.Text = string.Format("Revenue day: {0:c}", revenue);
        }

        public void SetRevenueWeek(decimal revenue)
        {
            revenueWeek.Text = string.Format("Revenue week: {0:c}", revenue);
        }

        public void SetRosterStatus(RosterStatus status)
        {
            rosterStatus = status;
            this.status.Text = "Status: " + TypeDescriptor.GetConverter(status).ConvertToString(status);
            shiftGroup.Visible = status == RosterStatus.Shift;
        }

        public void SetRosterTitle(string title)
        {
            this.title = title;
            RequiresSave = requiresSave;
        }

        public void SetRosterCaption(string caption)
        {
            this.caption.Text = caption;
        }

        public void SetRosterHeaderDescription(string description)
        {
            headerDescription.Text = description;
        }

        public void SetRosterHeader(string description)
        {
            header.Text = description;
        }

        public void AddDetail(PayrollDetail payrollDetail)
        {
            var row = new ListViewItem { Tag = payrollDetail };
            for (int i = 1; i < grid.Columns.Count; i++)
            {
                row.SubItems.Add(string.Empty);
            }

            Fill(row);
            grid.Items.Add(row);
        }

        /// <summary>
        /// Shows the shift anew, and the costs of the other shifts (a change to one shift can change
        /// the penalties paid on the employee's others).
        /// </summary>
        public void UpdateDetail(PayrollDetail payrollDetail)
        {
            foreach (ListViewItem row in grid.Items)
            {
                Fill(row);
            }

            if (grid.SelectedItems.Count != 0 && grid.SelectedItems[0].Tag == payrollDetail)
            {
                ShowSelected();
            }
        }

        public void RemoveDetail(PayrollDetail payrollDetail)
        {
            foreach (ListViewItem row in grid.Items.Cast<ListViewItem>().Where(o => o.Tag == payrollDetail).ToList())
            {
                grid.Items.Remove(row);
            }
        }

        public void ShowExtraDetails(bool isShown)
        {
            extraDetails.Checked = isShown;
            grid.Columns[10].Width = isShown ? 60 : 0;
            grid.Columns[11].Width = isShown ? 100 : 0;
        }

        public void InitialiseEmployeeTypes(IEnumerable<EmployeeType> types)
        {
            employeeType.Items.Clear();
            employeeType.Items.AddRange(types.ToArray<object>());
        }

        #endregion

        private DateTime From
        {
            get { return At(timeFrom.Value); }
        }

        private DateTime To
        {
            get
            {
                DateTime to = At(timeTo.Value);
                return to <= From ? to.AddDays(1) : to;
            }
        }

        /// <summary>
        /// The time of day on the day shown, or on the next day when it comes before the area's start
        /// of day.
        /// </summary>
        private DateTime At(DateTime time)
        {
            DateTime at = presenter.CurrentDate.Date.Add(time.TimeOfDay);
            return time.TimeOfDay < areaStartOfDay.TimeOfDay ? at.AddDays(1) : at;
        }

        private void Fill(ListViewItem row)
        {
            var detail = (PayrollDetail)row.Tag;
            Employee employee = detail.PayrollDate.PayrollEmployee.Employee;
            EmployeeType type = presenter.GetEmployeeType(detail.EmployeeTypeId);
            row.SubItems[0].Text = employee == null ? (type == null ? "(employee type)" : type.Description) : employee.ToString();
            EmployeeTypeClassification held = employee == null ? null : employee.EmployeeTypeClassification.FirstOrDefault(
                o => o.EmployeeType.Id == detail.EmployeeTypeId && o.WageClassification.Id == detail.WageClassificationId);
            WageClassification level = held != null ? held.WageClassification : presenter.GetClassification(type, detail.WageClassificationId);
            row.SubItems[1].Text = string.Format("{0} - {1}", held != null ? held.EmployeeType.Description : type == null ? string.Empty : type.Description, level == null ? string.Empty : level.Description);
            row.SubItems[2].Text = detail.DutyCode.Description;
            row.SubItems[3].Text = detail.IsValid ? detail.StartTime.ToString("HH:mm") : string.Empty;
            row.SubItems[4].Text = detail.IsValid ? detail.EndTime.ToString("HH:mm") : string.Empty;
            row.SubItems[5].Text = string.Join(", ", new[] { detail.Break1, detail.Break2, detail.Break3 }.Where(o => o.IsValid)
                .Select(o => string.Format("{0:HH:mm}-{1:HH:mm}{2}", o.Start, o.End, o.IsPaid ? " paid" : string.Empty)).ToArray());
            row.SubItems[6].Text = detail.TotalHours.ToString("0.00");
            row.SubItems[7].Text = detail.Payroll.Sum(o => o.PayItemAmount).ToString("c");
            row.SubItems[8].Text = string.Join("; ", detail.Warnings.Where(o => !o.IsIgnored).Select(o => o.Message).ToArray());
            row.SubItems[9].Text = detail.Scheduled.Clock.IsValid ? string.Format("{0:HH:mm}-{1:HH:mm}", detail.Scheduled.Clock.Start, detail.Scheduled.Clock.End) : string.Empty;
            row.SubItems[10].Text = detail.AppliedHourlyRate.ToString("0.00");
            row.SubItems[11].Text = detail.Area.Description;
            row.ToolTipText = row.SubItems[8].Text;

            row.BackColor = !detail.IsApproved ? UnapprovedColour : detail.UntilRequired ? UntilRequiredColour : grid.BackColor;
            row.ForeColor = detail.IsAuctioned ? AuctionedColour : detail.Warnings.Any(o => !o.IsIgnored) ? Color.DarkRed : grid.ForeColor;
        }

        private PayrollDetail Selected
        {
            get { return grid.SelectedItems.Count == 0 ? null : (PayrollDetail)grid.SelectedItems[0].Tag; }
        }

        private void WithSelected(Action<PayrollDetail> action)
        {
            if (Selected != null)
            {
                action(Selected);
            }
        }

        private void WithEmployee(Action<Employee> action)
        {
            if (Selected != null && Selected.PayrollDate.PayrollEmployee.Employee != null)
            {
                action(Selected.PayrollDate.PayrollEmployee.Employee);
            }
        }

        /// <summary>
        /// The times of the shift selected become the times chosen; in a set of shifts, its employee
        /// type and classification are shown.
        /// </summary>
        private void ShowSelected()
        {
            PayrollDetail detail = Selected;
            if (detail == null)
            {
                return;
            }

            if (detail.IsValid)
            {
                timeFrom.Value = detail.StartTime;
                timeTo.Value = detail.EndTime;
            }

            if (rosterStatus == RosterStatus.Shift)
            {
                employeeType.SelectedItem = presenter.GetEmployeeType(detail.EmployeeTypeId);
                ShowClassifications(detail);
            }
        }

        private void ShowClassifications(PayrollDetail detail)
        {
            EmployeeType type = presenter.GetEmployeeType(detail.EmployeeTypeId);
            classification.Items.Clear();
            classification.Items.AddRange(presenter.GetClassifications(type).ToArray<object>());
            classification.SelectedItem = classification.Items.Cast<WageClassification>().FirstOrDefault(o => o.Id == detail.WageClassificationId);
        }

        /// <summary>
        /// Adds to the day each employee ticked among those available.
        /// </summary>
        private void AddEmployees()
        {
            using (var available = IoC.Resolve<EmployeeAvailabilityListPresenter>())
            {
                available.OnSelection += (s, record) => presenter.AddPayroll(record.Employee.Id, record.Classification);
                available.Display(presenter.GroupId, presenter.CurrentDate, presenter.Roster, presenter.Container, true, null);
            }
        }

        /// <summary>
        /// The employee's shifts of the day in the areas of the roster's department, in the shift
        /// editor (roster changes saved first, as for the employee's record); the roster is read
        /// again when they changed.
        /// </summary>
        private void EditShift()
        {
            PayrollDetail detail = Selected;
            if (detail == null || detail.PayrollDate.PayrollEmployee.Employee == null)
            {
                return;
            }

            if (RequiresSave && Prompt("Roster changes must be saved before opening the employee's shifts. Save roster changes?", "Please choose...") == DialogResult.Yes)
            {
                presenter.Save();
            }

            var areas = IoC.Resolve<IAreaManager>();
            Area rosterArea = presenter.Roster.Area;
            bool isModified;
            using (var shift = IoC.Resolve<RosterDetailEditorPresenter>())
            {
                isModified = shift.Display(detail.PayrollDate.PayrollEmployee.Employee, presenter.CurrentDate, presenter.Weekending, null,
                    areas.Retrieve(rosterArea.SiteId), areas.Retrieve(rosterArea.SuperAreaId), null);
            }

            if (isModified)
            {
                presenter.Reload();
            }
        }

        /// <summary>
        /// Changes not saved are saved, or let go, or the editor stays open; the weeks saved then
        /// have their costs recalculated.
        /// </summary>
        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            if (presenter == null)
            {
                return;
            }

            if (RequiresSave)
            {
                DialogResult answer = PromptWithCancel("Save the changes to the roster?", Text);
                if (answer == DialogResult.Cancel || (answer == DialogResult.Yes && !presenter.Save()))
                {
                    e.Cancel = true;
                    return;
                }
            }

            presenter.CalculateCosts();
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.TimeAttendanceRosterEditor;

namespace WorkforceManagement.Views.TimeAttendanceRosterEditor
{
    /// <summary>
    /// The timesheets of a site for a day or a week: each shift with its scheduled, clocked and
    /// actual times; the actual times and breaks are edited in the grid (the presenter asks for a
    /// reason where the site audits changes), a shift is approved by its Approved box, and the
    /// problems that Verify finds are shown beside it. The clock records of the site's FaceID
    /// clocks are read in with Poll Kiosks.
    /// </summary>
    public class TimeAttendanceRosterEditorView : Form, ITimeAttendanceRosterEditorView
    {
        private const string StartColumn = "Start";
        private const string EndColumn = "End";
        private const string ApprovedColumn = "Approved";

        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.CellSelect,
            MultiSelect = false,
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2
        };
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly DateTimePicker date = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly ComboBox mode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
        private readonly CheckBox areaFilter = new CheckBox { Text = "Area", AutoSize = true };
        private readonly ComboBox areas = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
        private readonly CheckBox employeeFilter = new CheckBox { Text = "Employee", AutoSize = true };
        private readonly ComboBox employees = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly CheckBox showProcessed = new CheckBox { Text = "Show processed", AutoSize = true };
        private readonly Button add = new Button { Text = "Add", AutoSize = true };
        private readonly Button delete = new Button { Text = "Delete", AutoSize = true, Enabled = false };
        private readonly Button verify = new Button { Text = "Verify", AutoSize = true };
        private readonly Button autoApprove = new Button { Text = "Auto Approve", AutoSize = true };
        private readonly Button resetActuals = new Button { Text = "Reset Actuals", AutoSize = true };
        private readonly Button changeArea = new Button { Text = "Change Area", AutoSize = true };
        private readonly Button allowances = new Button { Text = "Allowances", AutoSize = true };
        private readonly Button pollKiosks = new Button { Text = "Poll Kiosks", AutoSize = true };
        private readonly Button clearKioskRecords = new Button { Text = "Clear Kiosk Records", AutoSize = true };
        private readonly Button lockApproved = new Button { Text = "Lock Approved", AutoSize = true };
        private readonly Button openRoster = new Button { Text = "Open Roster", AutoSize = true };
        private readonly Button recalculateCosts = new Button { Text = "Recalculate Costs", AutoSize = true };
        private readonly Button save = new Button { Text = "Save", AutoSize = true, Enabled = false };
        private readonly ContextMenuStrip allowanceMenu = new ContextMenuStrip();
        private readonly ContextMenuStrip areaMenu = new ContextMenuStrip();
        private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
        private bool isEditEnabled = true;
        private bool updatingFilters;
        private bool settingDate;
        private TimeAttendanceRosterPresenter presenter;

        public TimeAttendanceRosterEditorView()
        {
            Text = "Timesheets";
            ClientSize = new Size(1180, 560);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            AddTextColumn("Employee", "Employee", 130, true);
            AddTextColumn("Area", "Area", 90, true);
            AddTextColumn("Date", "Date", 75, true);
            AddTextColumn("Scheduled", "Scheduled", 85, true);
            AddTextColumn("Clock", "Clocked", 85, true);
            AddTextColumn(StartColumn, "Start", 50, false);
            AddTextColumn(EndColumn, "Finish", 50, false);
            for (int i = 1; i <= 3; i++)
            {
                AddTextColumn("BreakStart" + i, "Break " + i, 50, false);
                AddTextColumn("BreakEnd" + i, "End " + i, 50, false);
                grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "BreakPaid" + i, HeaderText = "Paid " + i, Width = 40, ReadOnly = true });
            }
            AddTextColumn("Hours", "Hours", 45, true);
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = ApprovedColumn, HeaderText = "Approved", Width = 60, ReadOnly = true });
            AddTextColumn("Problems", "Problems", 220, true);

            mode.Items.AddRange(new object[] { "Day", "Week" });
            mode.SelectedIndex = 0;

            var previous = new Button { Text = "<", Width = 28 };
            var next = new Button { Text = ">", Width = 28 };
            var refresh = new Button { Text = "Refresh", AutoSize = true };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(4, 4, 4, 0) };
            top.Controls.AddRange(new Control[]
            {
                Caption("Site"), sites, previous, date, next, mode, refresh,
                areaFilter, areas, employeeFilter, employees, showProcessed
            });

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 66 };
            buttons.Controls.AddRange(new Control[]
            {
                close, save, recalculateCosts, openRoster, lockApproved, clearKioskRecords, pollKiosks,
                allowances, changeArea, resetActuals, autoApprove, verify, delete, add
            });

            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(status);

            Controls.Add(grid);
            Controls.Add(top);
            Controls.Add(buttons);
            Controls.Add(statusStrip);
            CancelButton = close;

            sites.SelectionChangeCommitted += (s, e) => presenter.SiteId = ((Area)sites.SelectedItem).Id;
            previous.Click += (s, e) => presenter.NavigatePreviousDate();
            next.Click += (s, e) => presenter.NavigateNextDate();
            date.ValueChanged += (s, e) =>
            {
                if (!settingDate)
                {
                    presenter.NavigateToDate(date.Value.Date);
                }
            };
            mode.SelectionChangeCommitted += (s, e) => presenter.NavigationMode = mode.SelectedIndex == 0 ? RosterNavigationMode.Date : RosterNavigationMode.weekending;
            refresh.Click += (s, e) => presenter.Refresh();

            areaFilter.Click += (s, e) =>
            {
                presenter.IsAreaFilterEnabled = areaFilter.Checked;
                FilterByArea();
            };
            areas.SelectionChangeCommitted += (s, e) => FilterByArea();
            employeeFilter.Click += (s, e) =>
            {
                presenter.IsEmployeeFilterEnabled = employeeFilter.Checked;
                FilterByEmployee();
            };
            employees.SelectionChangeCommitted += (s, e) => FilterByEmployee();
            showProcessed.Click += (s, e) => presenter.IsShowProcessedEnabled = showProcessed.Checked;

            add.Click += OnAdd;
            delete.Click += (s, e) => WithSelected(o => presenter.DeleteRecord(o));
            verify.Click += (s, e) => WithSelected(OnVerify);
            autoApprove.Click += (s, e) => presenter.AutoApproveMatchingRecords();
            resetActuals.Click += (s, e) => WithSelected(OnResetActuals);
            changeArea.Click += (s, e) => WithSelected(o => ShowAreaMenu(o));
            allowances.Click += (s, e) => WithSelected(o => ShowAllowanceMenu(o));
            pollKiosks.Click += (s, e) => OnPollKiosks();
            clearKioskRecords.Click += (s, e) =>
            {
                if (MessageBox.Show(this, "Clear the records kept in the site's FaceID clocks?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    presenter.ClearRecords();
                }
            };
            lockApproved.Click += (s, e) =>
            {
                presenter.LockApprovedRecords();
                presenter.Refresh();
            };
            openRoster.Click += (s, e) => WithSelected(o =>
            {
                if (presenter.OpenRosterEditor(o.RosterId))
                {
                    Close();
                }
            });
            recalculateCosts.Click += (s, e) => presenter.RecalculateCosts();
            save.Click += (s, e) => presenter.Save();

            grid.CellEndEdit += OnCellEndEdit;
            grid.CellContentClick += OnCellContentClick;
            grid.SelectionChanged += (s, e) => delete.Enabled = isEditEnabled && Selected != null;
            FormClosing += OnFormClosing;
        }

        #region ITimeAttendanceRosterEditorView
        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set
            {
                isEditEnabled = value;
                add.Enabled = value;
                autoApprove.Enabled = value;
                resetActuals.Enabled = value;
                changeArea.Enabled = value;
                allowances.Enabled = value;
                lockApproved.Enabled = value;
                delete.Enabled = value && Selected != null;
            }
        }

        public bool IsDeleteButtonEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsAreaFilterEnabled
        {
            get { return areaFilter.Checked; }
            set { areaFilter.Checked = value; }
        }

        public bool IsEmployeeFilterEnabled
        {
            get { return employeeFilter.Checked; }
            set { employeeFilter.Checked = value; }
        }

        public bool IsKioskPollCommandVisible
        {
            get { return pollKiosks.Visible; }
            set
            {
                pollKiosks.Visible = value;
                clearKioskRecords.Visible = value;
            }
        }

        public bool IsRosterEditorNavigable
        {
            get { return openRoster.Visible; }
            set { openRoster.Visible = value; }
        }

        public bool ReadOnly
        {
            get { return grid.ReadOnly; }
            set { grid.ReadOnly = value; }
        }

        public object ParentControl { get; set; }

        public TimeAttendanceRosterPresenter Presenter
        {
            get { return presenter; }
        }

        public int CurrentRowX
        {
            get { return CurrentRowPoint().X; }
        }

        public int CurrentRowY
        {
            get { return CurrentRowPoint().Y; }
        }

        public void AttachPresenter(TimeAttendanceRosterPresenter presenter)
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

        public void Setup()
        {
            grid.Columns["Date"].Visible = presenter.NavigationMode == RosterNavigationMode.weekending;
        }

        public void SetNavigationDate(DateTime toDate)
        {
            settingDate = true;
            try
            {
                date.Value = toDate;
            }
            finally
            {
                settingDate = false;
            }
        }

        public void SetSaveButtonEnabled(bool value)
        {
            save.Enabled = value;
        }

        public void UpdateStatus(string msg)
        {
            status.Text = msg;
        }

        public void DisplayWarning(string warning, string caption)
        {
            MessageBox.Show(this, warning, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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

        public void AddRosterDetail(RosterDetail rosterDetail, bool isVisible)
        {
            int index = grid.Rows.Add();
            DataGridViewRow row = grid.Rows[index];
            row.Tag = rosterDetail;
            Show(row, rosterDetail);
            if (!isVisible && grid.CurrentRow == row)
            {
                grid.CurrentCell = null;
            }

            row.Visible = isVisible;
        }

        public void RemoveRosterDetail(RosterDetail rosterDetail)
        {
            DataGridViewRow row = Find(rosterDetail);
            if (row != null)
            {
                grid.Rows.Remove(row);
            }
        }

        public void UpdateActualTimes(RosterDetail rosterDetail)
        {
            DataGridViewRow row = Find(rosterDetail);
            if (row != null)
            {
                Show(row, rosterDetail);
            }
        }

        public void UpdateEmployeeInformation(RosterDetail rosterDetail)
        {
            UpdateActualTimes(rosterDetail);
        }

        public void Filter()
        {
            grid.CurrentCell = null;
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Visible = presenter.IsVisible((RosterDetail)row.Tag);
            }
        }

        public void BeginSiteUpdate()
        {
            sites.BeginUpdate();
        }

        public void EndSiteUpdate()
        {
            sites.EndUpdate();
        }

        public void ClearSite()
        {
            sites.Items.Clear();
        }

        public void AddSite(Area site, bool isSelected)
        {
            sites.Items.Add(site);
            if (isSelected)
            {
                sites.SelectedItem = site;
            }
        }

        public void BeginAreaUpdate()
        {
            areas.BeginUpdate();
        }

        public void EndAreaUpdate()
        {
            areas.EndUpdate();
        }

        public void ClearArea()
        {
            areas.Items.Clear();
        }

        public void AddArea(Area area)
        {
            areas.Items.Add(area);
        }

        public void BeginEmployeeUpdate()
        {
            employees.BeginUpdate();
        }

        public void EndEmployeeUpdate()
        {
            employees.EndUpdate();
        }

        public void ClearEmployee()
        {
            updatingFilters = true;
            employees.Items.Clear();
            updatingFilters = false;
        }

        public void AddEmployee(Employee employee)
        {
            employees.Items.Add(employee);
        }

        /// <summary>
        /// The area of the site that a new shift of the employee goes into: the area picked above
        /// where it is one of the employee's, else the first of the employee's areas in the site.
        /// </summary>
        public Area GetArea(Guid siteId, Guid employeeId)
        {
            var employeeAreas = presenter.RetrieveEmployeeAreas(employeeId).Where(o => o.SiteId == siteId).ToList();
            Area picked = areas.SelectedItem as Area;
            return employeeAreas.FirstOrDefault(o => picked != null && o.Id == picked.Id) ?? employeeAreas.FirstOrDefault();
        }

        public void ClearEmployeeAllowances()
        {
            allowanceMenu.Items.Clear();
        }

        public void AddEmployeeAllowance(Penalty penalty)
        {
            RosterDetail detail = Selected;
            allowanceMenu.Items.Add(penalty.ToString(), null, (s, e) => presenter.SetEmployeeAllowance(detail, penalty));
        }

        public void AddEmployeeAllowanceClearCommand(bool isEnabled)
        {
            RosterDetail detail = Selected;
            if (allowanceMenu.Items.Count > 0)
            {
                allowanceMenu.Items.Add(new ToolStripSeparator());
            }

            allowanceMenu.Items.Add("Clear Allowances", null, (s, e) => presenter.ClearEmployeeAllowance(detail)).Enabled = isEnabled;
        }

        public void AddViewRosterSundriesCommand(bool isEnabled)
        {
            RosterDetail detail = Selected;
            allowanceMenu.Items.Add("View Sundries", null, (s, e) => presenter.ViewSundries(detail)).Enabled = isEnabled;
        }
        #endregion

        #region The grid
        private void AddTextColumn(string name, string header, int width, bool readOnly)
        {
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, HeaderText = header, Width = width, ReadOnly = readOnly, SortMode = DataGridViewColumnSortMode.NotSortable });
        }

        private static string Time(DateTime time)
        {
            return time == DateTime.MinValue ? string.Empty : time.ToString("HH:mm");
        }

        private static string Span(RosterTimeSpan span)
        {
            if (span.Start == DateTime.MinValue && span.End == DateTime.MinValue)
            {
                return string.Empty;
            }

            return Time(span.Start) + "-" + Time(span.End);
        }

        private static RosterTimeSpan Break(RosterDateTime times, int breakNumber)
        {
            return breakNumber == 1 ? times.Break1 : breakNumber == 2 ? times.Break2 : times.Break3;
        }

        private void Show(DataGridViewRow row, RosterDetail detail)
        {
            row.Cells["Employee"].Value = detail.Employee.ToString();
            row.Cells["Area"].Value = detail.Area.ToString();
            row.Cells["Date"].Value = detail.RosterDetailDate == DateTime.MinValue ? string.Empty : detail.RosterDetailDate.ToShortDateString();
            row.Cells["Scheduled"].Value = Span(detail.Scheduled.Clock);
            row.Cells["Clock"].Value = Span(detail.Clock.Clock);
            row.Cells[StartColumn].Value = Time(detail.Actual.Clock.Start);
            row.Cells[EndColumn].Value = Time(detail.Actual.Clock.End);
            for (int i = 1; i <= 3; i++)
            {
                RosterTimeSpan span = Break(detail.Actual, i);
                row.Cells["BreakStart" + i].Value = Time(span.Start);
                row.Cells["BreakEnd" + i].Value = Time(span.End);
                row.Cells["BreakPaid" + i].Value = span.IsPaid;
            }

            row.Cells["Hours"].Value = detail.Actual.HoursExcludingBreak().ToString("0.00");
            row.Cells[ApprovedColumn].Value = detail.IsApproved;
            row.Cells["Problems"].Value = string.Join("; ", presenter.Verify(detail).ToArray());

            bool isLocked = presenter.IsLocked(detail);
            row.ReadOnly = isLocked;
            row.DefaultCellStyle.BackColor = isLocked ? Color.Gainsboro : detail.IsApproved ? Color.Honeydew : grid.DefaultCellStyle.BackColor;
        }

        private DataGridViewRow Find(RosterDetail detail)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Tag == detail)
                {
                    return row;
                }
            }

            return null;
        }

        private RosterDetail Selected
        {
            get { return grid.CurrentRow == null ? null : (RosterDetail)grid.CurrentRow.Tag; }
        }

        private Point CurrentRowPoint()
        {
            if (grid.CurrentRow == null)
            {
                return grid.PointToScreen(Point.Empty);
            }

            Rectangle rectangle = grid.GetRowDisplayRectangle(grid.CurrentRow.Index, false);
            return grid.PointToScreen(new Point(rectangle.Left, rectangle.Bottom));
        }

        private void WithSelected(Action<RosterDetail> action)
        {
            RosterDetail detail = Selected;
            if (detail != null)
            {
                action(detail);
            }
        }

        /// <summary>
        /// An edited time goes to the presenter (after the edit has ended, as the presenter may ask
        /// for a reason); a time left as it was is not a change.
        /// </summary>
        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = grid.Rows[e.RowIndex];
            RosterDetail detail = (RosterDetail)row.Tag;
            string column = grid.Columns[e.ColumnIndex].Name;
            string text = Convert.ToString(row.Cells[e.ColumnIndex].Value);
            BeginInvoke((Action)(() => SetTime(detail, column, text)));
        }

        private void SetTime(RosterDetail detail, string column, string text)
        {
            if (presenter == null)
            {
                return;
            }

            DateTime time = presenter.ConvertToDateTime(text);
            if (column == StartColumn)
            {
                if (Time(time) != Time(detail.Actual.Clock.Start)) presenter.SetStartTime(detail, time);
            }
            else if (column == EndColumn)
            {
                if (Time(time) != Time(detail.Actual.Clock.End)) presenter.SetEndTime(detail, time);
            }
            else if (column.StartsWith("BreakStart", StringComparison.Ordinal))
            {
                int breakNumber = column[column.Length - 1] - '0';
                if (Time(time) != Time(Break(detail.Actual, breakNumber).Start)) presenter.SetBreakStartTime(detail, breakNumber, time);
            }
            else if (column.StartsWith("BreakEnd", StringComparison.Ordinal))
            {
                int breakNumber = column[column.Length - 1] - '0';
                if (Time(time) != Time(Break(detail.Actual, breakNumber).End)) presenter.SetBreakEndTime(detail, breakNumber, time);
            }

            UpdateActualTimes(detail);
        }

        /// <summary>
        /// The Approved and Paid boxes: approving goes through the presenter's checks; a box the
        /// presenter did not change shows the shift as it is.
        /// </summary>
        private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || grid.ReadOnly || !isEditEnabled)
            {
                return;
            }

            DataGridViewRow row = grid.Rows[e.RowIndex];
            RosterDetail detail = (RosterDetail)row.Tag;
            string column = grid.Columns[e.ColumnIndex].Name;
            if (row.ReadOnly)
            {
                return;
            }

            if (column == ApprovedColumn)
            {
                if (detail.IsApproved)
                {
                    presenter.UnapproveRosterDetail(detail);
                }
                else
                {
                    presenter.ApproveRosterDetail(detail);
                }
            }
            else if (column.StartsWith("BreakPaid", StringComparison.Ordinal))
            {
                int breakNumber = column[column.Length - 1] - '0';
                presenter.SetBreakPaid(breakNumber, detail, !Break(detail.Actual, breakNumber).IsPaid);
            }
            else
            {
                return;
            }

            UpdateActualTimes(detail);
        }
        #endregion

        #region Commands
        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(0, 6, 4, 0) };
        }

        private void FilterByArea()
        {
            if (areaFilter.Checked && areas.SelectedItem != null)
            {
                presenter.FilterByArea(((Area)areas.SelectedItem).Id);
            }
        }

        private void FilterByEmployee()
        {
            if (!updatingFilters && employeeFilter.Checked && employees.SelectedItem != null)
            {
                presenter.FilterByEmployee(((Employee)employees.SelectedItem).Id);
            }
        }

        private void OnVerify(RosterDetail detail)
        {
            var problems = presenter.Verify(detail);
            UpdateActualTimes(detail);
            if (problems.Count == 0)
            {
                MessageBox.Show(this, "The shift of " + detail.Employee + " has no problems.", "Verify", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, string.Join(Environment.NewLine, problems.ToArray()), "Verify", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void OnResetActuals(RosterDetail detail)
        {
            if (presenter.ResetActuals(detail))
            {
                presenter.AddUpdatedRosterDetail(detail);
                UpdateActualTimes(detail);
            }
        }

        private void ShowAreaMenu(RosterDetail detail)
        {
            areaMenu.Items.Clear();
            foreach (Area area in presenter.RetrieveEmployeeAreas(detail.Employee.Id).Where(o => o.SiteId == presenter.SiteId && o.Id != detail.Area.Id))
            {
                Area newArea = area;
                areaMenu.Items.Add(area.ToString(), null, (s, e) => presenter.ChangeRosterDetailArea(detail, newArea));
            }

            if (areaMenu.Items.Count == 0)
            {
                areaMenu.Items.Add("No other area of the employee").Enabled = false;
            }

            areaMenu.Show(changeArea, new Point(0, changeArea.Height));
        }

        private void ShowAllowanceMenu(RosterDetail detail)
        {
            allowanceMenu.Items.Clear();
            presenter.DisplayEmployeeAllowances(detail);
            if (allowanceMenu.Items.Count > 0)
            {
                allowanceMenu.Show(allowances, new Point(0, allowances.Height));
            }
        }

        private void OnPollKiosks()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (s, e) => UpdateStatus("Reading the kiosks' clock records...");
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    DisplayWarning(e.Error.Message, "Poll Kiosks");
                }
                else
                {
                    UpdateStatus("The kiosks' clock records are read in.");
                }

                if (presenter != null)
                {
                    presenter.Refresh();
                }
            };
            UpdateStatus("Reading the kiosks' clock records...");
            presenter.PollKiosks(worker);
        }

        /// <summary>
        /// A new shift on the date shown for the employee picked above, in the area that GetArea
        /// gives.
        /// </summary>
        private void OnAdd(object sender, EventArgs e)
        {
            Employee employee = employees.SelectedItem as Employee;
            if (employee == null)
            {
                DisplayWarning("Pick the employee of the new shift in the Employee list.", "New shift");
                return;
            }

            presenter.NewRecord(employee, GetArea(presenter.SiteId, employee.Id), null);
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (presenter == null || !presenter.RequiresSave)
            {
                return;
            }

            switch (MessageBox.Show(this, "Save the changes to the timesheets?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    presenter.Save();
                    break;
                case DialogResult.Cancel:
                    e.Cancel = true;
                    break;
            }
        }
        #endregion
    }
}

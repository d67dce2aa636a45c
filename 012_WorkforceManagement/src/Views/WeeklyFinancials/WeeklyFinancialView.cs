using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WeeklyFinancials
{
    /// <summary>
    /// The weekly financials of a site: the week's payroll activity (actual, or the budget of a
    /// forecast) per employee with its approval, the week's status and notes, and the buttons that
    /// process, forecast, clear, finalise and unfinalise the week, add wage adjustments and open the
    /// payroll summary. Rows are approved, rejected or allocated to another area and then saved.
    /// </summary>
    public class WeeklyFinancialView : Form, IWeeklyFinancialView
    {
        private const int NotApproved = 0;
        private const int Approved = 1;
        private const int Rejected = 2;

        private readonly ComboBox site = new ComboBox { Left = 60, Top = 10, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox area = new ComboBox { Left = 290, Top = 10, Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button previousWeek = new Button { Text = "<", Left = 530, Top = 9, Width = 28 };
        private readonly DateTimePicker weekending = new DateTimePicker { Left = 560, Top = 10, Width = 120, Format = DateTimePickerFormat.Short };
        private readonly Button nextWeek = new Button { Text = ">", Left = 682, Top = 9, Width = 28 };
        private readonly ComboBox costType = new ComboBox { Left = 770, Top = 10, Width = 100, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label statusHeader = new Label { Left = 12, Top = 40, Width = 860, Height = 18, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label statusLabel = new Label { Left = 12, Top = 58, Width = 860, Height = 46 };
        private readonly CheckBox unprocessedOnly = new CheckBox { Text = "Unapproved only", Left = 12, Top = 106, Width = 130 };
        private readonly ComboBox show = new ComboBox { Left = 200, Top = 106, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListView payroll = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = true, Dock = DockStyle.Fill };
        private readonly ListBox notes = new ListBox { Dock = DockStyle.Bottom, Height = 70 };
        private readonly Button process = new Button { Text = "Process", Width = 80 };
        private readonly Button forecast = new Button { Text = "Forecast", Width = 80 };
        private readonly Button clear = new Button { Text = "Clear", Width = 80 };
        private readonly Button finalise = new Button { Text = "Finalise", Width = 80 };
        private readonly Button unfinalise = new Button { Text = "Unfinalise", Width = 80 };
        private readonly Button recalculate = new Button { Text = "Recalculate Costs", Width = 120 };
        private readonly Button wageAdjustments = new Button { Text = "Wage Adjustments...", Width = 130 };
        private readonly Button payrollSummary = new Button { Text = "Payroll Summary...", Width = 130 };
        private readonly Button approve = new Button { Text = "Approve", Width = 80 };
        private readonly Button reject = new Button { Text = "Reject", Width = 80 };
        private readonly Button unapprove = new Button { Text = "Unapprove", Width = 80 };
        private readonly Button allocate = new Button { Text = "Allocate to Area", Width = 110 };
        private readonly Button save = new Button { Text = "Save", Width = 80 };
        private readonly Button cancel = new Button { Text = "Cancel", Width = 80 };
        private readonly ContextMenuStrip areas = new ContextMenuStrip();
        private readonly List<PayrollActivity> activities = new List<PayrollActivity>();
        private readonly HashSet<PayrollActivity> highlighted = new HashSet<PayrollActivity>();
        private WeeklyFinancialPresenter presenter;
        private RosterCycle cycle;
        private bool isAutoIntegrationEnabled;
        private bool isEmailVisible;
        private bool requiresSave;
        private int updating;

        public WeeklyFinancialView()
        {
            Text = "Weekly Financials";
            ClientSize = new Size(980, 600);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            costType.Items.AddRange(new object[] { "Actual", "Budget" });
            show.Items.AddRange(new object[] { "All items", "All sundries", "Sundries", "Weekly sundries", "Salary adjustments" });
            show.SelectedIndex = 0;
            SetupGrid();
            SetupNoteGrid();

            var top = new Panel { Dock = DockStyle.Top, Height = 134 };
            top.Controls.AddRange(new Control[]
            {
                new Label { Text = "Site", Left = 12, Top = 13, Width = 45 }, site,
                new Label { Text = "Area", Left = 250, Top = 13, Width = 38 }, area,
                new Label { Text = "Week ending", Left = 450, Top = 13, Width = 78 }, previousWeek, weekending, nextWeek,
                new Label { Text = "Costs", Left = 722, Top = 13, Width = 45 }, costType,
                statusHeader, statusLabel, unprocessedOnly,
                new Label { Text = "Show", Left = 155, Top = 109, Width = 42 }, show
            });

            var close = new Button { Text = "Close", Width = 80, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 66 };
            buttons.Controls.AddRange(new Control[]
            {
                process, forecast, clear, finalise, unfinalise, recalculate, wageAdjustments, payrollSummary,
                approve, reject, unapprove, allocate, save, cancel, close
            });
            Controls.Add(payroll);
            Controls.Add(notes);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            site.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && site.SelectedItem != null) presenter.ChangeSite((Area)site.SelectedItem); };
            area.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && area.SelectedItem != null) presenter.ChangeArea((Area)area.SelectedItem); };
            weekending.ValueChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.ChangeWeekending(weekending.Value.Date); };
            previousWeek.Click += (s, e) => weekending.Value = weekending.Value.AddDays(-CycleDays);
            nextWeek.Click += (s, e) => weekending.Value = weekending.Value.AddDays(CycleDays);
            costType.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.ChangeCostType(CostType); };
            unprocessedOnly.CheckedChanged += (s, e) => presenter.ShowUnprocessedOnly(unprocessedOnly.Checked);
            show.SelectedIndexChanged += (s, e) => OnShow();
            process.Click += (s, e) => ShowWarnings(presenter.Process(), "Process");
            forecast.Click += (s, e) => ShowWarnings(presenter.Forecast(), "Forecast");
            clear.Click += (s, e) => presenter.ClearPayroll();
            finalise.Click += (s, e) => presenter.Finalise();
            unfinalise.Click += (s, e) => presenter.Unfinalise();
            recalculate.Click += (s, e) => presenter.RecalculateRosterCosts();
            wageAdjustments.Click += (s, e) => presenter.AddWageAdjustments();
            payrollSummary.Click += (s, e) => presenter.EditPayrollSummary();
            approve.Click += (s, e) => SetApproval(Approved);
            reject.Click += (s, e) => SetApproval(Rejected);
            unapprove.Click += (s, e) => SetApproval(NotApproved);
            allocate.Click += (s, e) => OnAllocate();
            save.Click += (s, e) => presenter.Save();
            cancel.Click += (s, e) =>
            {
                presenter.Cancel();
                presenter.ChangeWeekending(presenter.CurrentWeekending);
            };
            RequiresSave = false;
        }

        private int CycleDays
        {
            get { return cycle == RosterCycle.Fortnightly ? 14 : 7; }
        }

        public CostType CostType
        {
            get { return costType.SelectedIndex == 1 ? CostType.Budget : CostType.Actual; }
            set
            {
                updating++;
                try
                {
                    costType.SelectedIndex = value == CostType.Actual ? 0 : 1;
                }
                finally
                {
                    updating--;
                }
            }
        }

        public bool IsAutoIntegrationEnabled
        {
            get { return isAutoIntegrationEnabled; }
            set { isAutoIntegrationEnabled = value; }
        }

        public bool IsClearVisible
        {
            get { return clear.Visible; }
            set { clear.Visible = value; }
        }

        public bool IsFinaliseEnabled
        {
            get { return finalise.Enabled; }
            set { finalise.Enabled = value; }
        }

        public bool IsFinaliseVisible
        {
            get { return finalise.Visible; }
            set { finalise.Visible = value; }
        }

        public bool IsForecastEnabled
        {
            get { return forecast.Enabled; }
            set { forecast.Enabled = value; }
        }

        public bool IsPayrollApprovalEnabled
        {
            get { return approve.Enabled; }
            set { approve.Enabled = reject.Enabled = unapprove.Enabled = allocate.Enabled = value; }
        }

        public bool IsProcessEnabled
        {
            get { return process.Enabled; }
            set { process.Enabled = value; }
        }

        public bool IsProcessVisible
        {
            get { return process.Visible; }
            set { process.Visible = value; }
        }

        public bool IsUnfinaliseEnabled
        {
            get { return unfinalise.Enabled; }
            set { unfinalise.Enabled = value; }
        }

        public bool IsUnFinaliseVisible
        {
            get { return unfinalise.Visible; }
            set { unfinalise.Visible = value; }
        }

        public bool IsWageAdjustmentsVisible
        {
            get { return wageAdjustments.Visible; }
            set { wageAdjustments.Visible = value; }
        }

        public bool IsEmailVisible
        {
            get { return isEmailVisible; }
            set { isEmailVisible = value; }
        }

        public bool IsWaitCursorEnabled
        {
            get { return Cursor == Cursors.WaitCursor; }
            set { Cursor = value ? Cursors.WaitCursor : Cursors.Default; }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = save.Enabled = cancel.Enabled = value; }
        }

        public string SetWeeklyStatusHeader
        {
            get { return statusHeader.Text; }
            set { statusHeader.Text = value; }
        }

        public string SetWeeklyStatusLabel
        {
            get { return statusLabel.Text; }
            set { statusLabel.Text = value; }
        }

        public Color SetWeeklyStatusColour
        {
            get { return statusHeader.ForeColor; }
            set { statusHeader.ForeColor = value; }
        }

        public void AttachPresenter(WeeklyFinancialPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void BeginUpdate()
        {
            updating++;
            payroll.BeginUpdate();
        }

        public void EndUpdate()
        {
            payroll.EndUpdate();
            if (updating > 0)
            {
                updating--;
            }
        }

        public void SetupGrid()
        {
            payroll.Columns.Clear();
            payroll.Columns.Add("Employee", 150);
            payroll.Columns.Add("Area", 100);
            payroll.Columns.Add("Date", 85);
            payroll.Columns.Add("From", 50);
            payroll.Columns.Add("To", 50);
            payroll.Columns.Add("Item", 170);
            payroll.Columns.Add("Units", 60, HorizontalAlignment.Right);
            payroll.Columns.Add("Rate", 70, HorizontalAlignment.Right);
            payroll.Columns.Add("Amount", 80, HorizontalAlignment.Right);
            payroll.Columns.Add("Approval", 100);
        }

        public void SetupNoteGrid()
        {
            notes.Items.Clear();
        }

        public void SetWeekending(DateTime weekending, RosterCycle cycle)
        {
            this.cycle = cycle;
            updating++;
            try
            {
                this.weekending.Value = weekending;
            }
            finally
            {
                updating--;
            }
        }

        public void Clear()
        {
            ClearPayroll();
            ClearNotes();
        }

        public void ClearSites()
        {
            site.Items.Clear();
        }

        public void AddSite(Area site, bool isSelected)
        {
            updating++;
            try
            {
                this.site.Items.Add(site);
                if (isSelected)
                {
                    this.site.SelectedItem = site;
                }
            }
            finally
            {
                updating--;
            }
        }

        public void ClearAreas()
        {
            area.Items.Clear();
        }

        public void AddArea(Area area, bool isSelected)
        {
            updating++;
            try
            {
                this.area.Items.Add(area);
                if (isSelected)
                {
                    this.area.SelectedItem = area;
                }
            }
            finally
            {
                updating--;
            }
        }

        public void ClearNotes()
        {
            notes.Items.Clear();
        }

        public void AddNote(string note)
        {
            notes.Items.Add(note);
        }

        public void ClearPayroll()
        {
            activities.Clear();
            highlighted.Clear();
            payroll.Items.Clear();
        }

        public void AddPayroll(PayrollActivity payroll)
        {
            activities.Add(payroll);
            if (presenter == null || presenter.IsVisible(payroll))
            {
                this.payroll.Items.Add(Row(payroll));
            }
        }

        public void Filter()
        {
            payroll.BeginUpdate();
            try
            {
                payroll.Items.Clear();
                foreach (PayrollActivity activity in activities.Where(o => presenter == null || presenter.IsVisible(o)))
                {
                    payroll.Items.Add(Row(activity));
                }
            }
            finally
            {
                payroll.EndUpdate();
            }
        }

        public void HighLight(PayrollActivity payrollActivity)
        {
            highlighted.Add(payrollActivity);
            ListViewItem row = payroll.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == payrollActivity);
            if (row != null)
            {
                row.BackColor = Color.LightCoral;
            }
        }

        public void DisplayError(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public bool DisplayQuestionPrompt(string prompt, string title)
        {
            return MessageBox.Show(this, prompt, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private ListViewItem Row(PayrollActivity activity)
        {
            var row = new ListViewItem(string.Format("{0}, {1}", activity.Employee.LastName, activity.Employee.FirstName)) { Tag = activity };
            row.SubItems.Add(activity.Area.Description);
            row.SubItems.Add(activity.ApplicableFrom.ToString("ddd dd/MM/yy", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.ApplicableFrom.ToString("HH:mm", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.ApplicableTo.ToString("HH:mm", CultureInfo.CurrentCulture));
            row.SubItems.Add(presenter == null ? activity.Description : presenter.SundryHeader(activity));
            row.SubItems.Add(activity.PayItemUnits.ToString("0.00", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.PayItemRate.ToString("0.00", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.PayItemAmount.ToString("0.00", CultureInfo.CurrentCulture));
            row.SubItems.Add(Describe(activity.ProcessRecord));
            if (highlighted.Contains(activity))
            {
                row.BackColor = Color.LightCoral;
            }

            return row;
        }

        private static string Describe(int approval)
        {
            switch (approval)
            {
                case Approved:
                    return "Approved";
                case Rejected:
                    return "Rejected";
                default:
                    return "Not approved";
            }
        }

        private void OnShow()
        {
            switch (show.SelectedIndex)
            {
                case 1:
                    presenter.ShowAllSundries();
                    break;
                case 2:
                    presenter.FilterBySundry(PayItemSundryType.Sundry);
                    break;
                case 3:
                    presenter.FilterBySundry(PayItemSundryType.PunchDeduction);
                    break;
                case 4:
                    presenter.FilterBySundry(PayItemSundryType.SalaryAdjustment);
                    break;
                default:
                    presenter.FilterBySundry(PayItemSundryType.NA);
                    break;
            }
        }

        private void ShowWarnings(IEnumerable<PayrollWarning> warnings, string title)
        {
            List<PayrollWarning> list = warnings.ToList();
            if (list.Count != 0)
            {
                MessageBox.Show(this, string.Join(Environment.NewLine, list.Take(20).Select(o => o.ToString()).ToArray()), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void SetApproval(int approval)
        {
            foreach (ListViewItem row in payroll.SelectedItems)
            {
                var activity = (PayrollActivity)row.Tag;
                presenter.SetPayrollApproval(activity, approval);
                row.SubItems[9].Text = Describe(activity.ProcessRecord);
            }
        }

        private void OnAllocate()
        {
            if (payroll.SelectedItems.Count == 0)
            {
                return;
            }

            areas.Items.Clear();
            foreach (Area target in area.Items.Cast<Area>().Where(o => o.Id != Guid.Empty))
            {
                Area chosen = target;
                areas.Items.Add(chosen.Description, null, (s, e) => Allocate(chosen));
            }

            areas.Show(allocate, new Point(0, allocate.Height));
        }

        private void Allocate(Area target)
        {
            Roster roster = presenter.WeeklyRosters.FirstOrDefault(o => o.Area != null && o.Area.Id == target.Id);
            foreach (ListViewItem row in payroll.SelectedItems)
            {
                var activity = (PayrollActivity)row.Tag;
                presenter.SetPayrollArea(activity, roster == null ? Guid.Empty : roster.Id, target.Id);
                row.SubItems[1].Text = activity.Area.Description;
            }
        }
    }
}

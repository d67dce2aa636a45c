using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveWizard
{
    /// <summary>
    /// The leave of an employee on a date or dates: whether on leave and its leave type, full or
    /// part day with its times, paid (in advance, in which week), the area its costs go to, whether
    /// a certificate is required; with the hours it takes, the hours to come, those planned and a
    /// summary. OK gives the leave back to the screen that opened it.
    /// </summary>
    public class LeaveView : Form, ILeaveView
    {
        private readonly Label leaveDate = new Label { AutoSize = true };
        private readonly CheckBox onLeave = new CheckBox { Text = "On leave", AutoSize = true };
        private readonly ComboBox leaveCode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly CheckBox fullDay = new CheckBox { Text = "Full day", AutoSize = true };
        private readonly DateTimePicker startLeave = TimePicker();
        private readonly DateTimePicker endLeave = TimePicker();
        private readonly CheckBox paid = new CheckBox { Text = "Paid", AutoSize = true };
        private readonly CheckBox paidInAdvance = new CheckBox { Text = "Paid in advance, in the week ending", AutoSize = true };
        private readonly DateTimePicker paidInWeek = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly ComboBox area = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly CheckBox certificateRequired = new CheckBox { Text = "Certificate required", AutoSize = true };
        private readonly Label leaveHours = new Label { AutoSize = true };
        private readonly Label futureHours = new Label { AutoSize = true };
        private readonly Label plannedHours = new Label { AutoSize = true };
        private readonly Label balance = new Label { AutoSize = true };
        private readonly TextBox summary = new TextBox { Multiline = true, ReadOnly = true, Width = 380, Height = 90 };
        private DateTime date;
        private DayType leaveCodeValue;
        private Area areaValue;
        private bool isFixedArea;
        private bool isForMultipleDates;
        private DayOfWeek startDayOfWeek;
        private LeaveWizardPresenter presenter;

        public LeaveView()
        {
            Text = "Leave Wizard";
            ClientSize = new Size(540, 520);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            AddField(fields, "Date", leaveDate);
            AddField(fields, string.Empty, onLeave);
            AddField(fields, "Leave type", leaveCode);
            var times = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            times.Controls.AddRange(new Control[] { fullDay, new Label { Text = "from", AutoSize = true, Margin = new Padding(8, 6, 0, 0) }, startLeave,
                new Label { Text = "to", AutoSize = true, Margin = new Padding(0, 6, 0, 0) }, endLeave });
            AddField(fields, "Time", times);
            AddField(fields, string.Empty, paid);
            var advance = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            advance.Controls.AddRange(new Control[] { paidInAdvance, paidInWeek });
            AddField(fields, string.Empty, advance);
            AddField(fields, "Area", area);
            AddField(fields, string.Empty, certificateRequired);
            AddField(fields, "Leave hours", leaveHours);
            AddField(fields, "Hours to come", futureHours);
            AddField(fields, "Hours planned", plannedHours);
            AddField(fields, "Balance", balance);
            AddField(fields, "Summary", summary);

            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            onLeave.CheckedChanged += (s, e) =>
            {
                leaveCode.Enabled = onLeave.Checked;
                if (presenter != null) presenter.SetEmployeeOnLeave(onLeave.Checked);
            };
            leaveCode.SelectionChangeCommitted += (s, e) =>
            {
                leaveCodeValue = (DayType)leaveCode.SelectedItem;
                presenter.SetLeaveCode(leaveCodeValue);
            };
            fullDay.CheckedChanged += (s, e) =>
            {
                startLeave.Enabled = endLeave.Enabled = !fullDay.Checked;
                if (presenter != null) presenter.SetIsFullDayLeave(fullDay.Checked);
            };
            startLeave.ValueChanged += (s, e) => { if (presenter != null) presenter.SetLeaveStart(startLeave.Value); };
            endLeave.ValueChanged += OnEndChanged;
            paid.CheckedChanged += (s, e) => { if (presenter != null) presenter.SetLeavePaid(paid.Checked); };
            paidInAdvance.CheckedChanged += (s, e) =>
            {
                paidInWeek.Enabled = paidInAdvance.Checked;
                if (presenter != null) presenter.SetIsPaidInAdvance(paidInAdvance.Checked);
            };
            paidInWeek.ValueChanged += (s, e) => { if (presenter != null) presenter.SetLeavePaidInWeekending(DateUtilities.Weekending(paidInWeek.Value.Date, startDayOfWeek)); };
            area.SelectionChangeCommitted += (s, e) =>
            {
                areaValue = (Area)area.SelectedItem;
                presenter.SetNotAvailableArea(areaValue);
            };
            certificateRequired.CheckedChanged += (s, e) => { if (presenter != null) presenter.SetIsCertificateRequired(certificateRequired.Checked); };
            ok.Click += OnOk;

            leaveCode.Enabled = false;
            paidInWeek.Enabled = false;
        }

        private static DateTimePicker TimePicker()
        {
            return new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, Width = 70 };
        }

        /// <summary>
        /// A time whose date the picker cannot show (an area's time of day kept on no date) is shown
        /// on today.
        /// </summary>
        private static DateTime OnPickerDate(DateTime value)
        {
            return value < DateTimePicker.MinimumDateTime ? DateTime.Today.Add(value.TimeOfDay) : value;
        }

        private static void AddField(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public void AttachPresenter(LeaveWizardPresenter presenter)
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

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool IsPaidInAdvance
        {
            get { return paidInAdvance.Checked; }
            set { paidInAdvance.Checked = value; }
        }

        public DayOfWeek StartDayOfWeek
        {
            get { return startDayOfWeek; }
            set { startDayOfWeek = value; }
        }

        public void AddDayType(DayType dayType, EmployeeLeaveBalance leaveBalance)
        {
            leaveCode.Items.Add(dayType);
        }

        public void AddLeaveArea(Area leaveArea)
        {
            area.Items.Add(leaveArea);
        }

        /// <summary>
        /// The area the leave's costs go to, shown as the listed area of the same id.
        /// </summary>
        public Area Area
        {
            get { return areaValue; }
            set
            {
                areaValue = value;
                area.SelectedIndex = -1;
                for (int i = 0; value != null && i < area.Items.Count; i++)
                {
                    if (((Area)area.Items[i]).Id == value.Id)
                    {
                        area.SelectedIndex = i;
                    }
                }
            }
        }

        public DateTime StartLeave
        {
            get { return startLeave.Value; }
            set { startLeave.Value = OnPickerDate(value); }
        }

        public DateTime EndLeave
        {
            get { return endLeave.Value; }
            set { endLeave.Value = OnPickerDate(value); }
        }

        public bool IsEmployeeOnLeave
        {
            get { return onLeave.Checked; }
            set { onLeave.Checked = value; }
        }

        public bool IsFixedArea
        {
            get { return isFixedArea; }
            set
            {
                isFixedArea = value;
                area.Enabled = !value;
            }
        }

        public bool IsForMultipleDates
        {
            get { return isForMultipleDates; }
            set
            {
                isForMultipleDates = value;
                ShowDate();
            }
        }

        public bool IsFullDayLeave
        {
            get { return fullDay.Checked; }
            set { fullDay.Checked = value; }
        }

        public bool IsLeavePaid
        {
            get { return paid.Checked; }
            set { paid.Checked = value; }
        }

        public DateTime LeavePaidInWeek
        {
            get { return paidInWeek.Value.Date; }
            set { paidInWeek.Value = value; }
        }

        /// <summary>
        /// The leave type, shown as the listed type of the same id.
        /// </summary>
        public DayType LeaveCode
        {
            get { return leaveCodeValue; }
            set
            {
                leaveCodeValue = value;
                leaveCode.SelectedIndex = -1;
                for (int i = 0; value != null && i < leaveCode.Items.Count; i++)
                {
                    if (((DayType)leaveCode.Items[i]).Id == value.Id)
                    {
                        leaveCode.SelectedIndex = i;
                    }
                }
            }
        }

        public DateTime LeaveDate
        {
            get { return date; }
            set
            {
                date = value;
                ShowDate();
            }
        }

        public bool IsCertificateRequired
        {
            get { return certificateRequired.Checked; }
            set { certificateRequired.Checked = value; }
        }

        public void SetEmployeeLeaveBalance(EmployeeLeaveBalance leaveBalance)
        {
            balance.Text = leaveBalance == null ? "No balance kept" : "Kept for " + leaveBalance.DayType.Description;
        }

        public void SetEmployeeLeavePlanned(decimal hours)
        {
            plannedHours.Text = Hours(hours);
        }

        public void SetLeaveHours(decimal hours)
        {
            leaveHours.Text = Hours(hours);
        }

        public void SetFutureLeaveHours(decimal futureHours)
        {
            this.futureHours.Text = Hours(futureHours);
        }

        public void UpdateSummary(string text)
        {
            summary.Text = text;
        }

        private static string Hours(decimal hours)
        {
            return hours.ToString("0.##", CultureInfo.CurrentCulture);
        }

        private void ShowDate()
        {
            leaveDate.Text = isForMultipleDates ? "The range of days selected" : date.ToLongDateString();
        }

        /// <summary>
        /// An end time at or before the start time lies on the next day.
        /// </summary>
        private void OnEndChanged(object sender, EventArgs e)
        {
            if (presenter == null)
            {
                return;
            }

            DateTime end = startLeave.Value.Date.Add(endLeave.Value.TimeOfDay);
            if (end <= startLeave.Value)
            {
                end = end.AddDays(1);
            }

            presenter.SetLeaveEnd(end);
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (presenter.IsLeavePaid() && !presenter.IsAreaSet())
            {
                DisplayWarning("Choose the area that the paid leave is costed to.", Text);
            }
            else if (!presenter.IsCasualPaidLeave()
                || MessageBox.Show(this, "This employee is casual. Pay this leave all the same?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Areas
{
    /// <summary>
    /// An area's clocking settings: its name and, when the area has grace periods of its own, the
    /// minutes of grace at clock on, clock off and on breaks and the minutes the times are rounded
    /// to. Each change goes to the presenter, which refuses a value out of range.
    /// </summary>
    public class AreaView : Form, IAreaView
    {
        private readonly TextBox description = new TextBox { Width = 240, MaxLength = 50 };
        private readonly CheckBox isGracePeriodEnabled = new CheckBox { Text = "Grace periods for this area", AutoSize = true };
        private readonly NumericUpDown clockOn = Minutes();
        private readonly NumericUpDown clockOff = Minutes();
        private readonly NumericUpDown totalBreak = Minutes();
        private readonly NumericUpDown startIncrement = Minutes();
        private readonly NumericUpDown endIncrement = Minutes();
        private readonly NumericUpDown breakLengthIncrement = Minutes();
        private readonly Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private bool updating;

        public AreaView()
        {
            Text = "Area";
            ClientSize = new Size(420, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var grid = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
            AddRow(grid, "Description", description);
            AddRow(grid, string.Empty, isGracePeriodEnabled);
            AddRow(grid, "Clock on grace (min)", clockOn);
            AddRow(grid, "Clock off grace (min)", clockOff);
            AddRow(grid, "Break grace (min)", totalBreak);
            AddRow(grid, "Round start to (min)", startIncrement);
            AddRow(grid, "Round end to (min)", endIncrement);
            AddRow(grid, "Round break length to (min)", breakLengthIncrement);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            description.Validated += (s, e) => Change(() => Presenter.SetDescription(description.Text));
            isGracePeriodEnabled.CheckedChanged += (s, e) => Change(() => Presenter.SetGracePeriodEnabled(isGracePeriodEnabled.Checked));
            clockOn.ValueChanged += (s, e) => Change(() => Presenter.SetGracePeriodClockOn((int)clockOn.Value), clockOn, () => Presenter.Area.GracePeriod.ClockOn);
            clockOff.ValueChanged += (s, e) => Change(() => Presenter.SetGracePeriodClockOff((int)clockOff.Value), clockOff, () => Presenter.Area.GracePeriod.ClockOff);
            totalBreak.ValueChanged += (s, e) => Change(() => Presenter.SetGracePeriodTotalBreak((int)totalBreak.Value), totalBreak, () => Presenter.Area.GracePeriod.TotalLength);
            startIncrement.ValueChanged += (s, e) => Change(() => Presenter.SetGracePeriodStartIncrement((int)startIncrement.Value), startIncrement, () => Presenter.Area.GracePeriod.StartIncrement);
            endIncrement.ValueChanged += (s, e) => Change(() => Presenter.SetGracePeriodEndIncrement((int)endIncrement.Value), endIncrement, () => Presenter.Area.GracePeriod.EndIncrement);
            breakLengthIncrement.ValueChanged += (s, e) => Change(() => Presenter.SetGracePeriodBreakLengthIncrement((int)breakLengthIncrement.Value), breakLengthIncrement, () => Presenter.Area.GracePeriod.BreakLengthIncrement);
        }

        private static NumericUpDown Minutes()
        {
            return new NumberBox { Maximum = 99, Width = 60 };
        }

        private static void AddRow(TableLayoutPanel grid, string caption, Control control)
        {
            grid.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(control);
        }

        /// <summary>
        /// Hands a change to the presenter; a value it refuses is shown with its message and the
        /// control goes back to the area's value.
        /// </summary>
        private void Change(Action change, NumericUpDown control = null, Func<int> current = null)
        {
            if (updating || Presenter == null)
            {
                return;
            }

            try
            {
                change();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Set(() => control.Value = current());
            }
        }

        private void Set(Action set)
        {
            updating = true;
            try
            {
                set();
            }
            finally
            {
                updating = false;
            }
        }

        public bool IsEditEnabled
        {
            get { return ok.Enabled; }
            set
            {
                ok.Enabled = value;
                description.ReadOnly = !value;
                isGracePeriodEnabled.Enabled = value;
                EnableGracePeriods();
            }
        }

        public string AreaDescription
        {
            get { return description.Text; }
            set { Set(() => description.Text = value); }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public int GracePeriodClockOffMinutes
        {
            get { return (int)clockOff.Value; }
            set { Set(() => clockOff.Value = value); }
        }

        public int GracePeriodClockOnMinutes
        {
            get { return (int)clockOn.Value; }
            set { Set(() => clockOn.Value = value); }
        }

        public int GracePeriodTotalBreakMinutes
        {
            get { return (int)totalBreak.Value; }
            set { Set(() => totalBreak.Value = value); }
        }

        public int GracePeriodStartIncrement
        {
            get { return (int)startIncrement.Value; }
            set { Set(() => startIncrement.Value = value); }
        }

        public int GracePeriodEndIncrement
        {
            get { return (int)endIncrement.Value; }
            set { Set(() => endIncrement.Value = value); }
        }

        public int GracePeriodBreakLengthIncrement
        {
            get { return (int)breakLengthIncrement.Value; }
            set { Set(() => breakLengthIncrement.Value = value); }
        }

        public bool IsGracePeriodEnabled
        {
            get { return isGracePeriodEnabled.Checked; }
            set
            {
                Set(() => isGracePeriodEnabled.Checked = value);
                EnableGracePeriods();
            }
        }

        private void EnableGracePeriods()
        {
            foreach (NumericUpDown minutes in new[] { clockOn, clockOff, totalBreak, startIncrement, endIncrement, breakLengthIncrement })
            {
                minutes.Enabled = ok.Enabled && isGracePeriodEnabled.Checked;
            }
        }

        public bool IsModal { get; set; }

        public AreaPresenter Presenter { get; set; }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}

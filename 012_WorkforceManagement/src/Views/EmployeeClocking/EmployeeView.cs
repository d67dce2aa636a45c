using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeClocking
{
    /// <summary>
    /// An employee's clocking settings: the cards the employee clocks with, the grace period of
    /// the clock on, clock off and breaks, and whether the fingerprint scan is overridden. OK
    /// saves them.
    /// </summary>
    public class EmployeeView : Form, IEmployeeView
    {
        private readonly Label employeeName = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly ListBox cards = new ListBox { Width = 160, Height = 110 };
        private readonly TextBox cardNumber = new TextBox { Width = 160 };
        private readonly Button addCard = new Button { Text = "Add" };
        private readonly Button removeCard = new Button { Text = "Remove" };
        private readonly CheckBox gracePeriod = new CheckBox { Text = "Grace period", AutoSize = true };
        private readonly NumericUpDown clockOn = Minutes();
        private readonly NumericUpDown clockOff = Minutes();
        private readonly NumericUpDown totalBreak = Minutes();
        private readonly CheckBox overrideFingerprint = new CheckBox { Text = "Override fingerprint", AutoSize = true };
        private bool updating;

        public EmployeeView()
        {
            Text = "Employee Clocking";
            ClientSize = new Size(460, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            IsModal = true;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            fields.Controls.Add(employeeName);
            fields.SetColumnSpan(employeeName, 2);
            fields.Controls.Add(new Label { Text = "Cards", AutoSize = true });
            fields.Controls.Add(cards);
            var cardButtons = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            cardButtons.Controls.AddRange(new Control[] { cardNumber, addCard, removeCard });
            fields.Controls.Add(new Label());
            fields.Controls.Add(cardButtons);
            fields.Controls.Add(gracePeriod);
            fields.SetColumnSpan(gracePeriod, 2);
            Add(fields, "Clock on (minutes)", clockOn);
            Add(fields, "Clock off (minutes)", clockOff);
            Add(fields, "Total break (minutes)", totalBreak);
            fields.Controls.Add(overrideFingerprint);
            fields.SetColumnSpan(overrideFingerprint, 2);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            addCard.Click += (s, e) => Run(() => { Presenter.AddCard(cardNumber.Text); cardNumber.Clear(); });
            removeCard.Click += (s, e) => { if (cards.SelectedItem != null) Presenter.RemoveCard((string)cards.SelectedItem); };
            gracePeriod.CheckedChanged += (s, e) => Changed(() => Presenter.SetGracePeriodEnabled(gracePeriod.Checked));
            clockOn.ValueChanged += (s, e) => Changed(() => Presenter.SetGracePeriodClockOn((int)clockOn.Value));
            clockOff.ValueChanged += (s, e) => Changed(() => Presenter.SetGracePeriodClockOff((int)clockOff.Value));
            totalBreak.ValueChanged += (s, e) => Changed(() => Presenter.SetGracePeriodTotalBreak((int)totalBreak.Value));
            overrideFingerprint.CheckedChanged += (s, e) => Changed(() => Presenter.SetORideFingerprint(overrideFingerprint.Checked));
        }

        public EmployeePresenter Presenter { get; set; }

        public bool IsModal { get; set; }

        public bool IsAddEnabled
        {
            get { return addCard.Enabled; }
            set { addCard.Enabled = value; }
        }

        public bool IsDeleteEnabled
        {
            get { return removeCard.Enabled; }
            set { removeCard.Enabled = value; }
        }

        public string EmployeeName
        {
            get { return employeeName.Text; }
            set { employeeName.Text = value; }
        }

        public int GracePeriodClockOffMinutes
        {
            get { return (int)clockOff.Value; }
            set { Set(clockOff, value); }
        }

        public int GracePeriodClockOnMinutes
        {
            get { return (int)clockOn.Value; }
            set { Set(clockOn, value); }
        }

        public int GracePeriodTotalBreakMinutes
        {
            get { return (int)totalBreak.Value; }
            set { Set(totalBreak, value); }
        }

        public bool ORideFingerPrint
        {
            get { return overrideFingerprint.Checked; }
            set { Set(() => overrideFingerprint.Checked = value); }
        }

        public bool IsGracePeriodEnabled
        {
            get { return gracePeriod.Checked; }
            set
            {
                Set(() => gracePeriod.Checked = value);
                clockOn.Enabled = clockOff.Enabled = totalBreak.Enabled = value;
            }
        }

        public void AddCardNumber(string cardNumber)
        {
            cards.Items.Add(cardNumber);
        }

        public void RemoveCardNumber(string cardNumber)
        {
            cards.Items.Remove(cardNumber);
        }

        public bool Display()
        {
            if (IsModal)
            {
                return ShowDialog() == DialogResult.OK;
            }

            Show();
            return false;
        }

        public void CloseDisplay()
        {
            Close();
        }

        private static NumericUpDown Minutes()
        {
            return new NumberBox { Maximum = 10, Width = 70 };
        }

        private static void Add(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        private void Set(NumericUpDown box, int value)
        {
            Set(() => box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, value)));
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

        private void Changed(Action change)
        {
            if (!updating && Presenter != null)
            {
                Run(change);
            }
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}

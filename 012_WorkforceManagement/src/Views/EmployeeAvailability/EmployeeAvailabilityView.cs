using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeAvailability
{
    /// <summary>
    /// The times of each week day in which an employee is not available: the day's periods, and
    /// a period added (from the area's roster start and end by default) or removed; Save keeps
    /// them.
    /// </summary>
    public class EmployeeAvailabilityView : Form, IEmployeeAvailabilityView
    {
        private readonly ListBox days = new ListBox { Dock = DockStyle.Left, Width = 220 };
        private readonly ListBox periods = new ListBox { Dock = DockStyle.Fill };
        private readonly DateTimePicker start = Time();
        private readonly DateTimePicker end = Time();
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button remove = new Button { Text = "Remove" };
        private readonly Button save = new Button { Text = "Save" };
        private EmployeeAvailabilityPresenter presenter;
        private bool changed;
        private bool saved;

        public EmployeeAvailabilityView()
        {
            Text = "Employee Availability";
            ClientSize = new Size(680, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var editor = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, Padding = new Padding(4) };
            editor.Controls.AddRange(new Control[]
            {
                new Label { Text = "Unavailable from", AutoSize = true, Margin = new Padding(3, 7, 3, 0) }, start,
                new Label { Text = "to", AutoSize = true, Margin = new Padding(3, 7, 3, 0) }, end, add, remove
            });
            var right = new Panel { Dock = DockStyle.Fill };
            right.Controls.Add(periods);
            right.Controls.Add(editor);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save });
            Controls.Add(right);
            Controls.Add(days);
            Controls.Add(buttons);
            CancelButton = close;

            days.SelectedIndexChanged += (s, e) => ShowDay();
            add.Click += OnAdd;
            remove.Click += OnRemove;
            save.Click += (s, e) => { presenter.Save(); saved = true; };
            FormClosing += OnClosing;
        }

        public bool IsEditEnabled
        {
            get { return save.Enabled; }
            set { save.Enabled = add.Enabled = remove.Enabled = value; }
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        public DateTime AreaStartTime
        {
            get { return start.Value; }
            set { start.Value = DateTime.Today.Add(value.TimeOfDay); }
        }

        public DateTime AreaEndTime
        {
            get { return end.Value; }
            set { end.Value = DateTime.Today.Add(value.TimeOfDay); }
        }

        public void AttachPresenter(EmployeeAvailabilityPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display(Employee employee)
        {
            Text = "Employee Availability - " + employee;
            Changed = false;
            saved = false;
            days.Items.Clear();
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                days.Items.Add(new DayItem(presenter.Availability, day));
            }

            days.SelectedIndex = 0;
            ShowDialog();
            return saved;
        }

        private static DateTimePicker Time()
        {
            return new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, Width = 70 };
        }

        private DayOfWeek? Day
        {
            get { return days.SelectedItem == null ? (DayOfWeek?)null : ((DayItem)days.SelectedItem).Day; }
        }

        private void ShowDay()
        {
            periods.Items.Clear();
            if (presenter == null || Day == null)
            {
                return;
            }

            foreach (RosterTimeSpan period in presenter.Availability.Availability(Day.Value))
            {
                periods.Items.Add(new PeriodItem(period));
            }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            if (Day == null)
            {
                return;
            }

            // The periods of a week day lie on a date that falls on that day, as EmployeeAvailability keeps them.
            DateTime date = DateTime.MinValue.AddDays(((int)Day.Value - (int)DateTime.MinValue.DayOfWeek + 7) % 7);
            int startTime = start.Value.Hour * 100 + start.Value.Minute;
            int endTime = end.Value.Hour * 100 + end.Value.Minute;
            presenter.Availability.Availability(Day.Value).Add(new RosterTimeSpan(startTime, endTime, date));
            Changed = true;
            ShowChange();
        }

        private void OnRemove(object sender, EventArgs e)
        {
            var item = periods.SelectedItem as PeriodItem;
            if (Day != null && item != null)
            {
                presenter.Availability.Availability(Day.Value).Remove(item.Period);
                Changed = true;
                ShowChange();
            }
        }

        /// <summary>
        /// Shows the selected day's periods again, in the list of days too.
        /// </summary>
        private void ShowChange()
        {
            int index = days.SelectedIndex;
            days.Items.Insert(index, days.Items[index]);
            days.Items.RemoveAt(index + 1);
            days.SelectedIndex = index;
            ShowDay();
        }

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            if (Changed && presenter != null)
            {
                DialogResult answer = MessageBox.Show(this, "Save the changes to the availability?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Yes)
                {
                    presenter.Save();
                    saved = true;
                }
                else if (answer == DialogResult.No)
                {
                    presenter.Cancel();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A week day in the list, shown with its unavailable periods.
        /// </summary>
        private class DayItem
        {
            private readonly Workforce.LorlaTor.Core.EmployeeAvailability availability;

            public DayItem(Workforce.LorlaTor.Core.EmployeeAvailability availability, DayOfWeek day)
            {
                this.availability = availability;
                Day = day;
            }

            public DayOfWeek Day { get; private set; }

            public override string ToString()
            {
                return Day + ": " + availability.ToString(Day);
            }
        }

        /// <summary>
        /// A period in the list, shown by its times.
        /// </summary>
        private class PeriodItem
        {
            public PeriodItem(RosterTimeSpan period)
            {
                Period = period;
            }

            public RosterTimeSpan Period { get; private set; }

            public override string ToString()
            {
                return Period.Start.ToString("HH:mm") + " - " + Period.End.ToString("HH:mm");
            }
        }
    }
}

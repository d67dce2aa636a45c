using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PublicCalendars
{
    /// <summary>
    /// One day of a public holiday calendar: the kind of day, its description and, for a part day,
    /// the time it starts. OK keeps it in the calendar.
    /// </summary>
    public class PublicCalendarAddView : Form, IPublicCalendarAddView
    {
        private static readonly PublicDayType[] DayTypes = { PublicDayType.GeneralPublicHoliday, PublicDayType.LimitedPublicHoliday, PublicDayType.NormalDay };

        private readonly Label calendarDate = new Label { AutoSize = true };
        private readonly ComboBox dayType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly TextBox description = new TextBox { Width = 260, MaxLength = 100 };
        private readonly CheckBox partDay = new CheckBox { Text = "Part day, from", AutoSize = true };
        private readonly DateTimePicker startTime = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, Width = 80, Enabled = false };
        private DateTime date;
        private PublicCalendarAddPresenter presenter;

        public PublicCalendarAddView()
        {
            Text = "Public Holiday";
            ClientSize = new Size(400, 180);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            fields.Controls.Add(new Label { Text = "Date", AutoSize = true });
            fields.Controls.Add(calendarDate);
            fields.Controls.Add(new Label { Text = "Day", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(dayType);
            fields.Controls.Add(new Label { Text = "Description", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(description);
            fields.Controls.Add(new Label());
            var partDayRow = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            partDayRow.Controls.AddRange(new Control[] { partDay, startTime });
            fields.Controls.Add(partDayRow);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            partDay.CheckedChanged += (s, e) => startTime.Enabled = partDay.Checked;
        }

        public void AttachPresenter(PublicCalendarAddPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            if (presenter != null)
            {
                calendarDate.Text = presenter.GetSelectedDate().ToLongDateString();
            }

            return ShowDialog() == DialogResult.OK;
        }

        public void FillDayTypeCombo()
        {
            dayType.Items.Clear();
            dayType.Items.AddRange(new object[] { "General public holiday", "Limited public holiday", "Normal day" });
            dayType.SelectedIndex = 0;
        }

        /// <summary>
        /// The date of the day kept; a day not kept yet has none, and the form shows the selected date.
        /// </summary>
        public DateTime CalendarDate
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// A day of no kind yet is offered as a general public holiday.
        /// </summary>
        public PublicDayType DayType
        {
            get { return DayTypes[Math.Max(0, dayType.SelectedIndex)]; }
            set { dayType.SelectedIndex = Math.Max(0, Array.IndexOf(DayTypes, value)); }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public bool IsPartDayEnabled
        {
            get { return partDay.Checked; }
            set { partDay.Checked = value; }
        }

        public int StartTime
        {
            get { return DateUtilities.DecodeTime(startTime.Value); }
            set { startTime.Value = DateUtilities.EncodeTime(DateTime.Today, value); }
        }
    }
}

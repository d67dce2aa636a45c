using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace WorkforceManagement.Views.PublicCalendars
{
    /// <summary>
    /// The public holidays of a calendar, a month at a time: the days of the month with their
    /// holidays, add or edit the selected day's holiday, remove it, and edit the calendars.
    /// </summary>
    public class PublicCalendarView : Form, IPublicCalendarView
    {
        private readonly ComboBox calendars = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, DisplayMember = "Description" };
        private readonly ComboBox months = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        private readonly ComboBox years = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
        private readonly Button previous = new Button { Text = "<", Width = 30 };
        private readonly Button next = new Button { Text = ">", Width = 30 };
        private readonly TableLayoutPanel days = new TableLayoutPanel { ColumnCount = 7, RowCount = 7, Dock = DockStyle.Fill, Padding = new Padding(6) };
        private readonly Label[] dayCaptions = new Label[7];
        private readonly Label[] cells = new Label[42];
        private readonly Button add = new Button { Text = "Add..." };
        private readonly Button edit = new Button { Text = "Edit..." };
        private readonly Button delete = new Button { Text = "Remove" };
        private DayOfWeek startDayOfWeek;
        private DateTime firstShown = DateTime.Today;
        private DateTime selectedDate = DateTime.Today;
        private PublicCalendarPresenter presenter;

        public PublicCalendarView()
        {
            Text = "Public Holidays";
            ClientSize = new Size(760, 520);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.Add(new Label { Text = "Calendar", AutoSize = true, Margin = new Padding(0, 6, 4, 0) });
            top.Controls.Add(calendars);
            top.Controls.Add(new Label { Width = 20 });
            top.Controls.AddRange(new Control[] { previous, months, years, next });

            for (int column = 0; column < 7; column++)
            {
                days.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 7));
                dayCaptions[column] = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
                days.Controls.Add(dayCaptions[column], column, 0);
            }

            days.RowStyles.Add(new RowStyle(SizeType.Absolute, 22));
            for (int row = 0; row < 6; row++)
            {
                days.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / 6));
            }

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = new Label { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(1), Padding = new Padding(2) };
                cells[i].Click += OnCellClick;
                cells[i].DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
                days.Controls.Add(cells[i], i % 7, i / 7 + 1);
            }

            var calendarsButton = new Button { Text = "Calendars...", Width = 90 };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, calendarsButton, delete, edit, add });
            Controls.Add(days);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            calendars.SelectionChangeCommitted += (s, e) => presenter.ChangeCalendar(calendars.SelectedItem as Calendar);
            // The month and year shown, set by the user or the presenter, show that month's days.
            months.SelectedIndexChanged += (s, e) => { if (presenter != null && months.SelectedIndex >= 0) presenter.SetMonth(months.SelectedIndex + 1); };
            years.SelectedIndexChanged += (s, e) => { if (presenter != null && years.SelectedItem != null) presenter.SetYear((int)years.SelectedItem); };
            previous.Click += (s, e) => presenter.PreviousMonth();
            next.Click += (s, e) => presenter.NextMonth();
            add.Click += OnEdit;
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            calendarsButton.Click += OnCalendars;
            StartDayOfWeek = DayOfWeek.Sunday;
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public bool IsDeleteEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsPreviousEnabled
        {
            get { return previous.Enabled; }
            set { previous.Enabled = value; }
        }

        public bool IsNextEnabled
        {
            get { return next.Enabled; }
            set { next.Enabled = value; }
        }

        /// <summary>
        /// The first day of the week counted as the month calendar control counts it (0 Monday to
        /// 6 Sunday, -1 also Sunday).
        /// </summary>
        public DayOfWeek StartDayOfWeek
        {
            get { return startDayOfWeek; }
            set
            {
                startDayOfWeek = value;
                for (int column = 0; column < 7; column++)
                {
                    dayCaptions[column].Text = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(ColumnDay(column));
                }
            }
        }

        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value.Date;
                ShowSelection();
                if (presenter != null)
                {
                    presenter.ChangeSelectedDate(selectedDate);
                }
            }
        }

        public void AttachPresenter(PublicCalendarPresenter presenter)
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

        public void BeginUpdate()
        {
            days.SuspendLayout();
        }

        public void EndUpdate()
        {
            days.ResumeLayout();
        }

        public void SetupMonths()
        {
            months.Items.Clear();
            for (int month = 1; month <= 12; month++)
            {
                months.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
            }
        }

        public void SetYearRange(int startYear, int endYear)
        {
            years.Items.Clear();
            for (int year = startYear; year <= endYear; year++)
            {
                years.Items.Add(year);
            }
        }

        public void SetMonth(int month)
        {
            months.SelectedIndex = month - 1;
            firstShown = new DateTime(firstShown.Year, month, 1);
        }

        public void SetYear(int year)
        {
            years.SelectedItem = year;
            firstShown = new DateTime(year, firstShown.Month, 1);
        }

        public void ClearCalendarList()
        {
            calendars.Items.Clear();
        }

        public void AddCalendar(Calendar calender, bool isSelected)
        {
            calendars.Items.Add(calender);
            if (isSelected)
            {
                calendars.SelectedItem = calender;
            }
        }

        public void Clear()
        {
            ClearCalendarList();
            ClearCalendar();
        }

        public void ClearCalendar()
        {
            foreach (Label cell in cells)
            {
                cell.Text = string.Empty;
                cell.Tag = null;
                cell.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// Shows the day in its cell with its holiday's description, in the holiday colour when it is
        /// a public holiday.
        /// </summary>
        public void AddPublicDetail(DateTime date, string detail, PublicDayType dayType)
        {
            int offset = ((int)new DateTime(date.Year, date.Month, 1).DayOfWeek - (int)ColumnDay(0) + 7) % 7;
            Label cell = cells[offset + date.Day - 1];
            cell.Tag = date.Date;
            cell.Text = date.Day + Environment.NewLine + detail;
            bool isHoliday = dayType == PublicDayType.GeneralPublicHoliday || dayType == PublicDayType.LimitedPublicHoliday;
            cell.BackColor = isHoliday ? presenter.PublicHolidayColour : presenter.NormalDayColour;
            if (date.Date == selectedDate)
            {
                ShowSelection();
            }
        }

        private DayOfWeek ColumnDay(int column)
        {
            return (DayOfWeek)(((int)startDayOfWeek + 1 + column + 7) % 7);
        }

        private void ShowSelection()
        {
            foreach (Label cell in cells)
            {
                bool isSelected = cell.Tag is DateTime && (DateTime)cell.Tag == selectedDate;
                cell.BorderStyle = isSelected ? BorderStyle.Fixed3D : BorderStyle.FixedSingle;
                cell.ForeColor = isSelected ? SystemColors.HotTrack : SystemColors.ControlText;
            }
        }

        private void OnCellClick(object sender, EventArgs e)
        {
            var cell = (Label)sender;
            if (cell.Tag is DateTime)
            {
                SelectedDate = (DateTime)cell.Tag;
            }
        }

        /// <summary>
        /// A week that is finalised or sent to payroll is changed only when the user confirms.
        /// </summary>
        private bool MayChangeWeek()
        {
            return !presenter.IsWeekFinalisedOrSentToPayroll()
                || MessageBox.Show(this, "The week of " + selectedDate.ToLongDateString() + " is finalised or sent to payroll. Change its public holidays anyway?",
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        private void OnEdit(object sender, EventArgs e)
        {
            if (calendars.SelectedItem != null && MayChangeWeek())
            {
                presenter.EditDetails();
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            if (calendars.SelectedItem != null && MayChangeWeek()
                && MessageBox.Show(this, "Remove the public holiday of " + selectedDate.ToLongDateString() + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.ClearDetails();
            }
        }

        private void OnCalendars(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<CalendarEditorPresenter>())
            {
                editor.Display();
            }

            presenter.RefreshCalendars();
        }
    }
}

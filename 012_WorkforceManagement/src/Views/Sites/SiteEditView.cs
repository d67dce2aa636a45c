using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using WorkforceManagement.Presenters;

namespace WorkforceManagement.Views.Sites
{
    /// <summary>
    /// One site, new or existing: its name, the hour its day starts, its hours of operation and the
    /// days it works. A name another area of the site has, or hours out of range, are refused.
    /// </summary>
    public class SiteEditView : Form, ISiteEditView
    {
        private readonly TextBox description = new TextBox { Width = 260, MaxLength = 50 };
        private readonly ComboBox startHour = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
        private readonly List<DateTime> startHours = new List<DateTime>();
        private readonly NumericUpDown hoursOfOperation = new NumberBox { DecimalPlaces = 2, Maximum = 99, Increment = 0.5m, Width = 80 };
        private readonly Dictionary<DayOfWeek, CheckBox> days = new Dictionary<DayOfWeek, CheckBox>();
        private readonly Button ok = new Button { Text = "OK" };
        private SiteEditPresenter presenter;

        public SiteEditView()
        {
            Text = "Site";
            ClientSize = new Size(520, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var dayPanel = new FlowLayoutPanel { AutoSize = true };
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                days[day] = new CheckBox { Text = day.ToString().Substring(0, 3), AutoSize = true };
                dayPanel.Controls.Add(days[day]);
            }

            var grid = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
            AddRow(grid, "Description", description);
            AddRow(grid, "Start of day", startHour);
            AddRow(grid, "Hours of operation", hoursOfOperation);
            AddRow(grid, "Days of operation", dayPanel);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += OnOk;
        }

        private static void AddRow(TableLayoutPanel grid, string caption, Control control)
        {
            grid.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(control);
        }

        public bool IsEditEnabled
        {
            get { return ok.Enabled; }
            set
            {
                ok.Enabled = value;
                description.ReadOnly = !value;
                startHour.Enabled = value;
                hoursOfOperation.Enabled = value;
                foreach (CheckBox day in days.Values)
                {
                    day.Enabled = value;
                }
            }
        }

        public void AddValidStartOfDayHour(DateTime validDate, bool isSelected)
        {
            startHours.Add(validDate);
            startHour.Items.Add(validDate.ToString("HH:mm"));
            if (isSelected)
            {
                startHour.SelectedIndex = startHour.Items.Count - 1;
            }
        }

        public void AttachPresenter(SiteEditPresenter presenter)
        {
            this.presenter = presenter;
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public decimal HoursOfOperation
        {
            get { return hoursOfOperation.Value; }
            set { hoursOfOperation.Value = Math.Min(hoursOfOperation.Maximum, Math.Max(hoursOfOperation.Minimum, value)); }
        }

        public bool IsWorkingOnDayOfWeek(DayOfWeek dayOfWeek)
        {
            return days[dayOfWeek].Checked;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void SetWorkingOnDayOfWeek(DayOfWeek dayOfWeek, bool isWorking)
        {
            days[dayOfWeek].Checked = isWorking;
        }

        public int StartHour
        {
            get { return startHour.SelectedIndex < 0 ? 0 : startHours[startHour.SelectedIndex].Hour; }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private void OnOk(object sender, EventArgs e)
        {
            string message = null;
            if (presenter != null && presenter.IsExistingArea())
            {
                message = "An area named '" + description.Text + "' already exists in this site.";
            }
            else if (presenter != null && !presenter.IsValidHoursOfOperation())
            {
                message = string.Format("The hours of operation must be between {0} and {1}.", Area.MinWorkingHours, Area.MaxWorkingHours);
            }

            if (message != null)
            {
                MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult = DialogResult.OK;
        }
    }
}

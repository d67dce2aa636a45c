using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Sites
{
    /// <summary>
    /// One cost centre, new or existing: its name and abbreviation, whether it is active, the hour
    /// its day starts within the site's day, its hours and the days it works (of those the site
    /// works), and the employee types that may work in it.
    /// </summary>
    public class CostCenterEditView : Form, ICostCenterEditView
    {
        private readonly TextBox abbreviation = new TextBox { Width = 80, MaxLength = 6 };
        private readonly TextBox description = new TextBox { Width = 260, MaxLength = 50 };
        private readonly CheckBox isActive = new CheckBox { Text = "Active", AutoSize = true };
        private readonly ComboBox startHour = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
        private readonly List<DateTime> startHours = new List<DateTime>();
        private readonly Label siteDayEnds = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly NumericUpDown hoursOfOperation = new NumberBox { DecimalPlaces = 2, Maximum = 99, Increment = 0.5m, Width = 80 };
        private readonly Dictionary<DayOfWeek, CheckBox> days = new Dictionary<DayOfWeek, CheckBox>();
        private readonly Dictionary<DayOfWeek, bool> canWork = new Dictionary<DayOfWeek, bool>();
        private readonly CheckBox isSpecificEmployeeType = new CheckBox { Text = "Only these employee types", AutoSize = true };
        private readonly CheckedListBox employeeTypes = new CheckedListBox { Width = 260, Height = 110, CheckOnClick = true };
        private readonly Button ok = new Button { Text = "OK" };
        private DateTime maximumEndOperationalTime;
        private CostCenterEditPresenter presenter;

        public CostCenterEditView()
        {
            Text = "Cost Centre";
            ClientSize = new Size(520, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var dayPanel = new FlowLayoutPanel { AutoSize = true };
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                days[day] = new CheckBox { Text = day.ToString().Substring(0, 3), AutoSize = true };
                canWork[day] = true;
                dayPanel.Controls.Add(days[day]);
            }

            var startPanel = new FlowLayoutPanel { AutoSize = true };
            startPanel.Controls.Add(startHour);
            startPanel.Controls.Add(siteDayEnds);

            var grid = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
            AddRow(grid, "Description", description);
            AddRow(grid, "Abbreviation", abbreviation);
            AddRow(grid, string.Empty, isActive);
            AddRow(grid, "Start of day", startPanel);
            AddRow(grid, "Hours of operation", hoursOfOperation);
            AddRow(grid, "Days of operation", dayPanel);
            AddRow(grid, "Employee types", isSpecificEmployeeType);
            AddRow(grid, string.Empty, employeeTypes);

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
                abbreviation.ReadOnly = !value;
                description.ReadOnly = !value;
                isActive.Enabled = value;
                startHour.Enabled = value;
                hoursOfOperation.Enabled = value;
                isSpecificEmployeeType.Enabled = value;
                employeeTypes.Enabled = value;
                foreach (DayOfWeek day in days.Keys)
                {
                    days[day].Enabled = value && canWork[day];
                }
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public string Abbreviation
        {
            get { return abbreviation.Text; }
            set { abbreviation.Text = value; }
        }

        public void AddEmployeeType(EmployeeType employeeType, bool isSelected)
        {
            employeeTypes.Items.Add(employeeType, isSelected);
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

        public void AttachPresenter(CostCenterEditPresenter presenter)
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

        public bool IsActive
        {
            get { return isActive.Checked; }
            set { isActive.Checked = value; }
        }

        public bool IsSpecificEmployeeType
        {
            get { return isSpecificEmployeeType.Checked; }
            set { isSpecificEmployeeType.Checked = value; }
        }

        public bool IsWorkingOnDayOfWeek(DayOfWeek dayOfWeek)
        {
            return days[dayOfWeek].Checked;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public Collection<EmployeeType> SelectedEmployeeTypes
        {
            get
            {
                var selected = new Collection<EmployeeType>();
                foreach (EmployeeType employeeType in employeeTypes.CheckedItems)
                {
                    selected.Add(employeeType);
                }

                return selected;
            }
        }

        public void SetCanWorkOnDayOfWeek(DayOfWeek dayOfWeek, bool canWork)
        {
            this.canWork[dayOfWeek] = canWork;
            days[dayOfWeek].Enabled = canWork && ok.Enabled;
        }

        public void SetWorkingOnDayOfWeek(DayOfWeek dayOfWeek, bool isWorking)
        {
            days[dayOfWeek].Checked = isWorking;
        }

        public int StartHour
        {
            get { return startHour.SelectedIndex < 0 ? 0 : startHours[startHour.SelectedIndex].Hour; }
        }

        public DateTime MaximumEndOperationalTime
        {
            get { return maximumEndOperationalTime; }
            set
            {
                maximumEndOperationalTime = value;
                siteDayEnds.Text = "the site's day ends at " + value.ToString("HH:mm");
            }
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

using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.EmployeeWeeklyHours;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.EmployeeWeeklyHours
{
    /// <summary>
    /// The employees' hours over the roster cycle ending on the week shown: rostered, leave, the hours
    /// they are to work and prefer, and those worked; a variance from the hours to be worked, and
    /// rostered hours other than those preferred, are highlighted.
    /// </summary>
    public class EmployeeWeeklyHoursView : Form, IEmployeeWeeklyHoursView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Label cycle = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0) };
        private EmployeeWeeklyHoursPresenter presenter;

        public EmployeeWeeklyHoursView()
        {
            Text = "Employee Weekly Hours";
            ClientSize = new Size(860, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            HighlightColour = Color.Silver;

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(list);
            Controls.Add(cycle);
            Controls.Add(buttons);
            CancelButton = close;
            SetupGrid();
        }

        public Color HighlightColour { get; set; }

        public void AttachPresenter(EmployeeWeeklyHoursPresenter presenter)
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
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void SetupGrid()
        {
            if (list.Columns.Count == 0)
            {
                list.Columns.Add("Employee", 180);
                list.Columns.Add("Work type", 90);
                list.Columns.Add("Rostered", 70, HorizontalAlignment.Right);
                list.Columns.Add("Leave", 60, HorizontalAlignment.Right);
                list.Columns.Add("Total", 60, HorizontalAlignment.Right);
                list.Columns.Add("To be worked", 85, HorizontalAlignment.Right);
                list.Columns.Add("Variance", 70, HorizontalAlignment.Right);
                list.Columns.Add("Preferred", 70, HorizontalAlignment.Right);
                list.Columns.Add("Actual", 60, HorizontalAlignment.Right);
            }
        }

        public void Clear()
        {
            ClearPayroll();
            cycle.Text = string.Empty;
        }

        public void ClearPayroll()
        {
            list.Items.Clear();
        }

        public void SetCycleEnding(DateTime endDate, RosterCycle cycle)
        {
            this.cycle.Text = string.Format(CultureInfo.CurrentCulture, "{0} ending {1:D}", cycle.GetStringValue(), endDate);
        }

        public void AddWeeklyHours(EmployeeWeeklyHoursRecord record)
        {
            var row = new ListViewItem(record.EmployeeName) { UseItemStyleForSubItems = false };
            row.SubItems.Add(Describe(record.WorkType));
            row.SubItems.Add(Hours(record.ScheduledHours));
            row.SubItems.Add(Hours(record.LeaveHours));
            row.SubItems.Add(Hours(record.TotalScheduledHours));
            row.SubItems.Add(Hours(record.HoursToBeWorked));
            var variance = row.SubItems.Add(Hours(record.ScheduledVariance));
            var preferred = row.SubItems.Add(Hours(record.PreferredHours));
            row.SubItems.Add(Hours(record.ActualHours));
            if (record.ScheduledVariance != 0)
            {
                variance.BackColor = HighlightColour;
            }

            if (record.PreferredHours != 0 && record.PreferredHours != record.TotalScheduledHours)
            {
                preferred.BackColor = HighlightColour;
            }

            list.Items.Add(row);
        }

        private static string Describe(WorkTypeCode workType)
        {
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(WorkTypeCode).GetField(workType.ToString()), typeof(DescriptionAttribute));
            return description == null ? workType.ToString() : description.Description;
        }

        private static string Hours(decimal hours)
        {
            return hours.ToString("0.00", CultureInfo.CurrentCulture);
        }
    }
}

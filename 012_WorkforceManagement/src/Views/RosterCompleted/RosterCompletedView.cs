using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.RosterCompleted;

namespace WorkforceManagement.Views.RosterCompleted
{
    /// <summary>
    /// A completed roster: its shifts as worked with their wages, the week's revenue and wage cost
    /// against the target, and Reactivate, which puts the roster back to being worked.
    /// </summary>
    public class RosterCompletedView : Form, IRosterCompletedView
    {
        private readonly Label roster = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label area = new Label { AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
        private readonly Label weekending = new Label { AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
        private readonly Label target = new Label { AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
        private readonly Label revenue = new Label { AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
        private readonly Label wageCost = new Label { AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
        private readonly Label wageCostPercent = new Label { AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private string rosterDescription;
        private string areaDescription;
        private DateTime weekendingDate;
        private decimal targetDollar;
        private decimal revenueAmount;
        private decimal wageCostDollar;
        private decimal wageCostPct;
        private RosterCompletedPresenter presenter;

        public RosterCompletedView()
        {
            Text = "Completed Roster";
            ClientSize = new Size(960, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var header = new TableLayoutPanel { Dock = DockStyle.Top, Height = 62, ColumnCount = 8, Padding = new Padding(8, 6, 8, 0) };
            header.Controls.Add(roster, 0, 0);
            header.SetColumnSpan(roster, 2);
            header.Controls.Add(Caption("Area"), 2, 0);
            header.Controls.Add(area, 3, 0);
            header.Controls.Add(Caption("Week ending"), 4, 0);
            header.Controls.Add(weekending, 5, 0);
            header.Controls.Add(Caption("Target"), 0, 1);
            header.Controls.Add(target, 1, 1);
            header.Controls.Add(Caption("Revenue"), 2, 1);
            header.Controls.Add(revenue, 3, 1);
            header.Controls.Add(Caption("Wage cost"), 4, 1);
            header.Controls.Add(wageCost, 5, 1);
            header.Controls.Add(Caption("Wage cost %"), 6, 1);
            header.Controls.Add(wageCostPercent, 7, 1);

            list.Columns.Add("Day", 80);
            list.Columns.Add("Employee", 150);
            list.Columns.Add("Wage category", 130);
            list.Columns.Add("Classification", 90);
            list.Columns.Add("Start", 55);
            list.Columns.Add("End", 55);
            list.Columns.Add("Break (min)", 75);
            list.Columns.Add("Hours", 55, HorizontalAlignment.Right);
            list.Columns.Add("Base rate", 70, HorizontalAlignment.Right);
            list.Columns.Add("Wages", 80, HorizontalAlignment.Right);
            list.Columns.Add("Approved", 65);

            var reactivate = new Button { Text = "Reactivate", Width = 90 };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, reactivate });
            Controls.Add(list);
            Controls.Add(header);
            Controls.Add(buttons);
            CancelButton = close;

            reactivate.Click += (s, e) => presenter.Reactivate();
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true };
        }

        public void AttachPresenter(RosterCompletedPresenter presenter)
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

        /// <summary>
        /// Closes the screen after the roster was reactivated.
        /// </summary>
        public void CloseView()
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string title)
        {
            MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void AddRecord(RosterCompletedRecord record)
        {
            var row = new ListViewItem(record.DayofWeek.ToString());
            row.SubItems.Add(record.Employee);
            row.SubItems.Add(record.WageCategory);
            row.SubItems.Add(record.Classification);
            row.SubItems.Add(record.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture));
            row.SubItems.Add(record.EndTime.ToString("HH:mm", CultureInfo.CurrentCulture));
            row.SubItems.Add(record.BreakMinutes.ToString(CultureInfo.CurrentCulture));
            row.SubItems.Add(record.HoursWorked.ToString("0.00", CultureInfo.CurrentCulture));
            row.SubItems.Add(record.HourlyBaseRate.ToString("C", CultureInfo.CurrentCulture));
            row.SubItems.Add(record.WageAmountTotal.ToString("C", CultureInfo.CurrentCulture));
            row.SubItems.Add(record.IsApproved ? "Yes" : "No");
            list.Items.Add(row);
        }

        public string RosterDescription
        {
            get { return rosterDescription; }
            set { rosterDescription = value; roster.Text = value; }
        }

        public string AreaDescription
        {
            get { return areaDescription; }
            set { areaDescription = value; area.Text = value; }
        }

        public DateTime Weekending
        {
            get { return weekendingDate; }
            set { weekendingDate = value; weekending.Text = value.ToShortDateString(); }
        }

        public decimal TargetDollar
        {
            get { return targetDollar; }
            set { targetDollar = value; target.Text = value.ToString("C", CultureInfo.CurrentCulture); }
        }

        public decimal Revenue
        {
            get { return revenueAmount; }
            set { revenueAmount = value; revenue.Text = value.ToString("C", CultureInfo.CurrentCulture); }
        }

        public decimal WageCostDollar
        {
            get { return wageCostDollar; }
            set { wageCostDollar = value; wageCost.Text = value.ToString("C", CultureInfo.CurrentCulture); }
        }

        public decimal WageCostPercent
        {
            get { return wageCostPct; }
            set { wageCostPct = value; wageCostPercent.Text = value.ToString("P1", CultureInfo.CurrentCulture); }
        }
    }
}

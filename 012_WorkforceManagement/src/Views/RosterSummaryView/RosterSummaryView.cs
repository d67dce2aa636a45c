using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.RosterSummaryView
{
    /// <summary>
    /// The summary of a site's week: the state of its rosters and of the week's payroll, its active
    /// areas and the group's active employees, with the roster cycle and the number of weeks that
    /// the summary covers. The form over which it opens is its Parent (its owner).
    /// </summary>
    public class RosterSummaryView : Form, IRosterSummaryView
    {
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly Button previous = new Button { Text = "<", Width = 30 };
        private readonly Label weekending = new Label { AutoSize = true, Margin = new Padding(6, 8, 6, 0) };
        private readonly Button next = new Button { Text = ">", Width = 30 };
        private readonly Label cycle = new Label { AutoSize = true };
        private readonly Label weeks = new Label { AutoSize = true };
        private readonly Label status = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label areaCount = new Label { AutoSize = true };
        private readonly Label employeeCount = new Label { AutoSize = true };
        private int activeAreaCount;
        private int activeEmployeeCount;
        private string weeklyStatus;
        private RosterSummary summary;
        private bool filling;
        private RosterSummaryPresenter presenter;

        public RosterSummaryView()
        {
            Text = "Roster Summary";
            ClientSize = new Size(560, 220);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.AddRange(new Control[] { Caption("Site"), sites, Caption("Week ending"), previous, weekending, next });

            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
            grid.Controls.AddRange(new Control[]
            {
                Caption("Status"), status,
                Caption("Roster cycle"), cycle,
                Caption("Weeks"), weeks,
                Caption("Active areas"), areaCount,
                Caption("Active employees"), employeeCount
            });

            var refresh = new Button { Text = "Refresh" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, refresh });
            Controls.Add(grid);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectedIndexChanged += (s, e) => { if (!filling) presenter.ChangeSite(sites.SelectedItem as Area); };
            previous.Click += (s, e) => presenter.ChangeWeekending(presenter.Weekending.AddDays(-7));
            next.Click += (s, e) => presenter.ChangeWeekending(presenter.Weekending.AddDays(7));
            refresh.Click += (s, e) => presenter.Refresh();
            FormClosed += (s, e) => { if (presenter != null) presenter.Close(); };
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(3, 6, 12, 0) };
        }

        public void AttachPresenter(RosterSummaryPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        object IRosterSummaryView.Parent
        {
            get { return Owner; }
            set { Owner = value as Form; }
        }

        public void BeginUpdate()
        {
            filling = true;
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout();
            filling = false;
        }

        public void Clear()
        {
            sites.Items.Clear();
            summary = null;
        }

        /// <summary>
        /// The week ending shown and the weeks of the roster cycle that the summary covers.
        /// </summary>
        public void Setup(DateTime weekending, RosterCycle rosterCycle, int numberOfWeeks)
        {
            this.weekending.Text = weekending.ToShortDateString();
            cycle.Text = StringUtilities.GetStringValue(rosterCycle);
            weeks.Text = numberOfWeeks.ToString(CultureInfo.CurrentCulture);
        }

        public void AddSite(Area area, bool isSelected)
        {
            sites.Items.Add(area);
            if (isSelected)
            {
                sites.SelectedItem = area;
            }
        }

        /// <summary>
        /// The site's summary; RosterSummary holds no figures, so it is kept and nothing more is shown.
        /// </summary>
        public void AddRosterSummary(RosterSummary summary)
        {
            this.summary = summary;
        }

        public int ActiveAreaCount
        {
            get { return activeAreaCount; }
            set { activeAreaCount = value; areaCount.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int ActiveEmployeeCount
        {
            get { return activeEmployeeCount; }
            set { activeEmployeeCount = value; employeeCount.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public string WeeklyStatus
        {
            get { return weeklyStatus; }
            set { weeklyStatus = value; status.Text = value; }
        }
    }
}

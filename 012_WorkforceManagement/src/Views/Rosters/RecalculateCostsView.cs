using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// Recalculates and saves the costs of the group's rosters for each week (roster cycle) given,
    /// the scheduled costs and then the actual ones, showing each week as it is done.
    /// </summary>
    public class RecalculateCostsView : Form, IRecalculateCostsView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
        private readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Top, Height = 20 };
        private readonly Button close = new Button { Text = "Close", DialogResult = DialogResult.OK, Enabled = false };
        private SecurityUser user;
        private Guid groupId;

        public RecalculateCostsView()
        {
            Text = "Recalculate Costs";
            ClientSize = new Size(460, 260);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            list.Columns.Add("Week ending", 120);
            list.Columns.Add("Costs", 100);
            list.Columns.Add("", 220);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(list);
            Controls.Add(progress);
            Controls.Add(buttons);
            AcceptButton = close;

            Shown += (s, e) => Recalculate();
            FormClosing += (s, e) => e.Cancel = !close.Enabled;
        }

        public void Display(SecurityUser user, Guid groupId, IEnumerable<DateTime> scheduledList, IEnumerable<DateTime> actualList)
        {
            this.user = user;
            this.groupId = groupId;
            list.Items.Clear();
            foreach (DateTime weekending in scheduledList)
            {
                AddWeek(weekending, CostType.Scheduled, "Scheduled");
            }

            foreach (DateTime weekending in actualList)
            {
                AddWeek(weekending, CostType.Actual, "Actual");
            }

            close.Enabled = false;
            ShowDialog();
        }

        private void AddWeek(DateTime weekending, CostType costType, string costs)
        {
            var row = new ListViewItem(weekending.ToShortDateString()) { Tag = new KeyValuePair<DateTime, CostType>(weekending, costType) };
            row.SubItems.Add(costs);
            row.SubItems.Add("Waiting");
            list.Items.Add(row);
        }

        private void Recalculate()
        {
            var calculator = IoC.Resolve<IRosterCalculator>();
            progress.Maximum = Math.Max(1, list.Items.Count);
            progress.Value = 0;
            Cursor = Cursors.WaitCursor;
            try
            {
                foreach (ListViewItem row in list.Items)
                {
                    row.SubItems[2].Text = "Calculating...";
                    Refresh();
                    var week = (KeyValuePair<DateTime, CostType>)row.Tag;
                    PayrollContainer container = calculator.CalculateContainer(user.Id, week.Key, groupId, week.Value);
                    calculator.RecalculateCosts(container);
                    row.SubItems[2].Text = string.Format("Recalculated: {0:c}", container.Employees.SelectMany(o => o.PayrollDates).SelectMany(o => o.Summary).SelectMany(o => o.Payroll).Sum(o => o.PayItemAmount));
                    progress.Value++;
                }
            }
            finally
            {
                Cursor = Cursors.Default;
                close.Enabled = true;
            }
        }
    }
}

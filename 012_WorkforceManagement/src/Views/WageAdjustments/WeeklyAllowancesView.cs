using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageAdjustments
{
    /// <summary>
    /// The first page of the wage adjustments: the weekly allowances and deductions and the manual
    /// salary adjustments to choose the adjustment from.
    /// </summary>
    public class WeeklyAllowancesView : Form, IWeeklyAllowancesView
    {
        private readonly Label description = new Label { Dock = DockStyle.Top, Height = 24, Text = "Choose the allowance, deduction or salary adjustment to add." };
        private readonly ListView penalties = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button next = new Button { Text = "Next >", Enabled = false };
        private WageAdjustmentsPresenter presenter;

        public WeeklyAllowancesView()
        {
            Text = "Wage Adjustments";
            ClientSize = new Size(520, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            penalties.Columns.Add("Adjustment", 250);
            penalties.Columns.Add("Kind", 130);
            penalties.Columns.Add("Amount", 90, HorizontalAlignment.Right);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, next });
            Controls.Add(penalties);
            Controls.Add(description);
            Controls.Add(buttons);
            CancelButton = cancel;
            AcceptButton = next;

            penalties.SelectedIndexChanged += (s, e) =>
            {
                next.Enabled = penalties.SelectedItems.Count != 0;
                if (next.Enabled)
                {
                    presenter.ChangeSelectedWeeklyAllowance((Penalty)penalties.SelectedItems[0].Tag);
                }
            };
            penalties.DoubleClick += (s, e) => { if (next.Enabled) DialogResult = DialogResult.OK; };
            next.Click += (s, e) => DialogResult = DialogResult.OK;
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public void AttachPresenter(WageAdjustmentsPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void AddPenalty(Penalty penalty)
        {
            var row = new ListViewItem(penalty.Description) { Tag = penalty };
            row.SubItems.Add(penalty.PenaltyType.Classification == PenaltyClassification.Miscellaneous
                ? "Salary adjustment"
                : penalty.IsDeduction ? "Weekly deduction" : "Weekly allowance");
            row.SubItems.Add(penalty.PenaltyType.Classification == PenaltyClassification.Miscellaneous
                ? string.Empty
                : penalty.Field2.ToString("0.00", CultureInfo.CurrentCulture));
            penalties.Items.Add(row);
        }

        public void SortGrid()
        {
            penalties.Sorting = SortOrder.Ascending;
            penalties.Sort();
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

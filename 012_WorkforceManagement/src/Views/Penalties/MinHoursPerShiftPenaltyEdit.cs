using System;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a minimum hours per shift penalty, part of the penalty editor: the minimum
    /// hours paid for the first and for each later engagement of a day, and whether they are paid
    /// as leave on a public holiday.
    /// </summary>
    public class MinHoursPerShiftPenaltyEdit : UserControl, IMinHoursPerShiftPenaltyEdit
    {
        private readonly NumericUpDown firstEngagement = PenaltyEditView.Hours(24);
        private readonly NumericUpDown subsequentEngagement = PenaltyEditView.Hours(24);
        private readonly CheckBox paidAsLeaveOnPublicHoliday = new CheckBox { Text = "Paid as leave on a public holiday", AutoSize = true };
        private bool updating;

        public MinHoursPerShiftPenaltyEdit()
        {
            Text = "Minimum hours per shift";
            var grid = PenaltyEditView.Grid(2);
            PenaltyEditView.Row(grid, "Minimum hours of the first engagement", firstEngagement);
            PenaltyEditView.Row(grid, "Minimum hours of each later engagement", subsequentEngagement);
            PenaltyEditView.Row(grid, string.Empty, paidAsLeaveOnPublicHoliday);
            Controls.Add(grid);

            firstEngagement.ValueChanged += (s, e) => Call(p => p.SetHoursInFirstEngagement((double)firstEngagement.Value));
            subsequentEngagement.ValueChanged += (s, e) => Call(p => p.SetHoursInSubsequentEngagement((double)subsequentEngagement.Value));
            paidAsLeaveOnPublicHoliday.CheckedChanged += (s, e) => Call(p => p.SetIsPaidasLeaveOnPublicHoliday(paidAsLeaveOnPublicHoliday.Checked));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public void Clear()
        {
            MinimumHoursInFirstEngagement = MinimumHoursInSubsequentEngagement = 0;
            IsPaidAsLeaveOnPublicHoliday = false;
        }

        public bool IsPaidAsLeaveOnPublicHoliday
        {
            get { return paidAsLeaveOnPublicHoliday.Checked; }
            set { Quietly(() => paidAsLeaveOnPublicHoliday.Checked = value); }
        }

        public double MinimumHoursInFirstEngagement
        {
            get { return (double)firstEngagement.Value; }
            set { Quietly(() => PenaltyEditView.Show(firstEngagement, value)); }
        }

        public double MinimumHoursInSubsequentEngagement
        {
            get { return (double)subsequentEngagement.Value; }
            set { Quietly(() => PenaltyEditView.Show(subsequentEngagement, value)); }
        }

        public void Print()
        {
            PenaltyEditView.Print(this);
        }

        private void Call(Action<PenaltyEditPresenter> change)
        {
            if (!updating && Presenter != null)
            {
                change(Presenter);
            }
        }

        private void Quietly(Action change)
        {
            bool was = updating;
            updating = true;
            try
            {
                change();
            }
            finally
            {
                updating = was;
            }
        }
    }
}

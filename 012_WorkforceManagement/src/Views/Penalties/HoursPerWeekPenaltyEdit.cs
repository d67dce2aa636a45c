using System;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of an hours per week penalty, part of the penalty editor: two contiguous
    /// ranges of weekly hours, each with its loading.
    /// </summary>
    public class HoursPerWeekPenaltyEdit : UserControl, IHoursPerWeekPenaltyEdit
    {
        private readonly NumericUpDown[] hoursFrom = new NumberBox[2];
        private readonly NumericUpDown[] hoursTo = new NumberBox[2];
        private readonly NumericUpDown[] loading = new NumberBox[2];
        private bool updating;

        public HoursPerWeekPenaltyEdit()
        {
            Text = "Hours per week";
            var grid = PenaltyEditView.Grid(4);
            PenaltyEditView.Row(grid, string.Empty, new Label { Text = "Hours from", AutoSize = true }, new Label { Text = "Hours to", AutoSize = true }, new Label { Text = "Loading", AutoSize = true });
            for (int i = 0; i < 2; i++)
            {
                int period = i + 1;
                NumericUpDown from = hoursFrom[i] = PenaltyEditView.Hours(999);
                NumericUpDown to = hoursTo[i] = PenaltyEditView.Hours(999);
                NumericUpDown rate = loading[i] = PenaltyEditView.Amount();
                PenaltyEditView.Row(grid, "Range " + period, from, to, rate);
                from.ValueChanged += (s, e) => Call(p => p.SetHoursPerWeekStart(period, (double)from.Value));
                to.ValueChanged += (s, e) => Call(p => p.SetHoursPerWeekEnd(period, (double)to.Value));
                rate.ValueChanged += (s, e) => Call(p => p.SetHoursPerWeekLoading(period, (double)rate.Value));
            }

            Controls.Add(grid);
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public void Clear()
        {
            Range1 = new HoursPerWeekRange();
            Range2 = new HoursPerWeekRange();
        }

        public void Print()
        {
            PenaltyEditView.Print(this);
        }

        public HoursPerWeekRange Range1
        {
            set { SetRange(0, value); }
        }

        public HoursPerWeekRange Range2
        {
            set { SetRange(1, value); }
        }

        private void SetRange(int index, HoursPerWeekRange range)
        {
            Quietly(() =>
            {
                PenaltyEditView.Show(hoursFrom[index], range.HoursFrom);
                PenaltyEditView.Show(hoursTo[index], range.HoursTo);
                PenaltyEditView.Show(loading[index], range.Loading);
            });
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

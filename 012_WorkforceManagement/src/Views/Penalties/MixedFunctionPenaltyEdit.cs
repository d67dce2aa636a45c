using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a mixed function penalty, part of the penalty editor: the period whose
    /// hours at the higher rate decide the allowance, and the hours after which it is paid.
    /// </summary>
    public class MixedFunctionPenaltyEdit : UserControl, IMixedFunctionPenaltyEdit
    {
        private readonly ComboBox periodForAllowance = PenaltyEditView.Choices(new Dictionary<PeriodForAllowance, string>
        {
            { PeriodForAllowance.HoursPerDayAtHigherRate, "Hours per day at the higher rate" },
            { PeriodForAllowance.HoursPerWeekAtHigherRate, "Hours per week at the higher rate" }
        });
        private readonly NumericUpDown afterAllowancePeriod = PenaltyEditView.Hours(168);
        private bool updating;

        public MixedFunctionPenaltyEdit()
        {
            Text = "Mixed function";
            var grid = PenaltyEditView.Grid(2);
            PenaltyEditView.Row(grid, "Period", periodForAllowance);
            PenaltyEditView.Row(grid, "Paid after hours", afterAllowancePeriod);
            Controls.Add(grid);

            periodForAllowance.SelectedIndexChanged += (s, e) => Call(p => p.SetPeriodForAllowance(PenaltyEditView.Selected<PeriodForAllowance>(periodForAllowance)));
            afterAllowancePeriod.ValueChanged += (s, e) => Call(p => p.SetAfterAllowancePeriod((double)afterAllowancePeriod.Value));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public double AfterAllowancePeriod
        {
            set { Quietly(() => PenaltyEditView.Show(afterAllowancePeriod, value)); }
        }

        public void Clear()
        {
            Quietly(() =>
            {
                periodForAllowance.SelectedIndex = -1;
                afterAllowancePeriod.Value = 0;
            });
        }

        public PeriodForAllowance PeriodForAllowance
        {
            set { Quietly(() => PenaltyEditView.Select(periodForAllowance, value)); }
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

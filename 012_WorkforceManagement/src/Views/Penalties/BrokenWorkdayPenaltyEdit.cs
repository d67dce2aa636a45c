using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a broken workday penalty, part of the penalty editor: how the hours are
    /// measured, three ranges of hours each with its allowance per day, and whether the allowance
    /// is a percentage of the base salary.
    /// </summary>
    public class BrokenWorkdayPenaltyEdit : UserControl, IBrokenWorkdayPenaltyEdit
    {
        private readonly ComboBox calculationMethod = PenaltyEditView.Choices(new Dictionary<BrokeWorkdayMethod, string>
        {
            { BrokeWorkdayMethod.WithinRangeOfHours, "Hours worked within the range" },
            { BrokeWorkdayMethod.AboveStandardRange, "Hours above the standard range" },
            { BrokeWorkdayMethod.TimeBetweenPeriodOfWork, "Time between periods of work" }
        });
        private readonly NumericUpDown[] hoursFrom = new NumberBox[3];
        private readonly NumericUpDown[] hoursTo = new NumberBox[3];
        private readonly NumericUpDown[] allowancePerDay = new NumberBox[3];
        private readonly PenaltyBrokenWorkDay[] ranges = { new PenaltyBrokenWorkDay(), new PenaltyBrokenWorkDay(), new PenaltyBrokenWorkDay() };
        private readonly CheckBox percentageOfBaseSalary = new CheckBox { Text = "The allowance is a percentage of the base salary", AutoSize = true };
        private bool updating;

        public BrokenWorkdayPenaltyEdit()
        {
            Text = "Broken workday";
            var grid = PenaltyEditView.Grid(4);
            PenaltyEditView.Row(grid, "Calculated by", calculationMethod);
            PenaltyEditView.Row(grid, string.Empty, new Label { Text = "Hours from", AutoSize = true }, new Label { Text = "Hours to", AutoSize = true }, new Label { Text = "Allowance per day", AutoSize = true });
            for (int i = 0; i < 3; i++)
            {
                int period = i + 1;
                NumericUpDown from = hoursFrom[i] = PenaltyEditView.Hours(24);
                NumericUpDown to = hoursTo[i] = PenaltyEditView.Hours(24);
                NumericUpDown allowance = allowancePerDay[i] = PenaltyEditView.Amount();
                PenaltyEditView.Row(grid, "Range " + period, from, to, allowance);
                from.ValueChanged += (s, e) => Call(p => p.SetHoursFrom(period, (double)from.Value));
                to.ValueChanged += (s, e) => Call(p => p.SetHoursTo(period, (double)to.Value));
                allowance.ValueChanged += (s, e) => Call(p => p.SetAllowancePerDay(period, (double)allowance.Value));
            }

            PenaltyEditView.Row(grid, string.Empty, percentageOfBaseSalary);
            Controls.Add(grid);

            calculationMethod.SelectedIndexChanged += (s, e) => Call(p => p.SetCalulcationMethod(PenaltyEditView.Selected<BrokeWorkdayMethod>(calculationMethod)));
            percentageOfBaseSalary.CheckedChanged += (s, e) => Call(p => p.SetIsPercentageOfBaseSalary(percentageOfBaseSalary.Checked));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public PenaltyBrokenWorkDay Broken1
        {
            get { return ranges[0]; }
            set { SetRange(0, value); }
        }

        public PenaltyBrokenWorkDay Broken2
        {
            get { return ranges[1]; }
            set { SetRange(1, value); }
        }

        public PenaltyBrokenWorkDay Broken3
        {
            get { return ranges[2]; }
            set { SetRange(2, value); }
        }

        public void Clear()
        {
            for (int i = 0; i < 3; i++)
            {
                SetRange(i, new PenaltyBrokenWorkDay());
            }

            Quietly(() =>
            {
                calculationMethod.SelectedIndex = -1;
                percentageOfBaseSalary.Checked = false;
            });
        }

        public bool IsPercentageOfBaseSalary
        {
            get { return percentageOfBaseSalary.Checked; }
            set { Quietly(() => percentageOfBaseSalary.Checked = value); }
        }

        public BrokeWorkdayMethod CalculationMethod
        {
            get { return PenaltyEditView.Selected<BrokeWorkdayMethod>(calculationMethod); }
            set { Quietly(() => PenaltyEditView.Select(calculationMethod, value)); }
        }

        public void Print()
        {
            PenaltyEditView.Print(this);
        }

        private void SetRange(int index, PenaltyBrokenWorkDay range)
        {
            ranges[index] = range;
            Quietly(() =>
            {
                PenaltyEditView.Show(hoursFrom[index], range.HoursFrom);
                PenaltyEditView.Show(hoursTo[index], range.HoursTo);
                PenaltyEditView.Show(allowancePerDay[index], range.AllowancePerDay);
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

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a break time penalty, part of the penalty editor: the hours worked without
    /// a break after which it applies, what it is paid for and what it is based on.
    /// </summary>
    public class BreakTimePenaltyEdit : UserControl, IBreakTimePenaltyEdit
    {
        private readonly NumericUpDown appliesAfterHours = PenaltyEditView.Hours(24);
        private readonly NumericUpDown forValue = PenaltyEditView.Number(0, 9999, 2, 1);
        private readonly ComboBox forMethod = PenaltyEditView.Choices(new Dictionary<BreakTimeForMethod, string>
        {
            { BreakTimeForMethod.Minutes, "Minutes" },
            { BreakTimeForMethod.TimeUntilBreakStartsOrEndOfShift, "Time until the break starts or the shift ends" }
        });
        private readonly NumericUpDown basedOn = PenaltyEditView.Amount();
        private readonly ComboBox basedOnMethod = PenaltyEditView.Choices(new Dictionary<BreakTimeBasedOnMethod, string>
        {
            { BreakTimeBasedOnMethod.DollarPerHourOfPartTherof, "Dollars per hour or part thereof" },
            { BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof, "Percent of the base hourly rate per hour or part thereof" },
            { BreakTimeBasedOnMethod.FixedAmount, "Fixed amount" }
        });
        private bool updating;

        public BreakTimePenaltyEdit()
        {
            Text = "Break time";
            var grid = PenaltyEditView.Grid(3);
            PenaltyEditView.Row(grid, "Applies after hours worked without a break", appliesAfterHours);
            PenaltyEditView.Row(grid, "For", forValue, forMethod);
            PenaltyEditView.Row(grid, "Based on", basedOn, basedOnMethod);
            Controls.Add(grid);

            appliesAfterHours.ValueChanged += (s, e) => Call(p => p.SetBreakTimeAllowanceAppliesAfter((double)appliesAfterHours.Value));
            forValue.ValueChanged += (s, e) => Call(p => p.SetForValue((double)forValue.Value));
            forMethod.SelectedIndexChanged += (s, e) => Call(p => p.SetForMethod(PenaltyEditView.Selected<BreakTimeForMethod>(forMethod)));
            basedOn.ValueChanged += (s, e) => Call(p => p.SetBasedOnValue((double)basedOn.Value));
            basedOnMethod.SelectedIndexChanged += (s, e) => Call(p => p.SetBasedOn(PenaltyEditView.Selected<BreakTimeBasedOnMethod>(basedOnMethod)));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public double AllowanceAppliesAfterHours
        {
            get { return (double)appliesAfterHours.Value; }
            set { Quietly(() => PenaltyEditView.Show(appliesAfterHours, value)); }
        }

        public double BasedOn
        {
            get { return (double)basedOn.Value; }
            set { Quietly(() => PenaltyEditView.Show(basedOn, value)); }
        }

        public BreakTimeBasedOnMethod BasedOnMethod
        {
            get { return PenaltyEditView.Selected<BreakTimeBasedOnMethod>(basedOnMethod); }
            set { Quietly(() => PenaltyEditView.Select(basedOnMethod, value)); }
        }

        public void Clear()
        {
            Quietly(() =>
            {
                appliesAfterHours.Value = forValue.Value = basedOn.Value = 0;
                forMethod.SelectedIndex = basedOnMethod.SelectedIndex = -1;
            });
        }

        public double For
        {
            get { return (double)forValue.Value; }
            set { Quietly(() => PenaltyEditView.Show(forValue, value)); }
        }

        public BreakTimeForMethod ForMethod
        {
            get { return PenaltyEditView.Selected<BreakTimeForMethod>(forMethod); }
            set { Quietly(() => PenaltyEditView.Select(forMethod, value)); }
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

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a special time penalty, part of the penalty editor: the time of day and the
    /// days it applies on, the allowance per hour (dollars or a percentage of the base rate), the
    /// minimum allowances, rounding up and whether the time adds to ordinary times.
    /// </summary>
    public class SpecialTimePenaltyEdit : UserControl, ISpecialTimePenaltyEdit
    {
        private readonly CheckBox weekdays = new CheckBox(), saturday = new CheckBox(), sunday = new CheckBox(), everyDay = new CheckBox();
        private readonly DateTimePicker appliesFrom = PenaltyEditView.Time();
        private readonly DateTimePicker appliesTo = PenaltyEditView.Time();
        private readonly NumericUpDown allowancePerHour = PenaltyEditView.Amount();
        private readonly ComboBox paymentMethod = PenaltyEditView.Choices(new Dictionary<BreakTimeBasedOnMethod, string>
        {
            { BreakTimeBasedOnMethod.DollarPerHourOfPartTherof, "Dollars per hour or part thereof" },
            { BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof, "Percent of the base hourly rate" }
        });
        private readonly NumericUpDown minimumIfShiftWorked = PenaltyEditView.Amount();
        private readonly NumericUpDown minimumIfShiftNotWorked = PenaltyEditView.Amount();
        private readonly CheckBox roundup = new CheckBox { Text = "Round up to the next full hour", AutoSize = true };
        private readonly CheckBox addsToOrdinaryTimes = new CheckBox { Text = "Adds to ordinary times", AutoSize = true };
        private Collection<DayOfWeek> daysToApply = new Collection<DayOfWeek>();
        private bool updating;

        public SpecialTimePenaltyEdit()
        {
            Text = "Special time";
            var grid = PenaltyEditView.Grid(2);
            PenaltyEditView.Row(grid, "Applies on", PenaltyEditView.Days(weekdays, saturday, sunday, everyDay));
            PenaltyEditView.Row(grid, "From", appliesFrom);
            PenaltyEditView.Row(grid, "To", appliesTo);
            PenaltyEditView.Row(grid, "Allowance per hour", allowancePerHour);
            PenaltyEditView.Row(grid, "Paid as", paymentMethod);
            PenaltyEditView.Row(grid, "Minimum allowance if the entire shift is worked", minimumIfShiftWorked);
            PenaltyEditView.Row(grid, "Minimum allowance if the entire shift is not worked", minimumIfShiftNotWorked);
            PenaltyEditView.Row(grid, string.Empty, roundup);
            PenaltyEditView.Row(grid, string.Empty, addsToOrdinaryTimes);
            Controls.Add(grid);

            weekdays.CheckedChanged += (s, e) => Call(p => p.SetWorkingWeekday(weekdays.Checked));
            saturday.CheckedChanged += (s, e) => Call(p => p.SetWorkingSaturday(saturday.Checked));
            sunday.CheckedChanged += (s, e) => Call(p => p.SetWorkingSunday(sunday.Checked));
            everyDay.CheckedChanged += (s, e) => Call(p => p.SetWorkingAll(everyDay.Checked));
            appliesFrom.ValueChanged += (s, e) => Call(p => p.SetSpecialStartTime(PenaltyEditView.TimeCode(appliesFrom)));
            appliesTo.ValueChanged += (s, e) => Call(p => p.SetSpecialEndTime(PenaltyEditView.TimeCode(appliesTo)));
            allowancePerHour.ValueChanged += (s, e) => Call(p => p.SetSpecialTimeHourlyRate(allowancePerHour.Value));
            paymentMethod.SelectedIndexChanged += (s, e) => Call(p => p.SetSpecialTimePaymentMethod(PenaltyEditView.Selected<BreakTimeBasedOnMethod>(paymentMethod)));
            minimumIfShiftWorked.ValueChanged += (s, e) => Call(p => p.SetMinimumAllowanceIfShiftWorked((double)minimumIfShiftWorked.Value));
            minimumIfShiftNotWorked.ValueChanged += (s, e) => Call(p => p.SetMinimumAllowanceIfShiftNotWorked((double)minimumIfShiftNotWorked.Value));
            roundup.CheckedChanged += (s, e) => Call(p => p.SetIsRoundupEnabled(roundup.Checked));
            addsToOrdinaryTimes.CheckedChanged += (s, e) => Call(p => p.SetAddsToOrdinaryTimes(addsToOrdinaryTimes.Checked));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public Collection<DayOfWeek> DaysToApply
        {
            get { return daysToApply; }
            set
            {
                daysToApply = value;
                Quietly(() => PenaltyEditView.ShowDays(value, weekdays, saturday, sunday, everyDay));
            }
        }

        public bool AddsToOrdinaryTimes
        {
            get { return addsToOrdinaryTimes.Checked; }
            set { Quietly(() => addsToOrdinaryTimes.Checked = value); }
        }

        public decimal AllowancePerHour
        {
            get { return allowancePerHour.Value; }
            set { Quietly(() => PenaltyEditView.Show(allowancePerHour, (double)value)); }
        }

        public DateTime AppliesFrom
        {
            get { return appliesFrom.Value; }
            set { Quietly(() => appliesFrom.Value = value); }
        }

        public DateTime AppliesTo
        {
            get { return appliesTo.Value; }
            set { Quietly(() => appliesTo.Value = value); }
        }

        public void Clear()
        {
            Quietly(() =>
            {
                daysToApply = new Collection<DayOfWeek>();
                PenaltyEditView.ShowDays(daysToApply, weekdays, saturday, sunday, everyDay);
                appliesFrom.Value = appliesTo.Value = DateTime.Today;
                allowancePerHour.Value = minimumIfShiftWorked.Value = minimumIfShiftNotWorked.Value = 0;
                paymentMethod.SelectedIndex = -1;
                roundup.Checked = addsToOrdinaryTimes.Checked = false;
            });
        }

        public bool IsRoundupEnabled
        {
            get { return roundup.Checked; }
            set { Quietly(() => roundup.Checked = value); }
        }

        public double MinAllowanceIfEntireShiftNotWorked
        {
            get { return (double)minimumIfShiftNotWorked.Value; }
            set { Quietly(() => PenaltyEditView.Show(minimumIfShiftNotWorked, value)); }
        }

        public double MinAllowanceIfEntireShiftWorked
        {
            get { return (double)minimumIfShiftWorked.Value; }
            set { Quietly(() => PenaltyEditView.Show(minimumIfShiftWorked, value)); }
        }

        public BreakTimeBasedOnMethod PaymentMethod
        {
            get { return PenaltyEditView.Selected<BreakTimeBasedOnMethod>(paymentMethod); }
            set { Quietly(() => PenaltyEditView.Select(paymentMethod, value)); }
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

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
    /// The settings of an overtime penalty, part of the penalty editor: the kind of day and the
    /// days it applies on, three rules (what each block of time is, its hours and its loading),
    /// whether loadings are fixed amounts, the minimum breaks between shifts and the spread.
    /// </summary>
    public class OvertimePenaltyEdit : UserControl, IOvertimePenaltyEdit
    {
        private readonly ComboBox dayType = PenaltyEditView.Choices(new Dictionary<PenaltyDayType, string>
        {
            { PenaltyDayType.NormalDay, "Normal day" },
            { PenaltyDayType.PublicHolidayType1, "Public holiday" },
            { PenaltyDayType.PublicHolidayType2, "Public holiday (type 2)" },
            { PenaltyDayType.RosterDayOff, "Rostered day off" }
        });
        private readonly CheckBox weekdays = new CheckBox(), saturday = new CheckBox(), sunday = new CheckBox(), everyDay = new CheckBox();
        private readonly ComboBox[] instruction = new ComboBox[3];
        private readonly NumericUpDown[] duration = new NumberBox[3];
        private readonly NumericUpDown[] loading = new NumberBox[3];
        private readonly PenaltyRule[] rules = { new PenaltyRule(), new PenaltyRule(), new PenaltyRule() };
        private readonly CheckBox fixedRateLoading = new CheckBox { Text = "Loadings are fixed amounts, not percentages", AutoSize = true };
        private readonly NumericUpDown minimumBreak = PenaltyEditView.Hours(24);
        private readonly NumericUpDown minimumBreakNewRoster = PenaltyEditView.Hours(24);
        private readonly NumericUpDown spread = PenaltyEditView.Hours(24);
        private Collection<DayOfWeek> daysToApply = new Collection<DayOfWeek>();
        private bool allowWorkingNormalHours = true;
        private bool updating;

        public OvertimePenaltyEdit()
        {
            Text = "Overtime";
            var grid = PenaltyEditView.Grid(4);
            PenaltyEditView.Row(grid, "Day type", dayType);
            PenaltyEditView.Row(grid, "Applies on", PenaltyEditView.Days(weekdays, saturday, sunday, everyDay));
            PenaltyEditView.Row(grid, string.Empty, new Label { Text = "Time worked", AutoSize = true }, new Label { Text = "Hours", AutoSize = true }, new Label { Text = "Loading", AutoSize = true });
            for (int i = 0; i < 3; i++)
            {
                int period = i + 1;
                instruction[i] = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 170, DisplayMember = "Value" };
                duration[i] = PenaltyEditView.Hours(24);
                loading[i] = PenaltyEditView.Amount();
                PenaltyEditView.Row(grid, "Rule " + period, instruction[i], duration[i], loading[i]);

                ComboBox box = instruction[i];
                NumericUpDown hours = duration[i], rate = loading[i];
                box.SelectedIndexChanged += (s, e) => Call(p => p.SetWorkingInstruction(period, PenaltyEditView.Selected<PenaltyRuleProcessingInstruction>(box)));
                hours.ValueChanged += (s, e) => Call(p => p.SetWorkingDuration(period, (double)hours.Value));
                rate.ValueChanged += (s, e) => Call(p => p.SetWorkingLoading(period, (double)rate.Value));
            }

            PenaltyEditView.Row(grid, string.Empty, fixedRateLoading);
            PenaltyEditView.Row(grid, "Minimum hours between shifts", minimumBreak);
            PenaltyEditView.Row(grid, "Minimum hours between rosters", minimumBreakNewRoster);
            PenaltyEditView.Row(grid, "Spread (hours)", spread);
            Controls.Add(grid);
            FillInstructions();

            dayType.SelectedIndexChanged += (s, e) => Call(p => p.SetPenaltyDayType(PenaltyEditView.Selected<PenaltyDayType>(dayType)));
            weekdays.CheckedChanged += (s, e) => Call(p => p.SetWorkingWeekday(weekdays.Checked));
            saturday.CheckedChanged += (s, e) => Call(p => p.SetWorkingSaturday(saturday.Checked));
            sunday.CheckedChanged += (s, e) => Call(p => p.SetWorkingSunday(sunday.Checked));
            everyDay.CheckedChanged += (s, e) => Call(p => p.SetWorkingAll(everyDay.Checked));
            fixedRateLoading.CheckedChanged += (s, e) => Call(p => p.SetIsFixedRateLoading(fixedRateLoading.Checked));
            minimumBreak.ValueChanged += (s, e) => Call(p => p.SetMinimimumBreakTimeBetweenShifts((double)minimumBreak.Value));
            minimumBreakNewRoster.ValueChanged += (s, e) => Call(p => p.SetMinimimumBreakTimeBetweenShiftsNewRoster((double)minimumBreakNewRoster.Value));
            spread.ValueChanged += (s, e) => Call(p => p.SetSpread((double)spread.Value));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public double MinimimumBreakTimeBetweenShifts
        {
            set { Quietly(() => PenaltyEditView.Show(minimumBreak, value)); }
        }

        public double MinimimumBreakTimeBetweenShiftsNewRoster
        {
            set { Quietly(() => PenaltyEditView.Show(minimumBreakNewRoster, value)); }
        }

        public double Spread
        {
            set { Quietly(() => PenaltyEditView.Show(spread, value)); }
        }

        /// <summary>
        /// Whether a rule may take the day's normal hours (not on a public holiday).
        /// </summary>
        public bool AllowWorkingNormalHours
        {
            get { return allowWorkingNormalHours; }
            set
            {
                allowWorkingNormalHours = value;
                FillInstructions();
            }
        }

        public void Clear()
        {
            Quietly(() =>
            {
                dayType.SelectedIndex = -1;
                daysToApply = new Collection<DayOfWeek>();
                PenaltyEditView.ShowDays(daysToApply, weekdays, saturday, sunday, everyDay);
                for (int i = 0; i < 3; i++)
                {
                    rules[i] = new PenaltyRule();
                    ShowRule(i);
                }

                fixedRateLoading.Checked = false;
                minimumBreak.Value = minimumBreakNewRoster.Value = spread.Value = 0;
            });
        }

        public Collection<DayOfWeek> DaysToApply
        {
            get { return daysToApply; }
            set
            {
                daysToApply = value;
                Quietly(() => PenaltyEditView.ShowDays(value, weekdays, saturday, sunday, everyDay));
            }
        }

        public PenaltyDayType PenaltyDayType
        {
            set { Quietly(() => PenaltyEditView.Select(dayType, value)); }
        }

        public void Print()
        {
            PenaltyEditView.Print(this);
        }

        public PenaltyRule Rule1
        {
            set { SetRule(0, value); }
        }

        public PenaltyRule Rule2
        {
            set { SetRule(1, value); }
        }

        public PenaltyRule Rule3
        {
            set { SetRule(2, value); }
        }

        public bool IsFixedRateLoading
        {
            set { Quietly(() => fixedRateLoading.Checked = value); }
        }

        private void SetRule(int index, PenaltyRule rule)
        {
            rules[index] = rule;
            ShowRule(index);
        }

        private void ShowRule(int index)
        {
            Quietly(() =>
            {
                PenaltyEditView.Select(instruction[index], rules[index].ProcessingInstruction);
                PenaltyEditView.Show(duration[index], rules[index].Duration);
                PenaltyEditView.Show(loading[index], rules[index].Loading);
            });
        }

        private void FillInstructions()
        {
            var choices = new Dictionary<PenaltyRuleProcessingInstruction, string> { { PenaltyRuleProcessingInstruction.None, "(none)" } };
            if (allowWorkingNormalHours)
            {
                choices.Add(PenaltyRuleProcessingInstruction.WorkingNormalHours, "Working normal hours");
            }

            choices.Add(PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified, "Next");
            choices.Add(PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, "Then");
            Quietly(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    instruction[i].Items.Clear();
                    foreach (KeyValuePair<PenaltyRuleProcessingInstruction, string> choice in choices)
                    {
                        instruction[i].Items.Add(choice);
                    }

                    PenaltyEditView.Select(instruction[i], rules[i].ProcessingInstruction);
                }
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

using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of an applied shift loading, part of the penalty editor: the days it applies
    /// on and the loading of the shifts that fall in its time range.
    /// </summary>
    public class AppliedShiftLoadingPenaltyEdit : UserControl, IAppliedShiftLoadingPenaltyEdit
    {
        private readonly CheckBox weekdays = new CheckBox(), saturday = new CheckBox(), sunday = new CheckBox(), everyDay = new CheckBox();
        private readonly DateTimePicker startTime = PenaltyEditView.Time();
        private readonly DateTimePicker endTime = PenaltyEditView.Time();
        private readonly NumericUpDown loading = PenaltyEditView.Amount();
        private Collection<DayOfWeek> daysToApply = new Collection<DayOfWeek>();
        private PenaltyLoadingRange range = new PenaltyLoadingRange();
        private bool updating;

        public AppliedShiftLoadingPenaltyEdit()
        {
            Text = "Applied shift loading";
            var grid = PenaltyEditView.Grid(2);
            PenaltyEditView.Row(grid, "Applies on", PenaltyEditView.Days(weekdays, saturday, sunday, everyDay));
            PenaltyEditView.Row(grid, "Shifts from", startTime);
            PenaltyEditView.Row(grid, "To", endTime);
            PenaltyEditView.Row(grid, "Loading", loading);
            Controls.Add(grid);

            weekdays.CheckedChanged += (s, e) => Call(p => p.SetWorkingWeekday(weekdays.Checked));
            saturday.CheckedChanged += (s, e) => Call(p => p.SetWorkingSaturday(saturday.Checked));
            sunday.CheckedChanged += (s, e) => Call(p => p.SetWorkingSunday(sunday.Checked));
            everyDay.CheckedChanged += (s, e) => Call(p => p.SetWorkingAll(everyDay.Checked));
            startTime.ValueChanged += (s, e) => Call(p => p.SetRangeStart(PenaltyEditView.TimeCode(startTime)));
            endTime.ValueChanged += (s, e) => Call(p => p.SetRangeEnd(PenaltyEditView.TimeCode(endTime)));
            loading.ValueChanged += (s, e) => Call(p => p.SetRangeLoading((double)loading.Value));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public void Clear()
        {
            DaysToApply = new Collection<DayOfWeek>();
            Range1 = new PenaltyLoadingRange();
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

        public PenaltyLoadingRange Range1
        {
            get { return range; }
            set
            {
                range = value;
                Quietly(() =>
                {
                    startTime.Value = DateUtilities.EncodeTime(DateTime.Today, value.StartTime);
                    endTime.Value = DateUtilities.EncodeTime(DateTime.Today, value.EndTime);
                    PenaltyEditView.Show(loading, (double)value.Loading);
                });
            }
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

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.RevenueForecast
{
    /// <summary>
    /// One revenue forecast template: daily (the days it covers, an adjustment by percentage or by
    /// a fixed amount) or, with the point-of-sale integration, hourly (an adjustment by percentage);
    /// both are based on a historical method, a chosen week or (daily) a chosen amount.
    /// </summary>
    public class RevenueForecastEditorView : Form, IRevenueForecastEditorView
    {
        private readonly RadioButton isDaily = new RadioButton { Text = "Daily", Checked = true, AutoSize = true };
        private readonly RadioButton isHourly = new RadioButton { Text = "Hourly", AutoSize = true };
        private readonly FlowLayoutPanel kind = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
        private readonly TextBox description = new TextBox { Width = 260 };
        private readonly Label kindCaption = new Label { Text = "Template", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly ComboBox basedOn = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260, FormattingEnabled = true };
        private readonly DateTimePicker weekending = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 120 };
        private readonly NumericUpDown chosenAmount = Amount();
        private readonly CheckBox derivedFromActuals = new CheckBox { Text = "Derived from actuals", AutoSize = true };
        private readonly ComboBox adjustment = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
        private readonly NumericUpDown adjustmentAmount = Amount();
        private readonly CheckBox[] days = new CheckBox[7];
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private RevenueForecastEditorPresenter presenter;
        private RevenueForecastDailyConfig dailyConfig;
        private RevenueForecastHourlyConfig hourlyConfig;

        public RevenueForecastEditorView()
        {
            Text = "Revenue Forecast Template";
            ClientSize = new Size(500, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            foreach (var method in Enum.GetValues(typeof(RevenueForecastMethodType)))
            {
                basedOn.Items.Add(method);
            }

            basedOn.Format += (s, e) => e.Value = System.ComponentModel.TypeDescriptor.GetConverter(e.ListItem).ConvertToString(e.ListItem);
            basedOn.SelectedIndex = 0;
            kind.Controls.AddRange(new Control[] { isDaily, isHourly });
            var dayPanel = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty, MaximumSize = new Size(420, 0) };
            for (int i = 0; i < 7; i++)
            {
                days[i] = new CheckBox { Text = ((DayOfWeek)i).ToString().Substring(0, 3), AutoSize = true };
                dayPanel.Controls.Add(days[i]);
            }

            fields.Controls.Add(kindCaption);
            fields.Controls.Add(kind);
            Add("Description", description);
            Add("Based on", basedOn);
            Add("Week ending", weekending);
            Add("Amount", chosenAmount);
            Add(string.Empty, derivedFromActuals);
            Add("Adjustment", adjustment);
            Add("Adjust by", adjustmentAmount);
            Add("Days", dayPanel);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            isDaily.CheckedChanged += (s, e) => ShowKind();
            basedOn.SelectedIndexChanged += (s, e) => ShowMethod();
            adjustment.SelectedIndexChanged += (s, e) => adjustmentAmount.Enabled = adjustment.SelectedIndex > 0;
            weekending.ValueChanged += (s, e) =>
            {
                if (presenter != null)
                {
                    weekending.Value = DateUtilities.Weekending(weekending.Value.Date, presenter.StartDayOfWeek);
                }
            };
            ShowKind();
            IsSolvevioIntegrated = false;
        }

        private static NumericUpDown Amount()
        {
            return new NumberBox { Minimum = -10000000, Maximum = 10000000, DecimalPlaces = 2, Width = 120 };
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        /// <summary>
        /// Daily templates adjust by percentage or fixed amount, hourly ones by percentage only,
        /// and only daily ones have a chosen amount and days.
        /// </summary>
        private void ShowKind()
        {
            int index = adjustment.SelectedIndex;
            adjustment.Items.Clear();
            adjustment.Items.AddRange(IsDailyDisplayed ? new object[] { "None", "Percentage", "Fixed amount" } : new object[] { "None", "Percentage" });
            adjustment.SelectedIndex = Math.Max(0, Math.Min(index, adjustment.Items.Count - 1));
            foreach (CheckBox day in days)
            {
                day.Enabled = IsDailyDisplayed;
            }

            ShowMethod();
        }

        private void ShowMethod()
        {
            var method = (RevenueForecastMethodType)basedOn.SelectedItem;
            weekending.Enabled = method == RevenueForecastMethodType.ChosenWeek;
            chosenAmount.Enabled = IsDailyDisplayed && method == RevenueForecastMethodType.ChosenAmount;
        }

        private void ShowCommon(string text, RevenueForecastMethodType method, DateTime date, bool actuals, decimal amount)
        {
            kind.Enabled = false;
            description.Text = text;
            basedOn.SelectedItem = method;
            if (date >= weekending.MinDate && date <= weekending.MaxDate)
            {
                weekending.Value = date;
            }

            derivedFromActuals.Checked = actuals;
            adjustmentAmount.Value = amount;
        }

        public bool IsSolvevioIntegrated
        {
            get { return kind.Visible; }
            set { kind.Visible = kindCaption.Visible = value; }
        }

        public void AttachPresenter(RevenueForecastEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            weekending.Value = DateUtilities.Weekending(weekending.Value.Date, presenter.StartDayOfWeek);
            return ShowDialog() == DialogResult.OK;
        }

        public bool IsDailyDisplayed
        {
            get { return isDaily.Checked; }
        }

        public RevenueForecastHourlyConfig HourlyConfig
        {
            get
            {
                var config = hourlyConfig ?? new RevenueForecastHourlyConfig();
                config.Description = description.Text;
                config.BasedOnMethod = (RevenueForecastMethodType)basedOn.SelectedItem;
                config.BasedOnWeekendingDate = weekending.Value.Date;
                config.IsDerivedFromActuals = derivedFromActuals.Checked;
                config.IsRevenueAdjusted = adjustment.SelectedIndex > 0;
                config.AdjustmentAmount = adjustmentAmount.Value;
                return config;
            }

            set
            {
                hourlyConfig = value;
                isHourly.Checked = true;
                adjustment.SelectedIndex = value.IsRevenueAdjusted ? 1 : 0;
                ShowCommon(value.Description, value.BasedOnMethod, value.BasedOnWeekendingDate, value.IsDerivedFromActuals, value.AdjustmentAmount);
            }
        }

        public RevenueForecastDailyConfig DailyConfig
        {
            get
            {
                var config = dailyConfig ?? new RevenueForecastDailyConfig();
                config.Description = description.Text;
                config.BasedOnMethod = (RevenueForecastMethodType)basedOn.SelectedItem;
                config.BasedOnWeekendingDate = weekending.Value.Date;
                config.BasedOnThisChosenAmount = chosenAmount.Value;
                config.IsDerivedFromActuals = derivedFromActuals.Checked;
                config.IsRevenueAdjustedByPercentage = adjustment.SelectedIndex == 1;
                config.IsRevenueAdjustedByFixedAmount = adjustment.SelectedIndex == 2;
                config.AdjustmentAmount = adjustmentAmount.Value;
                for (int i = 0; i < 7; i++)
                {
                    config.SetIsWorkingOnDayOfWeek((DayOfWeek)i, days[i].Checked);
                }

                return config;
            }

            set
            {
                dailyConfig = value;
                isDaily.Checked = true;
                adjustment.SelectedIndex = value.IsRevenueAdjustedByFixedAmount ? 2 : value.IsRevenueAdjustedByPercentage ? 1 : 0;
                chosenAmount.Value = value.BasedOnThisChosenAmount;
                for (int i = 0; i < 7; i++)
                {
                    days[i].Checked = value.IsForecastedForDayofWeek((DayOfWeek)i);
                }

                ShowCommon(value.Description, value.BasedOnMethod, value.BasedOnWeekendingDate, value.IsDerivedFromActuals, value.AdjustmentAmount);
            }
        }
    }
}

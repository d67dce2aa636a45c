using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveEntitlements
{
    /// <summary>
    /// One leave entitlement: its description and leave type, its rule with the amount and limits,
    /// the payroll cycle and payment loading, the hours it counts, the day types whose hours apply
    /// (for a rule on certain days) and the leave counted as hours. Apply and OK save it.
    /// </summary>
    public class LeaveEntitlementEditorView : Form, ILeaveEntitlementEditorView
    {
        private static readonly LeaveEntitlementRuleType[] Rules =
        {
            LeaveEntitlementRuleType.None, LeaveEntitlementRuleType.HoursPerYear, LeaveEntitlementRuleType.PercentOfHoursWorked,
            LeaveEntitlementRuleType.HoursWorkedAboveThreshold, LeaveEntitlementRuleType.HoursWorkedOnPublicHolidays
        };

        private static readonly PayrollCycle[] Cycles =
        {
            PayrollCycle.Default, PayrollCycle.Weekly, PayrollCycle.Fortnightly, PayrollCycle.Monthly, PayrollCycle.Daily,
            PayrollCycle.TwiceWeekly, PayrollCycle.TwiceMonthly, PayrollCycle.Every4Weeks
        };

        private readonly TextBox description = new TextBox { Width = 260 };
        private readonly ComboBox leaveType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly ComboBox rule = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly NumericUpDown amount = new NumberBox { Maximum = 100000, DecimalPlaces = 4, Width = 100 };
        private readonly NumericUpDown minimumLimit = new NumberBox { Maximum = 100000, DecimalPlaces = 2, Width = 100 };
        private readonly NumericUpDown maximumLimit = new NumberBox { Maximum = 100000, DecimalPlaces = 2, Width = 100 };
        private readonly ComboBox payrollCycle = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly NumericUpDown paymentLoading = new NumberBox { Maximum = 1000, DecimalPlaces = 2, Width = 100 };
        private readonly CheckBox ordinaryHours = new CheckBox { Text = "Ordinary hours", AutoSize = true };
        private readonly CheckBox overtimeHours = new CheckBox { Text = "Overtime hours", AutoSize = true };
        private readonly CheckedListBox applicableHours = new CheckedListBox { Width = 200, Height = 110, CheckOnClick = true };
        private readonly CheckedListBox leaveHours = new CheckedListBox { Width = 200, Height = 110, CheckOnClick = true };
        private LeaveEntitlement entitlement;
        private LeaveEntitlementEditorPresenter presenter;

        public LeaveEntitlementEditorView()
        {
            Text = "Leave Entitlement";
            ClientSize = new Size(480, 560);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            foreach (LeaveEntitlementRuleType ruleType in Rules)
            {
                rule.Items.Add(RuleName(ruleType));
            }

            foreach (PayrollCycle cycle in Cycles)
            {
                payrollCycle.Items.Add(cycle == PayrollCycle.Default ? "Employee's cycle" : cycle.ToString());
            }

            rule.SelectedIndex = 0;
            payrollCycle.SelectedIndex = 0;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8), AutoScroll = true };
            AddField(fields, "Description", description);
            AddField(fields, "Leave type", leaveType);
            AddField(fields, "Rule", rule);
            AddField(fields, "Amount", amount);
            AddField(fields, "Minimum limit", minimumLimit);
            AddField(fields, "Maximum limit", maximumLimit);
            AddField(fields, "Payroll cycle", payrollCycle);
            AddField(fields, "Payment loading %", paymentLoading);
            var hours = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            hours.Controls.AddRange(new Control[] { ordinaryHours, overtimeHours });
            AddField(fields, "Hours counted", hours);
            AddField(fields, "Days whose hours apply", applicableHours);
            AddField(fields, "Leave counted as hours", leaveHours);

            var ok = new Button { Text = "OK" };
            var apply = new Button { Text = "Apply" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, apply, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            rule.SelectedIndexChanged += (s, e) => applicableHours.Enabled = Rules[rule.SelectedIndex] == LeaveEntitlementRuleType.OnlyCertainDaysApply;
            apply.Click += (s, e) => presenter.Apply();
            ok.Click += (s, e) =>
            {
                presenter.Apply();
                DialogResult = DialogResult.OK;
            };
            applicableHours.Enabled = false;
        }

        /// <summary>
        /// The name of a rule as the screens show it.
        /// </summary>
        public static string RuleName(LeaveEntitlementRuleType ruleType)
        {
            switch (ruleType)
            {
                case LeaveEntitlementRuleType.HoursPerYear:
                    return "Hours per year (accrual)";
                case LeaveEntitlementRuleType.PercentOfHoursWorked:
                    return "Percent of hours worked";
                case LeaveEntitlementRuleType.HoursWorkedAboveThreshold:
                    return "Hours worked above threshold";
                case LeaveEntitlementRuleType.HoursWorkedOnPublicHolidays:
                    return "Hours worked on public holidays";
                default:
                    return "None";
            }
        }

        private static void AddField(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public void AttachPresenter(LeaveEntitlementEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void SetLeaveTypes(IEnumerable<DayType> dayTypes)
        {
            leaveType.Items.Clear();
            applicableHours.Items.Clear();
            leaveHours.Items.Clear();
            foreach (DayType dayType in dayTypes)
            {
                leaveType.Items.Add(dayType);
                applicableHours.Items.Add(dayType);
                leaveHours.Items.Add(dayType);
            }

            if (leaveType.Items.Count > 0)
            {
                leaveType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The entitlement as the form shows it; a new one until one is given.
        /// </summary>
        public LeaveEntitlement Entitlement
        {
            get
            {
                var result = entitlement ?? new LeaveEntitlement();
                result.Description = description.Text;
                if (leaveType.SelectedItem != null)
                {
                    result.DayType = (DayType)leaveType.SelectedItem;
                }

                result.RuleType = Rules[rule.SelectedIndex];
                result.RuleAmount = amount.Value;
                result.RuleMinimumLimit = minimumLimit.Value;
                result.RuleMaximumLimit = maximumLimit.Value;
                result.PayrollCycleId = (int)Cycles[payrollCycle.SelectedIndex];
                result.PaymentLoadingPercentage = paymentLoading.Value;
                result.IsOrdinaryHours = ordinaryHours.Checked;
                result.IsOvertimeHours = overtimeHours.Checked;
                result.ClearApplicableHours();
                if (result.RuleType == LeaveEntitlementRuleType.OnlyCertainDaysApply)
                {
                    foreach (DayType dayType in applicableHours.CheckedItems)
                    {
                        result.AddApplicableHour(dayType);
                    }
                }

                result.ClearLeaveHours();
                foreach (DayType dayType in leaveHours.CheckedItems)
                {
                    result.AddLeaveHour(dayType);
                }

                entitlement = result;
                return result;
            }
            set
            {
                entitlement = value;
                description.Text = value.Description;
                leaveType.SelectedIndex = -1;
                for (int i = 0; i < leaveType.Items.Count; i++)
                {
                    if (((DayType)leaveType.Items[i]).Id == value.DayType.Id)
                    {
                        leaveType.SelectedIndex = i;
                    }
                }

                rule.SelectedIndex = Math.Max(0, Array.IndexOf(Rules, value.RuleType));
                amount.Value = value.RuleAmount;
                minimumLimit.Value = value.RuleMinimumLimit;
                maximumLimit.Value = value.RuleMaximumLimit;
                payrollCycle.SelectedIndex = Math.Max(0, Array.IndexOf(Cycles, (PayrollCycle)value.PayrollCycleId));
                paymentLoading.Value = value.PaymentLoadingPercentage;
                ordinaryHours.Checked = value.IsOrdinaryHours;
                overtimeHours.Checked = value.IsOvertimeHours;
                Check(applicableHours, value.ApplicableHours);
                Check(leaveHours, value.LeaveHours);
            }
        }

        private static void Check(CheckedListBox box, IEnumerable<DayType> dayTypes)
        {
            for (int i = 0; i < box.Items.Count; i++)
            {
                int id = ((DayType)box.Items[i]).Id;
                box.SetItemChecked(i, dayTypes.Any(o => o.Id == id));
            }
        }
    }
}

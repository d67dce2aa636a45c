using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a general allowance, part of the penalty editor: its rate and how often it
    /// is paid, whether it is calculated automatically, and how it is paid, taxed and exported.
    /// </summary>
    public class GeneralAllowancePenaltyEdit : UserControl, IGeneralAllowancePenaltyEdit
    {
        private readonly NumericUpDown rate = PenaltyEditView.Amount();
        private readonly ComboBox allowanceType = PenaltyEditView.Choices(new Dictionary<PenaltyAllowanceType, string>
        {
            { PenaltyAllowanceType.LoadingPerHour, "Per hour" },
            { PenaltyAllowanceType.LoadingPerShift, "Per shift" },
            { PenaltyAllowanceType.LoadingPerDay, "Per day" },
            { PenaltyAllowanceType.LoadingPerWeek, "Per week" }
        });
        private readonly CheckBox autoCalculated = new CheckBox { Text = "Calculated automatically", AutoSize = true };
        private readonly CheckBox employeeDeduction = new CheckBox { Text = "Deducted from the employee", AutoSize = true };
        private readonly CheckBox paidIfGrossExceeded = new CheckBox { Text = "Paid if the gross is exceeded", AutoSize = true };
        private readonly CheckBox paidWhenNotRostered = new CheckBox { Text = "Paid when not rostered", AutoSize = true };
        private readonly CheckBox applyTax = new CheckBox { Text = "Apply tax", AutoSize = true };
        private readonly CheckBox superGuarantee = new CheckBox { Text = "Superannuation guarantee", AutoSize = true };
        private readonly CheckBox exportedAsUnits = new CheckBox { Text = "Units exported as a dollar amount", AutoSize = true };
        private bool updating;

        public GeneralAllowancePenaltyEdit()
        {
            Text = "General allowance";
            var grid = PenaltyEditView.Grid(2);
            PenaltyEditView.Row(grid, "Rate", rate);
            PenaltyEditView.Row(grid, "Paid", allowanceType);
            foreach (CheckBox box in new[] { autoCalculated, employeeDeduction, paidIfGrossExceeded, paidWhenNotRostered, applyTax, superGuarantee, exportedAsUnits })
            {
                PenaltyEditView.Row(grid, string.Empty, box);
            }

            Controls.Add(grid);

            rate.ValueChanged += (s, e) => Call(p => p.SetGeneralAllowanceRate((double)rate.Value));
            allowanceType.SelectedIndexChanged += (s, e) => Call(p => p.SetPenaltyAllowanceType(PenaltyEditView.Selected<PenaltyAllowanceType>(allowanceType)));
            autoCalculated.CheckedChanged += (s, e) => Call(p => p.SetIsGeneralAllowanceAutoCalculated(autoCalculated.Checked));
            employeeDeduction.CheckedChanged += (s, e) => Call(p => p.SetIsEmployeeDeduction(employeeDeduction.Checked));
            paidIfGrossExceeded.CheckedChanged += (s, e) => Call(p => p.SetIsGrossPaidIfExceeded(paidIfGrossExceeded.Checked));
            paidWhenNotRostered.CheckedChanged += (s, e) => Call(p => p.SetIsPaidWhenNotRostered(paidWhenNotRostered.Checked));
            applyTax.CheckedChanged += (s, e) => Call(p => p.SetIsApplyTax(applyTax.Checked));
            superGuarantee.CheckedChanged += (s, e) => Call(p => p.SetIsSuperGuarentee(superGuarantee.Checked));
            exportedAsUnits.CheckedChanged += (s, e) => Call(p => p.SetIsExportedAsUnits(exportedAsUnits.Checked));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public void Clear()
        {
            Quietly(() =>
            {
                rate.Value = 0;
                allowanceType.SelectedIndex = -1;
                foreach (CheckBox box in new[] { autoCalculated, employeeDeduction, paidIfGrossExceeded, paidWhenNotRostered, applyTax, superGuarantee, exportedAsUnits })
                {
                    box.Checked = false;
                    box.Enabled = true;
                }
            });
        }

        public bool IsApplyTax
        {
            get { return applyTax.Checked; }
            set { Quietly(() => applyTax.Checked = value); }
        }

        public bool IsEmployeeDeduction
        {
            get { return employeeDeduction.Checked; }
            set { Quietly(() => employeeDeduction.Checked = value); }
        }

        public bool IsPaidIfGrossExceeded
        {
            get { return paidIfGrossExceeded.Checked; }
            set { Quietly(() => paidIfGrossExceeded.Checked = value); }
        }

        public bool IsPaidWhenNotRostered
        {
            get { return paidWhenNotRostered.Checked; }
            set { Quietly(() => paidWhenNotRostered.Checked = value); }
        }

        public bool IsSuperGuarentee
        {
            get { return superGuarantee.Checked; }
            set { Quietly(() => superGuarantee.Checked = value); }
        }

        public bool IsIsExportedAsUnits
        {
            get { return exportedAsUnits.Checked; }
            set { Quietly(() => exportedAsUnits.Checked = value); }
        }

        public bool IsAutoCalculated
        {
            get { return autoCalculated.Checked; }
            set { Quietly(() => autoCalculated.Checked = value); }
        }

        public bool IsAutoCalculatedEnabled
        {
            get { return autoCalculated.Enabled; }
            set { autoCalculated.Enabled = value; }
        }

        public bool IsEmployeeDeductionEnabled
        {
            get { return employeeDeduction.Enabled; }
            set { employeeDeduction.Enabled = value; }
        }

        public bool IsPaidIfGrossExceededEnabled
        {
            get { return paidIfGrossExceeded.Enabled; }
            set { paidIfGrossExceeded.Enabled = value; }
        }

        public bool IsPaidWhenNotRosteredEnabled
        {
            get { return paidWhenNotRostered.Enabled; }
            set { paidWhenNotRostered.Enabled = value; }
        }

        public double PenaltyAllowanceRate
        {
            set { Quietly(() => PenaltyEditView.Show(rate, value)); }
        }

        public PenaltyAllowanceType PenaltyAllowanceType
        {
            set { Quietly(() => PenaltyEditView.Select(allowanceType, value)); }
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

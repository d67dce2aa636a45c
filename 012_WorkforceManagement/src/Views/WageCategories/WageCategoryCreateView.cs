using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageCategories
{
    /// <summary>
    /// A new wage category: its description, work type and the way its rates are found (by
    /// classification, by age, or derived from a full-time base category, as junior rates when a
    /// junior classification is chosen).
    /// </summary>
    public class WageCategoryCreateView : Form, IWageCategoryCreateView
    {
        private const string NoJuniorClassification = "(none: loaded rates)";

        private readonly TextBox description = new TextBox { Left = 150, Top = 15, Width = 260 };
        private readonly ComboBox workType = new ComboBox { Left = 150, Top = 50, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly RadioButton byClassification = new RadioButton { Text = "By classification", Left = 150, Top = 85, Width = 260, Checked = true };
        private readonly RadioButton byAge = new RadioButton { Text = "By age", Left = 150, Top = 110, Width = 260 };
        private readonly RadioButton derived = new RadioButton { Text = "Derived from a base category", Left = 150, Top = 135, Width = 260 };
        private readonly ComboBox wageCategory = new ComboBox { Left = 150, Top = 170, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox juniorClassification = new ComboBox { Left = 150, Top = 205, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private WageCategoryCreatePresenter presenter;
        private bool settingWorkType;

        public WageCategoryCreateView()
        {
            Text = "New Wage Category";
            ClientSize = new Size(430, 285);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var ok = new Button { Text = "OK", Left = 255, Top = 245, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 335, Top = 245, Width = 75, DialogResult = DialogResult.Cancel, CausesValidation = false };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Description", Left = 15, Top = 18, Width = 130 }, description,
                new Label { Text = "Work type", Left = 15, Top = 53, Width = 130 }, workType,
                new Label { Text = "Rates", Left = 15, Top = 88, Width = 130 }, byClassification, byAge, derived,
                new Label { Text = "Base category", Left = 15, Top = 173, Width = 130 }, wageCategory,
                new Label { Text = "Junior classification", Left = 15, Top = 208, Width = 130 }, juniorClassification,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
            ClearClassifications();

            description.Leave += (s, e) => presenter.SetDescription(description.Text);
            workType.SelectedIndexChanged += (s, e) =>
            {
                if (!settingWorkType && WorkType != null)
                {
                    presenter.SetWorkType(WorkType);
                }
            };
            foreach (var method in new[] { byClassification, byAge, derived })
            {
                method.CheckedChanged += (s, e) =>
                {
                    if (((RadioButton)s).Checked)
                    {
                        presenter.SetDerivationMethod(DerivationMethod);
                    }
                };
            }

            wageCategory.SelectedIndexChanged += (s, e) => presenter.SetWageCategory(BaseWageRate);
            ok.Click += (s, e) =>
            {
                if (ValidateForm())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public void AttachPresenter(WageCategoryCreatePresenter presenter)
        {
            this.presenter = presenter;
        }

        public WageRate BaseWageRate
        {
            get { return wageCategory.SelectedItem as WageRate; }
        }

        public WageClassification JuniorWageClassification
        {
            get { return juniorClassification.SelectedItem as WageClassification; }
        }

        public WorkType WorkType
        {
            get { return workType.SelectedItem as WorkType; }
        }

        public WageRateDerivationMethod DerivationMethod
        {
            get
            {
                if (byAge.Checked)
                {
                    return WageRateDerivationMethod.Age;
                }

                return derived.Checked ? WageRateDerivationMethod.Specialist : WageRateDerivationMethod.Classification;
            }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public bool EnableWageCategory
        {
            get { return wageCategory.Enabled; }
            set { wageCategory.Enabled = value; }
        }

        public bool EnableWageClassification
        {
            get { return juniorClassification.Enabled; }
            set { juniorClassification.Enabled = value; }
        }

        public void AddWageCategory(WageRate wageRate)
        {
            wageCategory.Items.Add(wageRate);
        }

        public void AddWageClassification(WageClassification wageClassification)
        {
            juniorClassification.Items.Add(wageClassification);
        }

        public void AddWorkType(WorkType workType, bool isSelected)
        {
            this.workType.Items.Add(workType);
            if (isSelected)
            {
                this.workType.SelectedItem = workType;
            }
        }

        public void ClearClassifications()
        {
            juniorClassification.Items.Clear();
            juniorClassification.Items.Add(NoJuniorClassification);
            juniorClassification.SelectedIndex = 0;
        }

        public void ClearWageCategory()
        {
            wageCategory.Items.Clear();
            ClearClassifications();
        }

        public void ClearWorkType()
        {
            workType.Items.Clear();
        }

        public void SetWorkType(WorkType workType)
        {
            settingWorkType = true;
            try
            {
                foreach (object item in this.workType.Items)
                {
                    if (((WorkType)item).Id == workType.Id)
                    {
                        this.workType.SelectedItem = item;
                    }
                }
            }
            finally
            {
                settingWorkType = false;
            }
        }

        public bool ValidateForm()
        {
            string error = presenter.ValidateDescription(description.Text);
            if (error.Length == 0 && WorkType == null)
            {
                error = "Please choose a work type.";
            }

            if (error.Length == 0 && DerivationMethod == WageRateDerivationMethod.Specialist && BaseWageRate == null)
            {
                error = "Please choose the base category that the rates are derived from.";
            }

            if (error.Length != 0)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

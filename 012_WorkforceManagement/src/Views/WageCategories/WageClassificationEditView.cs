using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageCategories
{
    /// <summary>
    /// One classification of a wage category: its level (or age), description and rate (an amount,
    /// or a percentage of the base rate for junior rates); checked by the presenter on OK.
    /// </summary>
    public class WageClassificationEditView : Form, IWageClassificationEditView
    {
        private readonly Label classificationCaption = new Label { Text = "Classification", Left = 15, Top = 18, Width = 110 };
        private readonly NumericUpDown classification = new NumberBox { Left = 130, Top = 15, Width = 80, Maximum = 999 };
        private readonly TextBox description = new TextBox { Left = 130, Top = 50, Width = 250 };
        private readonly Label rateLabel = new Label { Text = "$", Left = 215, Top = 88, Width = 30 };
        private readonly TextBox rate = new TextBox { Left = 130, Top = 85, Width = 80 };
        private WageClassificationEditPresenter presenter;

        public WageClassificationEditView()
        {
            Text = "Classification";
            ClientSize = new Size(400, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var ok = new Button { Text = "OK", Left = 225, Top = 122, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 305, Top = 122, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                classificationCaption, classification,
                new Label { Text = "Description", Left = 15, Top = 53, Width = 110 }, description,
                new Label { Text = "Rate", Left = 15, Top = 88, Width = 110 }, rate, rateLabel,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;

            ok.Click += (s, e) =>
            {
                if (ValidateClassification())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public void AttachPresenter(WageClassificationEditPresenter presenter)
        {
            this.presenter = presenter;
        }

        public int Classification
        {
            get
            {
                // The number typed, which the control takes only when it loses the focus.
                int typed;
                if (int.TryParse(classification.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out typed) && typed >= classification.Minimum && typed <= classification.Maximum)
                {
                    return typed;
                }

                return (int)classification.Value;
            }
            set { classification.Value = Math.Max(classification.Minimum, Math.Min(classification.Maximum, value)); }
        }

        public string ClassificationCaption
        {
            get { return classificationCaption.Text; }
            set { classificationCaption.Text = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public void MaximumClassificationNumber(int value)
        {
            classification.Maximum = value;
        }

        public void MinimumClassificationNumber(int value)
        {
            classification.Minimum = value;
        }

        public decimal Rate
        {
            get
            {
                decimal value;
                return decimal.TryParse(rate.Text, out value) ? value : 0m;
            }
            set { rate.Text = value.ToString("0.00##", CultureInfo.CurrentCulture); }
        }

        public string RateLabel
        {
            get { return rateLabel.Text; }
            set { rateLabel.Text = value; }
        }

        public bool ValidateClassification()
        {
            string error = presenter.ValidateDescription(description.Text);
            if (error.Length == 0)
            {
                error = presenter.ValidateRate(rate.Text);
            }

            if (error.Length == 0)
            {
                error = presenter.ValidateClassification();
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

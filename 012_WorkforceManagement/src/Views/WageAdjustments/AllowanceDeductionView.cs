using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageAdjustments
{
    /// <summary>
    /// The last page of a weekly allowance or deduction: its amount, the allowance's own amount to
    /// start with.
    /// </summary>
    public class AllowanceDeductionView : Form, IAllowanceDeductionView
    {
        private readonly Label description = new Label { Left = 15, Top = 12, Width = 340, Height = 32 };
        private readonly NumericUpDown amount = new NumberBox { Left = 130, Top = 50, Width = 100, DecimalPlaces = 2, Maximum = 1000000 };
        private WageAdjustmentsPresenter presenter;

        public AllowanceDeductionView()
        {
            Text = "Allowance Amount";
            ClientSize = new Size(370, 130);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            var finish = new Button { Text = "Finish", Left = 200, Top = 90, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 280, Top = 90, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { description, new Label { Text = "Amount", Left = 15, Top = 53, Width = 110 }, amount, finish, cancel });
            CancelButton = cancel;
            AcceptButton = finish;

            finish.Click += (s, e) =>
            {
                presenter.ChangeAllowanceDeductionAmount(amount.Value);
                DialogResult = DialogResult.OK;
            };
        }

        public decimal Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public void AttachPresenter(WageAdjustmentsPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageAdjustments
{
    /// <summary>
    /// The last page of a manual salary adjustment: the hours to pay at the employee's ordinary rate.
    /// </summary>
    public class ManualSalaryAdjustmentView : Form, IManualSalaryAdjustmentView
    {
        private readonly NumericUpDown units = new NumberBox { Left = 130, Top = 20, Width = 90, DecimalPlaces = 2, Minimum = -1000, Maximum = 1000, Increment = 0.25m };
        private WageAdjustmentsPresenter presenter;

        public ManualSalaryAdjustmentView()
        {
            Text = "Manual Salary Adjustment";
            ClientSize = new Size(360, 100);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            var finish = new Button { Text = "Finish", Left = 190, Top = 60, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 270, Top = 60, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Text = "Hours to adjust", Left = 15, Top = 23, Width = 110 }, units, finish, cancel });
            CancelButton = cancel;
            AcceptButton = finish;

            finish.Click += (s, e) =>
            {
                presenter.ChangeManualSalaryAdjustmentUnits(units.Value);
                DialogResult = DialogResult.OK;
            };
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

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// An employee's shifts in the roster, each given to another employee (chosen from the
    /// employees available for it) or taken off the roster; Finish hands the changes to the roster.
    /// </summary>
    public class EmployeeShiftChangeWizardView : Form, IEmployeeShiftChangeWizardView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private EmployeeShiftChangeWizardPresenter presenter;

        public EmployeeShiftChangeWizardView()
        {
            Text = "Change Shifts";
            ClientSize = new Size(700, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Employee", 160);
            list.Columns.Add("Date", 110);
            list.Columns.Add("Shift", 100);
            list.Columns.Add("Area", 120);
            list.Columns.Add("Change", 190);

            var change = new Button { Text = "Give to...", Width = 90 };
            var remove = new Button { Text = "Take off roster", Width = 110 };
            var reset = new Button { Text = "Reset" };
            var finish = new Button { Text = "Finish", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, finish, reset, remove, change });
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = finish;
            CancelButton = cancel;

            change.Click += (s, e) => WithSelected(presenter.ChangeShift);
            list.DoubleClick += (s, e) => WithSelected(presenter.ChangeShift);
            remove.Click += (s, e) => WithSelected(presenter.RemoveShift);
            reset.Click += (s, e) => WithSelected(presenter.ResetShift);
        }

        public void AttachPresenter(EmployeeShiftChangeWizardPresenter presenter)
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

        public void AddRosterDetail(PayrollDetail payrollDetail)
        {
            var row = new ListViewItem(payrollDetail.PayrollDate.PayrollEmployee.ToString()) { Tag = payrollDetail };
            row.SubItems.Add(payrollDetail.RosterDetailDate.ToString("ddd dd/MM/yyyy"));
            row.SubItems.Add(payrollDetail.IsValid ? string.Format("{0:HH:mm}-{1:HH:mm}", payrollDetail.StartTime, payrollDetail.EndTime) : string.Empty);
            row.SubItems.Add(payrollDetail.Area.Description);
            row.SubItems.Add(string.Empty);
            list.Items.Add(row);
        }

        public void AddChangedRosterDetail(PayrollDetail original, PayrollDetail replacement)
        {
            SetChange(original, replacement == null ? "Taken off the roster" : "Given to " + replacement.PayrollDate.PayrollEmployee);
        }

        public void ResetShift(PayrollDetail shift)
        {
            SetChange(shift, string.Empty);
        }

        private void SetChange(PayrollDetail shift, string change)
        {
            foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Where(o => o.Tag == shift))
            {
                row.SubItems[4].Text = change;
            }
        }

        private void WithSelected(Action<PayrollDetail> action)
        {
            if (list.SelectedItems.Count != 0)
            {
                action((PayrollDetail)list.SelectedItems[0].Tag);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageAdjustments
{
    /// <summary>
    /// The second page of the wage adjustments: the employee to pay the adjustment to (only the
    /// salary employees for a manual salary adjustment).
    /// </summary>
    public class AllowanceEmployeeView : Form, IAllowanceEmployeeView
    {
        private readonly Label description = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ListView employees = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button next = new Button { Text = "Next >", Enabled = false };
        private WageAdjustmentsPresenter presenter;

        public AllowanceEmployeeView()
        {
            Text = "Wage Adjustments - Employee";
            ClientSize = new Size(520, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            employees.Columns.Add("Employee", 220);
            employees.Columns.Add("Default area", 150);
            employees.Columns.Add("Work type", 120);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, next });
            Controls.Add(employees);
            Controls.Add(description);
            Controls.Add(buttons);
            CancelButton = cancel;
            AcceptButton = next;

            employees.SelectedIndexChanged += (s, e) =>
            {
                next.Enabled = employees.SelectedItems.Count != 0;
                if (next.Enabled)
                {
                    presenter.ChangeSelectedEmployee((Employee)employees.SelectedItems[0].Tag);
                }
            };
            employees.DoubleClick += (s, e) => { if (next.Enabled) DialogResult = DialogResult.OK; };
            next.Click += (s, e) => DialogResult = DialogResult.OK;
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public bool IsWorkTypeColumnVisible
        {
            get { return employees.Columns[2].Width != 0; }
            set { employees.Columns[2].Width = value ? 120 : 0; }
        }

        public void AttachPresenter(WageAdjustmentsPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void AddEmployee(Employee employee)
        {
            var row = new ListViewItem(employee.ToString()) { Tag = employee };
            row.SubItems.Add(employee.DefaultArea.Description);
            row.SubItems.Add(employee.WorkType.Description);
            employees.Items.Add(row);
        }

        public void SortGrid()
        {
            employees.Sorting = SortOrder.Ascending;
            employees.Sort();
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

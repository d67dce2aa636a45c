using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using Workforce.Views.XeroPayrollExport;

namespace WorkforceManagement.Views.XeroPayroll
{
    /// <summary>
    /// Links the group's employees to Xero's active employees: the employees not linked yet on each
    /// side (all of them when shown all), Link for the two chosen, Save; choosing a linked employee
    /// chooses the one it is linked to.
    /// </summary>
    public class XeroPayrollLinkEmployeeView : Form, IXeroPayrollLinkEmployeeView
    {
        private readonly ListView workforceList = List();
        private readonly ListView xeroList = List();
        private readonly CheckBox displayAll = new CheckBox { Text = "Show linked employees too", AutoSize = true, Dock = DockStyle.Top };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private readonly List<Employee> employees = new List<Employee>();
        private readonly List<XeroLinkedEmployeeContainer> xeroEmployees = new List<XeroLinkedEmployeeContainer>();
        private XeroPayrollLinkEmployeePresenter presenter;
        private bool selecting;

        public XeroPayrollLinkEmployeeView()
        {
            Text = "Xero Employee Links";
            ClientSize = new Size(700, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            workforceList.Columns.Add("Employee", 180);
            workforceList.Columns.Add("Linked to Xero employee", 160);
            xeroList.Columns.Add("Xero employee", 200);
            var lists = new TableLayoutPanel { ColumnCount = 2, RowCount = 1, Dock = DockStyle.Fill };
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));
            lists.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            lists.Controls.Add(workforceList, 0, 0);
            lists.Controls.Add(xeroList, 1, 0);

            var link = new Button { Text = "Link" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, link });
            Controls.Add(lists);
            Controls.Add(displayAll);
            Controls.Add(buttons);
            CancelButton = close;

            displayAll.CheckedChanged += (s, e) =>
            {
                presenter.DisplayAll = displayAll.Checked;
                ShowEmployees();
            };
            workforceList.SelectedIndexChanged += (s, e) =>
            {
                if (!selecting && SelectedEmployee != null) presenter.SelectWorkforceEmployee(SelectedEmployee);
            };
            xeroList.SelectedIndexChanged += (s, e) =>
            {
                if (!selecting && SelectedXeroEmployee != null) presenter.SelectXeroEmployee(SelectedXeroEmployee);
            };
            link.Click += OnLink;
            save.Click += (s, e) => presenter.Save();
            FormClosing += OnClosing;
        }

        private static ListView List()
        {
            return new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public void AttachPresenter(XeroPayrollLinkEmployeePresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void BeginUpdate()
        {
            workforceList.BeginUpdate();
            xeroList.BeginUpdate();
        }

        public void EndUpdate()
        {
            ShowEmployees();
            workforceList.EndUpdate();
            xeroList.EndUpdate();
        }

        public void Display()
        {
            ShowDialog();
        }

        public void AddEmployee(Employee employee)
        {
            employees.Add(employee);
            if (presenter.IsVisible(employee)) workforceList.Items.Add(Row(employee));
        }

        public void AddXeroEmployee(XeroLinkedEmployeeContainer employee)
        {
            xeroEmployees.Add(employee);
            if (presenter.IsVisible(employee)) xeroList.Items.Add(Row(employee));
        }

        public void DisplayWarning(string message, string caption)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ResetWorkforceEmployees()
        {
            employees.Clear();
            workforceList.Items.Clear();
        }

        public void ResetXeroEmployees()
        {
            xeroEmployees.Clear();
            xeroList.Items.Clear();
        }

        public void SelectWorkforceEmployee(Guid id)
        {
            Select(workforceList, id, o => ((Employee)o).Id);
        }

        public void SelectXeroEmployee(Guid id)
        {
            Select(xeroList, id, o => ((XeroLinkedEmployeeContainer)o).Id);
        }

        /// <summary>
        /// Chooses the shown row of the id; with none (an employee not linked) the choice stays.
        /// </summary>
        private void Select(ListView list, Guid id, Func<object, Guid> idOf)
        {
            ListViewItem row = list.Items.Cast<ListViewItem>().FirstOrDefault(o => idOf(o.Tag) == id);
            if (row == null)
            {
                return;
            }

            selecting = true;
            row.Selected = true;
            row.EnsureVisible();
            selecting = false;
        }

        private Employee SelectedEmployee
        {
            get { return workforceList.SelectedItems.Count == 0 ? null : (Employee)workforceList.SelectedItems[0].Tag; }
        }

        private XeroLinkedEmployeeContainer SelectedXeroEmployee
        {
            get { return xeroList.SelectedItems.Count == 0 ? null : (XeroLinkedEmployeeContainer)xeroList.SelectedItems[0].Tag; }
        }

        private ListViewItem Row(Employee employee)
        {
            XeroLinkedEmployeeContainer linked = xeroEmployees.FirstOrDefault(o => o.Id.ToString() == employee.PayrollCode);
            return new ListViewItem(new[] { employee.ToString(), linked == null ? string.Empty : Name(linked) }) { Tag = employee };
        }

        private static ListViewItem Row(XeroLinkedEmployeeContainer employee)
        {
            return new ListViewItem(Name(employee)) { Tag = employee };
        }

        private static string Name(XeroLinkedEmployeeContainer employee)
        {
            return employee.LastName + ", " + employee.FirstName;
        }

        /// <summary>
        /// Shows the employees that the presenter shows now, after a link or a change of Show all.
        /// </summary>
        private void ShowEmployees()
        {
            workforceList.Items.Clear();
            workforceList.Items.AddRange(employees.Where(o => presenter.IsVisible(o)).Select(o => Row(o)).ToArray());
            xeroList.Items.Clear();
            xeroList.Items.AddRange(xeroEmployees.Where(o => presenter.IsVisible(o)).Select(o => Row(o)).ToArray());
        }

        private void OnLink(object sender, EventArgs e)
        {
            if (SelectedEmployee == null || SelectedXeroEmployee == null)
            {
                DisplayWarning("Choose an employee on each side to link.", Text);
                return;
            }

            presenter.Link(SelectedXeroEmployee, SelectedEmployee);
            RequiresSave = true;
            ShowEmployees();
        }

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            if (!RequiresSave)
            {
                return;
            }

            if (MessageBox.Show(this, "Save the links made?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Save();
            }
            else
            {
                presenter.CancelChanges();
            }
        }
    }
}

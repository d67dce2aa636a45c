using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Commands;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Employees
{
    /// <summary>
    /// The employees of the group: their list, add, edit and delete through the employee record,
    /// the employee's clocking settings (the EditEmployee command), and sending an employee's
    /// details to the kiosks where the registration allows kiosks.
    /// </summary>
    public class EmployeeDetailsListView : Form, IEmployeeDetailsListView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button delete = new Button { Text = "Delete" };
        private readonly Button clocking = new Button { Text = "Clocking...", AutoSize = true };
        private readonly Button sendToKiosk = new Button { Text = "Send to Kiosk", AutoSize = true };
        private EmployeeDetailsListPresenter presenter;
        private EmployeeExportType[] exportTypes = new EmployeeExportType[0];

        public EmployeeDetailsListView()
        {
            Text = "Employees";
            ClientSize = new Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Surname", 160);
            list.Columns.Add("Preferred name", 140);
            list.Columns.Add("Payroll code", 100);
            list.Columns.Add("Default area", 160);
            list.Columns.Add("Status", 100);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, sendToKiosk, clocking, delete, edit, add });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += (s, e) => Run(() => presenter.Add());
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            clocking.Click += OnClocking;
            sendToKiosk.Click += (s, e) => Run(() => presenter.SendToKiosk(Selected));
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsDeleteEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = clocking.Enabled = value; }
        }

        public bool IsSendToKioskCommandVisible
        {
            get { return sendToKiosk.Visible; }
            set { sendToKiosk.Visible = value; }
        }

        public bool IsIntegratedWithSolvevio { get; set; }

        public void SetExportTypes(EmployeeExportType[] exports)
        {
            exportTypes = exports;
        }

        public void AttachPresenter(EmployeeDetailsListPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        public void AddEmployee(Employee emp)
        {
            var row = new ListViewItem { Tag = emp };
            row.SubItems.AddRange(new[] { string.Empty, string.Empty, string.Empty, string.Empty });
            Show(row, emp);
            list.Items.Add(row);
        }

        public void Update(Employee e)
        {
            ListViewItem row = Row(e);
            if (row == null)
            {
                AddEmployee(e);
            }
            else
            {
                row.Tag = e;
                Show(row, e);
            }
        }

        public void RemoveEmployee(Employee employee)
        {
            ListViewItem row = Row(employee);
            if (row != null)
            {
                list.Items.Remove(row);
            }
        }

        public void DisplayMessage(string message, string caption, MessageBoxIcon icon)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, icon);
        }

        private static void Show(ListViewItem row, Employee employee)
        {
            row.Text = employee.LastName;
            row.SubItems[1].Text = employee.FirstName;
            row.SubItems[2].Text = employee.PayrollCode;
            row.SubItems[3].Text = employee.DefaultArea.Description;
            row.SubItems[4].Text = Describe(employee.EmployeeStatusCode);
        }

        private static string Describe(EmploymentStatus status)
        {
            switch (status)
            {
                case EmploymentStatus.Active:
                    return "Active";
                case EmploymentStatus.InActive:
                    return "Inactive";
                case EmploymentStatus.Terminated:
                    return "Terminated";
                default:
                    return string.Empty;
            }
        }

        private ListViewItem Row(Employee employee)
        {
            return list.Items.Cast<ListViewItem>().FirstOrDefault(o => ((Employee)o.Tag).Id == employee.Id);
        }

        private Employee Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (Employee)list.SelectedItems[0].Tag; }
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, MainWindow.Cause(ex), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            Employee selected = Selected;
            if (selected != null)
            {
                Run(() => presenter.Edit(selected));
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            Employee selected = Selected;
            if (selected != null && MessageBox.Show(this, "Delete the employee '" + selected + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Run(() => presenter.Delete(selected));
            }
        }

        private void OnClocking(object sender, EventArgs e)
        {
            Employee selected = Selected;
            if (selected == null)
            {
                return;
            }

            Run(() =>
            {
                var command = IoC.Resolve<EditEmployee>();
                command.EmployeeId = selected.Id;
                command.Execute();
            });
        }
    }
}

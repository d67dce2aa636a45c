using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeMapping
{
    /// <summary>
    /// The employees beside the point of sale's users (read again from Solvevio on Reload): Link ties
    /// the selected employee to the selected user. Those already linked are left out unless Show all
    /// is ticked. Opened for the users only, it picks one user (OK).
    /// </summary>
    public class EmployeeMappingView : Form, IEmployeeMappingView
    {
        private readonly ListView employeeList = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly ListView userList = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly CheckBox showAll = new CheckBox { Text = "Show all", AutoSize = true, Margin = new Padding(6, 8, 6, 0) };
        private readonly Button link = new Button { Text = "Link" };
        private readonly SplitContainer panes = new SplitContainer { Dock = DockStyle.Fill };
        private readonly List<Employee> employees = new List<Employee>();
        private readonly List<PointOfSaleUser> users = new List<PointOfSaleUser>();
        private EmployeeMappingPresenter presenter;
        private bool remoteOnly;

        public EmployeeMappingView()
        {
            Text = "Point of Sale Users";
            ClientSize = new Size(760, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            employeeList.Columns.Add("Employee", 180);
            employeeList.Columns.Add("Payroll code", 80);
            employeeList.Columns.Add("Point of sale user", 120);
            userList.Columns.Add("User", 60);
            userList.Columns.Add("Short name", 140);
            userList.Columns.Add("Removed", 60);
            panes.Panel1.Controls.Add(employeeList);
            panes.Panel1.Controls.Add(new Label { Text = "Employees", Dock = DockStyle.Top, Height = 20 });
            panes.Panel2.Controls.Add(userList);
            panes.Panel2.Controls.Add(new Label { Text = "Point of sale users", Dock = DockStyle.Top, Height = 20 });

            var reload = new Button { Text = "Reload from Solvevio", Width = 140 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, ok, link, reload, showAll });
            Controls.Add(panes);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = close;

            employeeList.SelectedIndexChanged += (s, e) => { if (SelectedEmployee != null) presenter.SelectEmployee(SelectedEmployee); };
            userList.SelectedIndexChanged += (s, e) => { if (SelectedUser != null) presenter.SelectUser(SelectedUser); };
            showAll.CheckedChanged += (s, e) =>
            {
                presenter.DisplayAll = showAll.Checked;
                Fill();
            };
            reload.Click += (s, e) =>
            {
                presenter.ReloadSolvevioUsers();
                Fill();
            };
            link.Click += OnLink;
            Shown += (s, e) => panes.SplitterDistance = panes.Width / 2;
        }

        public bool RemoteOnly
        {
            get { return remoteOnly; }
            set
            {
                remoteOnly = value;
                panes.Panel1Collapsed = value;
                link.Visible = !value;
            }
        }

        public void AttachPresenter(EmployeeMappingPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            Fill();
            return ShowDialog() == DialogResult.OK;
        }

        public void AddEmployee(Employee employee)
        {
            employees.Add(employee);
        }

        public void AddUser(PointOfSaleUser user)
        {
            users.Add(user);
        }

        public void ClearRemoteUsers()
        {
            users.Clear();
            userList.Items.Clear();
        }

        /// <summary>
        /// Selects the point of sale user with this number, where it is listed.
        /// </summary>
        public void SelectUser(int user)
        {
            Select(userList, userList.Items.Cast<ListViewItem>().FirstOrDefault(o => ((PointOfSaleUser)o.Tag).UserId == user));
        }

        /// <summary>
        /// Selects the employee linked to the point of sale user with this Id, where one is listed.
        /// </summary>
        public void SelectEmployee(Guid id)
        {
            Select(employeeList, employeeList.Items.Cast<ListViewItem>().FirstOrDefault(o => ((Employee)o.Tag).PointOfSaleUser.Id == id));
        }

        private static void Select(ListView list, ListViewItem item)
        {
            if (item != null)
            {
                item.Selected = true;
                item.EnsureVisible();
            }
        }

        private Employee SelectedEmployee
        {
            get { return employeeList.SelectedItems.Count == 0 ? null : (Employee)employeeList.SelectedItems[0].Tag; }
        }

        private PointOfSaleUser SelectedUser
        {
            get { return userList.SelectedItems.Count == 0 ? null : (PointOfSaleUser)userList.SelectedItems[0].Tag; }
        }

        /// <summary>
        /// Lists the employees and users that are to be shown.
        /// </summary>
        private void Fill()
        {
            employeeList.BeginUpdate();
            employeeList.Items.Clear();
            foreach (Employee employee in employees.Where(o => presenter.IsVisible(o)))
            {
                var row = new ListViewItem(employee.ToString()) { Tag = employee };
                row.SubItems.Add(employee.PayrollCode);
                row.SubItems.Add(Describe(employee.PointOfSaleUser));
                employeeList.Items.Add(row);
            }

            employeeList.EndUpdate();

            userList.BeginUpdate();
            userList.Items.Clear();
            foreach (PointOfSaleUser user in users.Where(o => presenter.IsVisible(o)))
            {
                var row = new ListViewItem(user.UserId.ToString(CultureInfo.CurrentCulture)) { Tag = user };
                row.SubItems.Add(user.ShortName);
                row.SubItems.Add(user.IsRemoved ? "Yes" : string.Empty);
                userList.Items.Add(row);
            }

            userList.EndUpdate();
        }

        private string Describe(PointOfSaleUser linked)
        {
            if (linked.Id == Guid.Empty)
            {
                return string.Empty;
            }

            PointOfSaleUser user = users.FirstOrDefault(o => o.Id == linked.Id) ?? linked;
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", user.UserId, user.ShortName);
        }

        private void OnLink(object sender, EventArgs e)
        {
            presenter.Link(SelectedEmployee, SelectedUser);
            Fill();
        }
    }
}

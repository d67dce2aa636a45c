using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement.Views.EmployeeTypeEditor;

namespace WorkforceManagement.Views.EmployeeTypes
{
    /// <summary>
    /// The employee types: those that employees have (or all with "Show all"), with add and edit
    /// through the employee type editor, clone and delete.
    /// </summary>
    public class EmployeeTypeListView : Form, IEmployeeTypeListView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly List<EmployeeType> employeeTypes = new List<EmployeeType>();
        private readonly Dictionary<Guid, int> employeeCounts = new Dictionary<Guid, int>();
        private readonly CheckBox showAll = new CheckBox { Text = "Show all", AutoSize = true };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button clone = new Button { Text = "Clone" };
        private readonly Button delete = new Button { Text = "Delete" };
        private EmployeeTypeListPresenter presenter;

        public EmployeeTypeListView()
        {
            Text = "Employee Types";
            ClientSize = new Size(760, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 200);
            list.Columns.Add("Work type", 140);
            list.Columns.Add("Wage rate", 160);
            list.Columns.Add("Break time setup", 150);
            list.Columns.Add("Employees", 80);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, clone, edit, add, showAll });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += OnAdd;
            edit.Click += OnEdit;
            clone.Click += (s, e) => { if (Selected != null) presenter.Clone(Selected); };
            delete.Click += OnDelete;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
            showAll.CheckedChanged += (s, e) => presenter.DisplayAll = showAll.Checked;
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public bool IsDeleteEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        /// <summary>
        /// Adding covers cloning, which also makes a new employee type.
        /// </summary>
        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = clone.Enabled = value; }
        }

        public void AddEmployeeType(EmployeeType employeeType, int employeeCount)
        {
            employeeTypes.Add(employeeType);
            employeeCounts[employeeType.Id] = employeeCount;
            if (presenter.IsEmployeeTypeVisible(employeeType))
            {
                list.Items.Add(Row(employeeType));
            }
        }

        public void AttachPresenter(EmployeeTypeListPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void Clear()
        {
            employeeTypes.Clear();
            employeeCounts.Clear();
            list.Items.Clear();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void Filter()
        {
            list.Items.Clear();
            foreach (EmployeeType employeeType in employeeTypes.Where(presenter.IsEmployeeTypeVisible))
            {
                list.Items.Add(Row(employeeType));
            }
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void UpdateEmployeeType(EmployeeType employeeType)
        {
            int index = employeeTypes.FindIndex(o => o.Id == employeeType.Id);
            if (index >= 0)
            {
                employeeTypes[index] = employeeType;
                Filter();
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private ListViewItem Row(EmployeeType employeeType)
        {
            var row = new ListViewItem(employeeType.Description) { Tag = employeeType };
            row.SubItems.Add(employeeType.WorkType.Description);
            row.SubItems.Add(employeeType.WageRate.Description);
            row.SubItems.Add(employeeType.BreakTimeSetup.Description);
            int count;
            employeeCounts.TryGetValue(employeeType.Id, out count);
            row.SubItems.Add(count.ToString());
            return row;
        }

        private EmployeeType Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (EmployeeType)list.SelectedItems[0].Tag; }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<EmployeeTypePresenter>())
            {
                EmployeeType created = editor.Create();
                if (created != null)
                {
                    AddEmployeeType(created, 0);
                }
            }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<EmployeeTypePresenter>())
            {
                presenter.Update(editor.Edit(selected, presenter.GetEmployeeCount(selected)));
            }
        }

        /// <summary>
        /// The presenter deletes the employee type unless employees or rosters use it, and says so
        /// itself; the row goes when the type is gone.
        /// </summary>
        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null
                || MessageBox.Show(this, "Delete the employee type '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            presenter.Remove(selected);
            if (IoC.Resolve<IEmployeeTypeManager>().Retrieve(selected.Id) == null)
            {
                employeeTypes.Remove(selected);
                Filter();
            }
        }
    }
}

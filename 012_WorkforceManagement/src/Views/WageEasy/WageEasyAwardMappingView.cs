using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageEasy
{
    /// <summary>
    /// Maps each WageEasy award to an employee type and working hours: the awards, the employee
    /// types and working hours in use (all when shown all), Link for the three chosen; choosing an
    /// award chooses what it is mapped to.
    /// </summary>
    public class WageEasyAwardMappingView : Form, IWageEasyAwardMappingView
    {
        private readonly ListView awards = List();
        private readonly ListView employeeTypes = List();
        private readonly ListView workingHours = List();
        private readonly CheckBox displayAll = new CheckBox { Text = "Show all employee types and working hours", AutoSize = true, Dock = DockStyle.Top };
        private WageEasyAwardMappingPresenter presenter;

        public WageEasyAwardMappingView()
        {
            Text = "WageEasy Award Mapping";
            ClientSize = new Size(760, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            awards.Columns.Add("Award", 90);
            awards.Columns.Add("Description", 200);
            employeeTypes.Columns.Add("Employee type", 200);
            workingHours.Columns.Add("Working hours", 200);
            var lists = new TableLayoutPanel { ColumnCount = 3, RowCount = 1, Dock = DockStyle.Fill };
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            lists.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            lists.Controls.Add(awards, 0, 0);
            lists.Controls.Add(employeeTypes, 1, 0);
            lists.Controls.Add(workingHours, 2, 0);

            var link = new Button { Text = "Link" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, link });
            Controls.Add(lists);
            Controls.Add(displayAll);
            Controls.Add(buttons);
            CancelButton = close;

            displayAll.CheckedChanged += (s, e) =>
            {
                presenter.DisplayAll = displayAll.Checked;
                presenter.ReloadData();
            };
            awards.SelectedIndexChanged += (s, e) => presenter?.SelectWageEasyAward(Selected<WageEasyAward>(awards));
            employeeTypes.SelectedIndexChanged += (s, e) => presenter?.SelectEmployeeType(Selected<EmployeeType>(employeeTypes));
            workingHours.SelectedIndexChanged += (s, e) => presenter?.SelectWorkingHours(Selected<WorkingHours>(workingHours));
            link.Click += (s, e) => presenter.Link(Selected<WageEasyAward>(awards), Selected<EmployeeType>(employeeTypes), Selected<WorkingHours>(workingHours));
        }

        private static ListView List()
        {
            return new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        }

        private static T Selected<T>(ListView list) where T : class
        {
            return list.SelectedItems.Count == 0 ? null : (T)list.SelectedItems[0].Tag;
        }

        private static void Select(ListView list, Func<object, bool> isRow)
        {
            foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Where(o => isRow(o.Tag)))
            {
                row.Selected = true;
                row.EnsureVisible();
            }
        }

        public void AttachPresenter(WageEasyAwardMappingPresenter presenter)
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

        public void AddEmployeeType(EmployeeType employeeType)
        {
            if (presenter.IsVisible(employeeType)) employeeTypes.Items.Add(new ListViewItem(employeeType.Description) { Tag = employeeType });
        }

        public void AddWorkingHours(WorkingHours workingHours)
        {
            if (presenter.IsVisible(workingHours)) this.workingHours.Items.Add(new ListViewItem(workingHours.Description) { Tag = workingHours });
        }

        public void AddWageEasyAward(WageEasyAward wageEasyAward)
        {
            awards.Items.Add(new ListViewItem(new[] { wageEasyAward.WageEasyAwardKey, wageEasyAward.Description }) { Tag = wageEasyAward });
        }

        public void ClearWageEasyAwards()
        {
            awards.Items.Clear();
        }

        public void ClearEmployeeTypes()
        {
            employeeTypes.Items.Clear();
        }

        public void ClearWorkingHours()
        {
            workingHours.Items.Clear();
        }

        public void SelectWorkingHours(Guid id)
        {
            Select(workingHours, o => ((WorkingHours)o).Id == id);
        }

        public void SelectEmployeeType(Guid id)
        {
            Select(employeeTypes, o => ((EmployeeType)o).Id == id);
        }

        public void SelectWageEasyAward(string key)
        {
            Select(awards, o => ((WageEasyAward)o).WageEasyAwardKey == key);
        }
    }
}

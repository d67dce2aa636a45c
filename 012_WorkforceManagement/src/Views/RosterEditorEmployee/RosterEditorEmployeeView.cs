using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.RosterEditorEmployee
{
    /// <summary>
    /// The week's roster seen by employee: a row per employee of the site and a column per day
    /// with the employee's shifts, filtered by site, department, area and employee, week by week.
    /// A double-click on an employee's day opens the shift editor for that employee and day; the
    /// changed weeks' costs are recalculated when the screen closes.
    /// </summary>
    public class RosterEditorEmployeeView : Form, IRosterEditorEmployeeView
    {
        private const string All = "<All>";

        private readonly ComboBox sites = NewCombo();
        private readonly ComboBox departments = NewCombo();
        private readonly ComboBox areas = NewCombo();
        private readonly ComboBox employees = NewCombo();
        private readonly Button previous = new Button { Text = "<", Width = 30 };
        private readonly DateTimePicker weekending = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly Button next = new Button { Text = ">", Width = 30 };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly List<Employee> shown = new List<Employee>();
        private DateTime week;
        private bool filling;
        private RosterEditorEmployeePresenter presenter;

        public RosterEditorEmployeeView()
        {
            Text = "Roster by Employee";
            ClientSize = new Size(1020, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.AddRange(new Control[]
            {
                Caption("Site"), sites, Caption("Department"), departments, Caption("Area"), areas, Caption("Employee"), employees
            });
            top.SetFlowBreak(employees, true);
            top.Controls.AddRange(new Control[]
            {
                Caption("Week ending"), previous, weekending, next
            });

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            buttons.Controls.Add(new Label { Text = "Double-click a day to edit the employee's shifts.", AutoSize = true, Margin = new Padding(3, 9, 30, 0) });
            Controls.Add(list);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectedIndexChanged += (s, e) => { if (!filling && sites.SelectedItem is Area) presenter.SetSelectedSite((Area)sites.SelectedItem); };
            departments.SelectedIndexChanged += (s, e) => { if (!filling) presenter.SetSelectedDepartment(departments.SelectedItem as Area); };
            areas.SelectedIndexChanged += (s, e) => { if (!filling) presenter.SetSelectedArea(areas.SelectedItem as Area); };
            employees.SelectedIndexChanged += (s, e) => { if (!filling) presenter.SetSelectedEmployee(employees.SelectedItem as Employee); };
            previous.Click += (s, e) => presenter.NavigatePreviousDate();
            next.Click += (s, e) => presenter.NavigateNextDate();
            weekending.ValueChanged += (s, e) => { if (!filling) presenter.NavigateToDate(weekending.Value.Date); };
            list.MouseDoubleClick += OnEditDay;
            FormClosing += (s, e) => { if (presenter != null) presenter.CalculateCosts(); };
        }

        private static ComboBox NewCombo()
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(6, 6, 2, 0) };
        }

        public void AttachPresenter(RosterEditorEmployeePresenter presenter)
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

        /// <summary>
        /// The columns of the week ending, with no rows yet.
        /// </summary>
        public void InitView(DateTime weekEnding)
        {
            week = weekEnding.Date;
            list.Items.Clear();
            list.Columns.Clear();
            list.Columns.Add("Employee", 160);
            for (int day = -6; day <= 0; day++)
            {
                list.Columns.Add(week.AddDays(day).ToString("ddd d/MM", CultureInfo.CurrentCulture), 120);
            }
        }

        public void SetSites(IEnumerable<Area> sites, Area currentSite)
        {
            Fill(this.sites, sites.Cast<object>(), o => ((Area)o).Id == currentSite.Id);
        }

        public void SetDepartments(IEnumerable<Area> departments)
        {
            Fill(this.departments, new object[] { All }.Concat(departments), o => false);
        }

        /// <summary>
        /// The areas, with the area that the presenter filters by still selected.
        /// </summary>
        public void SetAreas(IEnumerable<Area> areas)
        {
            Fill(this.areas, new object[] { All }.Concat(areas), o => o is Area && ((Area)o).Id == presenter.FilterByAreaId);
        }

        public void SetEmployees(IEnumerable<Employee> employees)
        {
            shown.Clear();
            shown.AddRange(employees.OrderBy(o => o.LastName).ThenBy(o => o.FirstName));
            ReSetEmployeesDropdown(shown);
            Filter();
        }

        public void ReSetEmployeesDropdown(IEnumerable<Employee> employees)
        {
            Guid selected = this.employees.SelectedItem is Employee ? ((Employee)this.employees.SelectedItem).Id : Guid.Empty;
            Fill(this.employees, new object[] { All }.Concat(employees), o => o is Employee && ((Employee)o).Id == selected);
        }

        /// <summary>
        /// The date the screen navigates from: shown in the date picker, whose change navigates the
        /// presenter to it.
        /// </summary>
        public void SetNavigationDate(DateTime date)
        {
            weekending.Value = date;
        }

        /// <summary>
        /// A row, with no shifts, for each employee that the presenter's filters show.
        /// </summary>
        public void Filter()
        {
            list.Items.Clear();
            foreach (Employee employee in shown.Where(o => presenter.IsVisible(o)))
            {
                var row = new ListViewItem(employee.ToString()) { Tag = employee };
                for (int day = 0; day < 7; day++)
                {
                    row.SubItems.Add(string.Empty);
                }
                list.Items.Add(row);
            }
        }

        public void ResetEmployee(Employee employee)
        {
            ListViewItem row = Row(employee);
            if (row != null)
            {
                for (int day = 1; day <= 7; day++)
                {
                    row.SubItems[day].Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// The shift's times and area in its employee's row under its day.
        /// </summary>
        public void AddDetail(RosterDetail rosterDetail)
        {
            ListViewItem row = Row(rosterDetail.Employee);
            int day = (rosterDetail.RosterDetailDate.Date - week.AddDays(-6)).Days + 1;
            if (row == null || day < 1 || day > 7)
            {
                return;
            }

            string shift = string.Format(CultureInfo.CurrentCulture, "{0:HH:mm}-{1:HH:mm} {2}",
                rosterDetail.Scheduled.Clock.Start, rosterDetail.Scheduled.Clock.End, rosterDetail.Area != null ? rosterDetail.Area.Description : string.Empty);
            string cell = row.SubItems[day].Text;
            row.SubItems[day].Text = cell.Length == 0 ? shift : cell + "; " + shift;
        }

        private ListViewItem Row(Employee employee)
        {
            if (employee == null)
            {
                return null;
            }

            return list.Items.Cast<ListViewItem>().FirstOrDefault(o => ((Employee)o.Tag).Id == employee.Id);
        }

        private void Fill(ComboBox combo, IEnumerable<object> items, Func<object, bool> isSelected)
        {
            filling = true;
            try
            {
                combo.Items.Clear();
                foreach (object item in items)
                {
                    combo.Items.Add(item);
                    if (isSelected(item))
                    {
                        combo.SelectedItem = item;
                    }
                }

                if (combo.SelectedIndex < 0 && combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }
            }
            finally
            {
                filling = false;
            }
        }

        /// <summary>
        /// Opens the shift editor for the employee and day double-clicked; when it changed the
        /// roster, the week is costed again on closing and the shifts are read again.
        /// </summary>
        private void OnEditDay(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = list.HitTest(e.Location);
            if (hit.Item == null || hit.SubItem == null)
            {
                return;
            }

            int day = hit.Item.SubItems.IndexOf(hit.SubItem);
            if (day < 1)
            {
                return;
            }

            var employee = (Employee)hit.Item.Tag;
            bool modified;
            using (var editor = IoC.Resolve<RosterDetailEditorPresenter>())
            {
                modified = editor.Display(employee, week.AddDays(day - 7), week, presenter.WorkableAreas,
                    (Area)sites.SelectedItem, departments.SelectedItem as Area, areas.SelectedItem as Area);
            }

            if (modified)
            {
                if (!presenter.Weekendings.Contains(presenter.PeriodEnding))
                {
                    presenter.Weekendings.Add(presenter.PeriodEnding);
                }

                BeginUpdate();
                try
                {
                    foreach (ListViewItem row in list.Items)
                    {
                        ResetEmployee((Employee)row.Tag);
                    }
                    presenter.RefreshRosterDetail();
                }
                finally
                {
                    EndUpdate();
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// The employees who can work a shift or a roster's day, each in each of their classifications,
    /// with how suitable they are and their hours of the week; the suitable ones unless all are
    /// asked for. The employee chosen (or, when adding to a roster, each one ticked) is selected.
    /// </summary>
    public class EmployeeAvailabilityListView : Form, IEmployeeAvailabilityListView
    {
        private static readonly string[] Suitabilities =
        {
            "Available", "Partially available", "Wage rates do not match", "Not of the employee type", "Already scheduled",
            "Conflicts with the calendar", "Rostered day off", "Does not work in the area", "Employee type not of the area"
        };

        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly CheckBox showAll = new CheckBox { Text = "Show all employees", AutoSize = true, Padding = new Padding(6) };
        private readonly Button select = new Button { Text = "Select" };
        private readonly List<EmployeeAvailabilityRecord> records = new List<EmployeeAvailabilityRecord>();
        private readonly List<EmployeeAvailabilityRecord> selected = new List<EmployeeAvailabilityRecord>();
        private EmployeeAvailabilityListPresenter presenter;
        private bool singleSelectMode;

        public EmployeeAvailabilityListView()
        {
            Text = "Available Employees";
            ClientSize = new Size(860, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Employee", 180);
            list.Columns.Add("Classification", 200);
            list.Columns.Add("Suitability", 130);
            list.Columns.Add("Availability", 150);
            list.Columns.Add("Scheduled", 70, HorizontalAlignment.Right);
            list.Columns.Add("Actual", 60, HorizontalAlignment.Right);
            list.Columns.Add("Rate", 60, HorizontalAlignment.Right);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, select, showAll });
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = select;
            CancelButton = cancel;

            showAll.CheckedChanged += (s, e) => presenter.DisplayAll = showAll.Checked;
            select.Click += (s, e) => OnSelect();
            list.DoubleClick += (s, e) =>
            {
                if (singleSelectMode) OnSelect();
            };
        }

        public bool SingleSelectMode
        {
            get { return singleSelectMode; }
            set { singleSelectMode = value; }
        }

        public bool CanViewFinancials
        {
            get { return list.Columns[6].Width > 0; }
            set { list.Columns[6].Width = value ? 60 : 0; }
        }

        public void AttachPresenter(EmployeeAvailabilityListPresenter presenter)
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

        /// <summary>
        /// A single choice is made by selecting a row; employees to add to a roster are ticked.
        /// </summary>
        public void SetupStyles()
        {
            list.LabelEdit = false;
            list.CheckBoxes = !singleSelectMode;
        }

        public void AddRecord(EmployeeAvailabilityRecord record)
        {
            records.Add(record);
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void Filter()
        {
            list.Items.Clear();
            foreach (EmployeeAvailabilityRecord record in records.Where(o => presenter.IsVisible(o)))
            {
                list.Items.Add(Row(record));
            }
        }

        public void SortGrid()
        {
            records.Sort();
            Filter();
        }

        public void SelectRecord(EmployeeAvailabilityRecord record)
        {
            if (!selected.Contains(record))
            {
                selected.Add(record);
            }

            MarkRow(record);
        }

        public void DeselectRecord(EmployeeAvailabilityRecord record)
        {
            selected.Remove(record);
            MarkRow(record);
        }

        private ListViewItem Row(EmployeeAvailabilityRecord record)
        {
            var row = new ListViewItem(record.Employee.ToString()) { Tag = record };
            row.SubItems.Add(record.Classification.ToString());
            int suitability = (int)record.Suitability;
            row.SubItems.Add(suitability >= 0 && suitability < Suitabilities.Length ? Suitabilities[suitability] : record.Suitability.ToString());
            row.SubItems.Add(record.AvailabilityString);
            row.SubItems.Add(record.ScheduledHours.ToString("0.00"));
            row.SubItems.Add(record.ActualHours.ToString("0.00"));
            row.SubItems.Add(record.WageRate == 0 ? string.Empty : record.WageRate.ToString("0.00"));

            int argb = WorkTypeColour(record.Employee.WorkTypeId);
            if (argb != 0 && argb != -1)
            {
                row.BackColor = Color.FromArgb(argb);
            }

            if (selected.Contains(record))
            {
                row.Font = new Font(list.Font, FontStyle.Bold);
                row.Checked = true;
            }

            return row;
        }

        private int WorkTypeColour(int workTypeId)
        {
            switch ((WorkTypeCode)workTypeId)
            {
                case WorkTypeCode.Casual:
                    return presenter.CasualARGB;
                case WorkTypeCode.PartTime:
                    return presenter.PartTimeARGB;
                case WorkTypeCode.FullTime:
                    return presenter.FullTimeARGB;
                case WorkTypeCode.Salary:
                    return presenter.SalaryARGB;
                default:
                    return 0;
            }
        }

        private void MarkRow(EmployeeAvailabilityRecord record)
        {
            foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Where(o => o.Tag == record))
            {
                row.Font = new Font(list.Font, selected.Contains(record) ? FontStyle.Bold : FontStyle.Regular);
                row.Checked = selected.Contains(record);
            }
        }

        /// <summary>
        /// Selects the employee chosen, or each employee ticked, and closes.
        /// </summary>
        private void OnSelect()
        {
            IEnumerable<ListViewItem> rows = singleSelectMode ? list.SelectedItems.Cast<ListViewItem>() : list.CheckedItems.Cast<ListViewItem>();
            List<EmployeeAvailabilityRecord> chosen = rows.Select(o => (EmployeeAvailabilityRecord)o.Tag).Where(o => !selected.Contains(o)).ToList();
            if (!chosen.Any())
            {
                return;
            }

            foreach (EmployeeAvailabilityRecord record in chosen)
            {
                presenter.SelectRecord(record);
            }

            DialogResult = DialogResult.OK;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ReportModel;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Reports
{
    /// <summary>
    /// A report's criteria: the site, the period (week ending, day, date range or standard working
    /// week), the sort field, the filter and sub-filter with their values (or all), the report's
    /// options, and the explanation of what the report will show.
    /// </summary>
    public class ReportParameterView : Form, IReportParameterView
    {
        private readonly ComboBox sites = NewCombo();
        private readonly ComboBox periodTypes = NewCombo();
        private readonly Label rangeStartLabel = new Label { AutoSize = true, Margin = new Padding(8, 6, 4, 0) };
        private readonly DateTimePicker rangeStart = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly FlowLayoutPanel rangeEndPanel = NewRow();
        private readonly DateTimePicker rangeEnd = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly FlowLayoutPanel templatePanel = NewRow();
        private readonly ComboBox templates = NewCombo();
        private readonly FlowLayoutPanel dates = NewRow();
        private readonly FlowLayoutPanel rangeStartPanel = NewRow();
        private readonly ComboBox sortFields = NewCombo();
        private readonly ComboBox filters = NewCombo();
        private readonly CheckBox allFilterResults = new CheckBox { Text = "All", AutoSize = true, Checked = true };
        private readonly ListBox filterResults = new ListBox { Width = 300, Height = 90, Enabled = false };
        private readonly ComboBox subFilters = NewCombo();
        private readonly CheckBox allSubFilterResults = new CheckBox { Text = "All", AutoSize = true, Checked = true };
        private readonly ListBox subFilterResults = new ListBox { Width = 300, Height = 90, Enabled = false };
        private readonly FlowLayoutPanel options = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown };
        private readonly Label explanation = new Label { Dock = DockStyle.Bottom, Height = 70, Padding = new Padding(8) };
        private ReportParameterPresenter presenter;

        public ReportParameterView()
        {
            ClientSize = new Size(680, 620);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            sortFields.DisplayMember = "Caption";
            filters.DisplayMember = "Name";
            subFilters.DisplayMember = "Name";

            rangeStartPanel.Controls.AddRange(new Control[] { rangeStartLabel, rangeStart });
            rangeEndPanel.Controls.AddRange(new Control[] { NewLabel("To"), rangeEnd });
            templatePanel.Controls.AddRange(new Control[] { NewLabel("Standard working week"), templates });
            dates.Controls.AddRange(new Control[] { periodTypes, rangeStartPanel, rangeEndPanel, templatePanel });

            var grid = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8), AutoScroll = true };
            AddRow(grid, "Site", sites);
            AddRow(grid, "Period", dates);
            AddRow(grid, "Sort by", sortFields);
            AddRow(grid, "Filter", Row(filters, allFilterResults));
            AddRow(grid, string.Empty, filterResults);
            AddRow(grid, "Sub-filter", Row(subFilters, allSubFilterResults));
            AddRow(grid, string.Empty, subFilterResults);
            AddRow(grid, "Options", options);

            var info = new Button { Text = "Info..." };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, info });
            Controls.Add(grid);
            Controls.Add(explanation);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            info.Click += (s, e) => presenter.DisplayInfoView();
            sites.SelectionChangeCommitted += (s, e) => presenter.ChangeSite((Area)sites.SelectedItem);
            periodTypes.SelectionChangeCommitted += (s, e) => presenter.ChangePeriodType((DatePeriodType)periodTypes.SelectedItem);
            rangeStart.ValueChanged += (s, e) => presenter.SetRangeStart(rangeStart.Value);
            rangeEnd.ValueChanged += (s, e) => presenter.SetRangeEnd(rangeEnd.Value);
            templates.SelectionChangeCommitted += (s, e) => presenter.SetTemplateWeekNumber((int)templates.SelectedItem);
            sortFields.SelectionChangeCommitted += (s, e) => presenter.SetSortField((SortField)sortFields.SelectedItem);
            filters.SelectionChangeCommitted += (s, e) => presenter.ExecuteFilter((IReportFilter)filters.SelectedItem);
            subFilters.SelectionChangeCommitted += (s, e) => presenter.ExecuteSubFilter((IReportFilter)subFilters.SelectedItem);
            allFilterResults.Click += (s, e) => presenter.SetIsFilteredByAll(allFilterResults.Checked);
            allSubFilterResults.Click += (s, e) => presenter.SetIsSubFilteredByAll(allSubFilterResults.Checked);
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Explanation
        {
            get { return explanation.Text; }
            set { explanation.Text = value; }
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout();
        }

        public void AttachPresenter(ReportParameterPresenter presenter)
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

        public void AddSite(Area site, bool isSelected)
        {
            Add(sites, site, isSelected);
        }

        public void AddDatePeriodType(DatePeriodType value, bool isSelected)
        {
            Add(periodTypes, value, isSelected);
        }

        public void ClearDatePeriodTypes()
        {
            periodTypes.Items.Clear();
        }

        public DatePeriodType DatePeriodType
        {
            get { return periodTypes.SelectedItem == null ? default(DatePeriodType) : (DatePeriodType)periodTypes.SelectedItem; }
            set { periodTypes.SelectedItem = value; }
        }

        public bool IsDateSelectionVisible
        {
            get { return dates.Visible; }
            set { dates.Visible = value; }
        }

        public bool IsRangeStartVisible
        {
            get { return rangeStartPanel.Visible; }
            set { rangeStartPanel.Visible = value; }
        }

        public bool IsRangeEndVisible
        {
            get { return rangeEndPanel.Visible; }
            set { rangeEndPanel.Visible = value; }
        }

        public bool IsTemplateVisible
        {
            get { return templatePanel.Visible; }
            set { templatePanel.Visible = value; }
        }

        /// <summary>
        /// Whether the first date is a week ending rather than a day or the start of a range.
        /// </summary>
        public bool IsWeekending
        {
            get { return rangeStartLabel.Text == "Week ending"; }
            set { rangeStartLabel.Text = value ? "Week ending" : "Date"; }
        }

        public DateTime RangeStart
        {
            get { return rangeStart.Value; }
            set { rangeStart.Value = value; }
        }

        public DateTime OnDate
        {
            get { return rangeStart.Value; }
            set { rangeStart.Value = value; }
        }

        public DateTime Weekending
        {
            get { return rangeStart.Value; }
            set { rangeStart.Value = value; }
        }

        public DateTime RangeEnd
        {
            get { return rangeEnd.Value; }
            set { rangeEnd.Value = value; }
        }

        public void AddTemplateRoster(int weekNumber, bool isSelected)
        {
            Add(templates, weekNumber, isSelected);
        }

        public int TemplateWeekNumber
        {
            get { return templates.SelectedItem == null ? 0 : (int)templates.SelectedItem; }
            set { templates.SelectedItem = value; }
        }

        public void AddSortField(SortField sortField)
        {
            Add(sortFields, sortField, sortField.IsSelected);
        }

        /// <summary>
        /// The option's caption and its choices; choosing one marks it selected and the others not.
        /// </summary>
        public void AddOption(int index, CustomReportOption option)
        {
            var choices = NewCombo();
            choices.DisplayMember = "Caption";
            foreach (ReportParameter parameter in option.Parameters)
            {
                Add(choices, parameter, parameter.IsSelected);
            }

            choices.SelectionChangeCommitted += (s, e) =>
            {
                foreach (ReportParameter parameter in option.Parameters)
                {
                    parameter.IsSelected = parameter == choices.SelectedItem;
                }
            };
            options.Controls.Add(Row(NewLabel(option.Caption), choices));
        }

        public void AddFilter(IReportFilter filter, bool isSelected)
        {
            Add(filters, filter, isSelected);
        }

        public void AddSubFilter(IReportFilter filter, bool isSelected)
        {
            Add(subFilters, filter, isSelected);
        }

        public IReportFilter SelectedFilter
        {
            get { return (IReportFilter)filters.SelectedItem; }
        }

        public IReportFilter SelectedSubFilter
        {
            get { return (IReportFilter)subFilters.SelectedItem; }
        }

        public bool IsFilterSelectionEnabled
        {
            get { return filterResults.Enabled; }
            set
            {
                filterResults.Enabled = value;
                allFilterResults.Checked = !value;
            }
        }

        public bool IsSubFilterSelectionEnabled
        {
            get { return subFilterResults.Enabled; }
            set
            {
                subFilterResults.Enabled = value;
                allSubFilterResults.Checked = !value;
            }
        }

        public bool IsAllowMultiSelect
        {
            get { return filterResults.SelectionMode == SelectionMode.MultiExtended; }
            set { SetMultiSelect(filterResults, value); }
        }

        public bool IsAllowMultiSelectSubFilter
        {
            get { return subFilterResults.SelectionMode == SelectionMode.MultiExtended; }
            set { SetMultiSelect(subFilterResults, value); }
        }

        public void ClearFilterResults()
        {
            filterResults.Items.Clear();
        }

        public void ClearSubFilterResults()
        {
            subFilterResults.Items.Clear();
        }

        public void AddFilterResult(FilterResult result)
        {
            AddFilterResult(result, false);
        }

        public void AddFilterResult(FilterResult result, bool isSelected)
        {
            filterResults.SetSelected(filterResults.Items.Add(result), isSelected);
        }

        public void AddSubFilterResult(FilterResult result, bool isSelected)
        {
            subFilterResults.SetSelected(subFilterResults.Items.Add(result), isSelected);
        }

        public IEnumerable<FilterResult> FilterResults
        {
            get { return filterResults.SelectedItems.Cast<FilterResult>().ToList(); }
        }

        public IEnumerable<FilterResult> SubFilterResults
        {
            get { return subFilterResults.SelectedItems.Cast<FilterResult>().ToList(); }
        }

        public IEnumerable<FilterResult> AllSubFilterResults
        {
            get { return subFilterResults.Items.Cast<FilterResult>().ToList(); }
        }

        /// <summary>
        /// Switches the list between one and many selected values, keeping what was selected.
        /// </summary>
        private static void SetMultiSelect(ListBox list, bool multiSelect)
        {
            var selected = list.SelectedIndices.Cast<int>().ToList();
            list.SelectionMode = multiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
            foreach (int index in multiSelect ? selected : selected.Take(1))
            {
                list.SetSelected(index, true);
            }
        }

        private static void Add(ComboBox combo, object item, bool isSelected)
        {
            int index = combo.Items.Add(item);
            if (isSelected)
            {
                combo.SelectedIndex = index;
            }
        }

        private static void AddRow(TableLayoutPanel grid, string caption, Control control)
        {
            grid.Controls.Add(NewLabel(caption));
            grid.Controls.Add(control);
        }

        private static FlowLayoutPanel Row(params Control[] controls)
        {
            var row = NewRow();
            row.Controls.AddRange(controls);
            return row;
        }

        private static FlowLayoutPanel NewRow()
        {
            return new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
        }

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(0, 6, 8, 0) };
        }

        private static ComboBox NewCombo()
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        }
    }
}

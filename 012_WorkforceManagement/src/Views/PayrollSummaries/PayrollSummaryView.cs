using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollSummaries
{
    /// <summary>
    /// The payroll summary of a pay period: per pay item category the calculated and actual hours
    /// and amounts of a site (all its areas) or of one area, against the revenue of the period. An
    /// area's summary and revenue may be edited and saved; the revenue and the summary are reloaded
    /// from the finalised payroll.
    /// </summary>
    public class PayrollSummaryView : Form, IPayrollSummaryView
    {
        private const int FirstValueColumn = 1;

        private readonly ComboBox site = new ComboBox { Left = 60, Top = 10, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox area = new ComboBox { Left = 290, Top = 10, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DateTimePicker currentDate = new DateTimePicker { Left = 550, Top = 10, Width = 120, Format = DateTimePickerFormat.Short };
        private readonly DataGridView summary = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.CellSelect
        };
        private readonly TextBox revenue = new TextBox { Left = 75, Top = 8, Width = 110, TextAlign = HorizontalAlignment.Right };
        private readonly Label totals = new Label { Left = 200, Top = 11, Width = 500 };
        private readonly Button save = new Button { Text = "Save" };
        private PayrollSummaryPresenter presenter;
        private decimal revenueTotal;
        private bool isEditingEnabled;
        private bool requiresSave;
        private bool isWarned;
        private int updating;

        public PayrollSummaryView()
        {
            Text = "Payroll Summary";
            ClientSize = new Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            summary.Columns.Add("Category", "Category");
            summary.Columns.Add("CalculatedHours", "Calculated hours");
            summary.Columns.Add("CalculatedAmount", "Calculated amount");
            summary.Columns.Add("ActualHours", "Actual hours");
            summary.Columns.Add("ActualAmount", "Actual amount");
            summary.Columns[0].Width = 200;
            summary.Columns[0].ReadOnly = true;
            for (int column = FirstValueColumn; column < summary.Columns.Count; column++)
            {
                summary.Columns[column].Width = 130;
                summary.Columns[column].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                summary.Columns[column].DefaultCellStyle.Format = "0.00";
            }

            var top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.AddRange(new Control[]
            {
                new Label { Text = "Site", Left = 12, Top = 13, Width = 45 }, site,
                new Label { Text = "Area", Left = 250, Top = 13, Width = 38 }, area,
                new Label { Text = "Period ending", Left = 462, Top = 13, Width = 85 }, currentDate
            });
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            bottom.Controls.AddRange(new Control[] { new Label { Text = "Revenue", Left = 12, Top = 11, Width = 60 }, revenue, totals });
            var reloadRevenue = new Button { Text = "Reload Revenue", Width = 110 };
            var reloadSummary = new Button { Text = "Reload Summary", Width = 110 };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, reloadSummary, reloadRevenue });
            Controls.Add(summary);
            Controls.Add(top);
            Controls.Add(bottom);
            Controls.Add(buttons);
            CancelButton = close;

            site.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && site.SelectedItem != null) presenter.ChangeSite((Area)site.SelectedItem); };
            area.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && area.SelectedItem != null) presenter.ChangeArea((Area)area.SelectedItem); };
            currentDate.ValueChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SetWeekending(currentDate.Value.Date); };
            revenue.Validating += (s, e) => CommitRevenue();
            summary.CellEndEdit += OnCellEndEdit;
            save.Click += (s, e) =>
            {
                if (CommitRevenue())
                {
                    summary.EndEdit();
                    presenter.Save();
                }
            };
            reloadRevenue.Click += (s, e) => presenter.ReloadRevenue();
            reloadSummary.Click += (s, e) => presenter.ReloadPayrollSummary();
            RequiresSave = false;
            IsEditingEnabled = false;
        }

        public decimal RevenueTotal
        {
            get { return revenueTotal; }
            set
            {
                revenueTotal = value;
                revenue.Text = value.ToString("0.00", CultureInfo.CurrentCulture);
                ShowTotals();
            }
        }

        public bool IsEditingEnabled
        {
            get { return isEditingEnabled; }
            set
            {
                isEditingEnabled = value;
                summary.ReadOnly = !value;
                summary.Columns[0].ReadOnly = true;
                revenue.ReadOnly = !value;
            }
        }

        public DateTime CurrentDate
        {
            get { return currentDate.Value.Date; }
            set
            {
                updating++;
                try
                {
                    currentDate.Value = value;
                }
                finally
                {
                    updating--;
                }
            }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = save.Enabled = value; }
        }

        public void AttachPresenter(PayrollSummaryPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void BeginUpdate()
        {
            updating++;
        }

        public void EndUpdate()
        {
            if (updating > 0)
            {
                updating--;
            }
        }

        public void AddSite(Area area, bool isSelected)
        {
            updating++;
            try
            {
                site.Items.Add(area);
                if (isSelected)
                {
                    site.SelectedItem = area;
                }
            }
            finally
            {
                updating--;
            }
        }

        public void SelectSite(Area site)
        {
            updating++;
            try
            {
                this.site.SelectedItem = this.site.Items.Cast<Area>().FirstOrDefault(o => o.Id == site.Id);
            }
            finally
            {
                updating--;
            }
        }

        public void ClearAreas()
        {
            area.Items.Clear();
        }

        public void AddArea(Area area, bool isSelected)
        {
            updating++;
            try
            {
                this.area.Items.Add(area);
                if (isSelected)
                {
                    this.area.SelectedItem = area;
                }
            }
            finally
            {
                updating--;
            }
        }

        public void SelectArea(Area area)
        {
            updating++;
            try
            {
                this.area.SelectedItem = this.area.Items.Contains(area) ? area : this.area.Items.Cast<Area>().FirstOrDefault(o => o.Id == area.Id);
            }
            finally
            {
                updating--;
            }
        }

        public void ClearGrid()
        {
            summary.Rows.Clear();
            ShowTotals();
        }

        public void AddPayrollSummary(Collection<PayrollSummary> paySumList)
        {
            foreach (PayrollSummary item in paySumList)
            {
                int index = summary.Rows.Add(item.Category.Description, item.CalculatedHours, item.CalculatedAmount, item.ActualHours, item.ActualAmount);
                summary.Rows[index].Tag = item;
            }

            ShowTotals();
        }

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string title)
        {
            isWarned = true;
            MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private IEnumerable<PayrollSummary> Items
        {
            get { return summary.Rows.Cast<DataGridViewRow>().Select(o => (PayrollSummary)o.Tag); }
        }

        /// <summary>
        /// The actual hours and amount of the rows, and the amount as a part of the revenue.
        /// </summary>
        private void ShowTotals()
        {
            decimal hours = Items.Sum(o => o.ActualHours), amount = Items.Sum(o => o.ActualAmount);
            totals.Text = string.Format(CultureInfo.CurrentCulture, "Actual: {0:0.00} hours, {1:0.00}{2}", hours, amount,
                revenueTotal == 0 ? string.Empty : string.Format(CultureInfo.CurrentCulture, " ({0:0.0}% of revenue)", amount * 100 / revenueTotal));
        }

        private bool CommitRevenue()
        {
            if (presenter == null || revenue.ReadOnly)
            {
                return true;
            }

            decimal value;
            if (!decimal.TryParse(revenue.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                MessageBox.Show(this, "The revenue must be an amount.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (value != revenueTotal)
            {
                // The presenter warns of an amount it does not take; the revenue shown stays.
                isWarned = false;
                presenter.SetPayRevenue(value);
                if (isWarned)
                {
                    revenue.Text = revenueTotal.ToString("0.00", CultureInfo.CurrentCulture);
                    return false;
                }

                revenueTotal = value;
                ShowTotals();
            }

            return true;
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = summary.Rows[e.RowIndex];
            var item = (PayrollSummary)row.Tag;
            decimal value;
            if (!decimal.TryParse(Convert.ToString(row.Cells[e.ColumnIndex].Value, CultureInfo.CurrentCulture), NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                MessageBox.Show(this, "The hours and amounts must be numbers.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                row.Cells[e.ColumnIndex].Value = Value(item, e.ColumnIndex);
                return;
            }

            switch (e.ColumnIndex)
            {
                case 1:
                    item.CalculatedHours = value;
                    break;
                case 2:
                    item.CalculatedAmount = value;
                    break;
                case 3:
                    item.ActualHours = value;
                    break;
                default:
                    item.ActualAmount = value;
                    break;
            }

            row.Cells[e.ColumnIndex].Value = value;
            presenter.ChangedSummary(item);
            RequiresSave = true;
            ShowTotals();
        }

        private static decimal Value(PayrollSummary item, int column)
        {
            switch (column)
            {
                case 1:
                    return item.CalculatedHours;
                case 2:
                    return item.CalculatedAmount;
                case 3:
                    return item.ActualHours;
                default:
                    return item.ActualAmount;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.RevenueEntryEditor;

namespace WorkforceManagement.Views.RevenueEntry
{
    /// <summary>
    /// A site's revenue for one week: the forecast and actual amount of each revenue source on each
    /// day the site works, the week's total of each source (an amount typed there is spread over the
    /// days), and the totals of each day and of the week. Forecast fills the forecasts from the
    /// sites' forecast templates.
    /// </summary>
    public class RevenueEditorView : Form, IRevenueEditorView
    {
        private const int EstimatedColumn = 2;
        private const int ActualColumn = 3;
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly DateTimePicker weekending = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly ComboBox days = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.CellSelect,
            MultiSelect = false
        };
        private readonly Dictionary<Guid, string> streamNames = new Dictionary<Guid, string>();
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private readonly Button forecast = new Button { Text = "Forecast...", AutoSize = true };
        private RevenueEditorPresenter presenter;
        private bool isEditEnabled = true;
        private DateTime shownWeekending = DateTime.Today;
        private bool updating;

        public RevenueEditorView()
        {
            Text = "Weekly Revenue";
            ClientSize = new Size(760, 520);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            days.Items.Add("All days");
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                days.Items.Add(day);
            }

            days.SelectedIndex = 0;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Site", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(sites);
            top.Controls.Add(new Label { Text = "Week ending", AutoSize = true, Margin = new Padding(16, 6, 8, 0) });
            top.Controls.Add(weekending);
            top.Controls.Add(new Label { Text = "Show", AutoSize = true, Margin = new Padding(16, 6, 8, 0) });
            top.Controls.Add(days);

            grid.Columns.Add(Column("Revenue stream", 260, typeof(string)));
            grid.Columns.Add(Column("Day", 90, typeof(string)));
            grid.Columns.Add(Column("Forecast", 100, typeof(decimal)));
            grid.Columns.Add(Column("Actual", 100, typeof(decimal)));
            grid.Columns.Add(Column("Comments", 180, typeof(string)));

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, forecast });
            Controls.Add(grid);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectedIndexChanged += OnSiteChanged;
            weekending.ValueChanged += OnWeekendingChanged;
            days.SelectedIndexChanged += OnDaysChanged;
            grid.CellValueChanged += OnCellValueChanged;
            grid.DataError += (s, e) =>
            {
                MessageBox.Show(this, "Please enter an amount.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            };
            save.Click += (s, e) => presenter.Save();
            forecast.Click += OnForecast;
            FormClosing += (s, e) => e.Cancel = !AskToSave();
        }

        private static DataGridViewColumn Column(string header, int width, Type valueType)
        {
            var column = new DataGridViewTextBoxColumn { HeaderText = header, Width = width, ValueType = valueType, SortMode = DataGridViewColumnSortMode.NotSortable, ReadOnly = valueType != typeof(decimal) };
            if (valueType == typeof(decimal))
            {
                column.DefaultCellStyle.Format = "N2";
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }

            return column;
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set
            {
                isEditEnabled = value;
                forecast.Enabled = value;
                foreach (DataGridViewRow row in grid.Rows)
                {
                    SetEditable(row);
                }
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AddRevenue(string description, Revenue revenue)
        {
            string name = description.Split('\n')[0];
            streamNames[revenue.RevenueStream.Id] = name;
            int index = grid.Rows.Add(name, revenue.RevenueDate.ToString("ddd d MMM"), revenue.EstimatedRevenueAmount, revenue.ActualRevenueAmount, revenue.SystemComments);
            grid.Rows[index].Tag = revenue;
            SetEditable(grid.Rows[index]);
        }

        public void AddRevenueGroupTotal(RevenueTotal revenueTotal)
        {
            string name;
            if (revenueTotal.RevenueStream != Guid.Empty)
            {
                string stream;
                name = "Total " + (streamNames.TryGetValue(revenueTotal.RevenueStream, out stream) ? stream : string.Empty);
            }
            else if (revenueTotal.DayOfWeek.HasValue)
            {
                name = "Total " + revenueTotal.DayOfWeek.Value;
            }
            else
            {
                name = "Total for the week";
            }

            int index = grid.Rows.Add(name, string.Empty, revenueTotal.ForecastTotal, revenueTotal.ActualTotal, string.Empty);
            DataGridViewRow row = grid.Rows[index];
            row.Tag = revenueTotal;
            row.DefaultCellStyle.Font = new Font(grid.Font, FontStyle.Bold);
            row.DefaultCellStyle.BackColor = SystemColors.Control;
            SetEditable(row);
        }

        /// <summary>
        /// The amounts of a day and of a source's week are typed in; the totals of a day and of the
        /// week are only shown.
        /// </summary>
        private void SetEditable(DataGridViewRow row)
        {
            var total = row.Tag as RevenueTotal;
            bool editable = isEditEnabled && (total == null || total.RevenueStream != Guid.Empty);
            row.Cells[EstimatedColumn].ReadOnly = !editable;
            row.Cells[ActualColumn].ReadOnly = !editable;
        }

        public void AddSite(Area site, bool isSelected)
        {
            bool wasUpdating = updating;
            updating = true;
            try
            {
                sites.Items.Add(site);
                if (isSelected)
                {
                    sites.SelectedItem = site;
                }
            }
            finally
            {
                updating = wasUpdating;
            }
        }

        public void AttachPresenter(RevenueEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void BeginUpdate()
        {
            updating = true;
            grid.SuspendLayout();
        }

        public void Clear()
        {
            grid.Rows.Clear();
            sites.Items.Clear();
            streamNames.Clear();
        }

        public void EndUpdate()
        {
            grid.ResumeLayout();
            updating = false;
        }

        public void Filter()
        {
            grid.CurrentCell = null;
            foreach (DataGridViewRow row in grid.Rows)
            {
                var revenue = row.Tag as Revenue;
                row.Visible = presenter.IsVisible(revenue != null ? revenue.RevenueDate.DayOfWeek : ((RevenueTotal)row.Tag).DayOfWeek);
            }
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public bool IsRevenueImportEnabled { get; set; }

        public void UpdateRevenue(Revenue revenue)
        {
            DataGridViewRow row = Row(revenue);
            if (row != null)
            {
                Show(row, revenue.EstimatedRevenueAmount, revenue.ActualRevenueAmount);
                row.Cells[4].Value = revenue.SystemComments;
            }
        }

        public void UpdateRevenueTotal(RevenueTotal revenueTotal)
        {
            DataGridViewRow row = Row(revenueTotal);
            if (row != null)
            {
                Show(row, revenueTotal.ForecastTotal, revenueTotal.ActualTotal);
            }
        }

        public DateTime Weekending
        {
            get { return weekending.Value.Date; }
            set
            {
                bool wasUpdating = updating;
                updating = true;
                try
                {
                    shownWeekending = value;
                    weekending.Value = value;
                }
                finally
                {
                    updating = wasUpdating;
                }
            }
        }

        private DataGridViewRow Row(object item)
        {
            return grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(o => o.Tag == item);
        }

        private void Show(DataGridViewRow row, decimal estimated, decimal actual)
        {
            bool wasUpdating = updating;
            updating = true;
            try
            {
                row.Cells[EstimatedColumn].Value = estimated;
                row.Cells[ActualColumn].Value = actual;
            }
            finally
            {
                updating = wasUpdating;
            }
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (updating || presenter == null || e.RowIndex < 0 || (e.ColumnIndex != EstimatedColumn && e.ColumnIndex != ActualColumn))
            {
                return;
            }

            DataGridViewRow row = grid.Rows[e.RowIndex];
            decimal amount = Convert.ToDecimal(row.Cells[e.ColumnIndex].Value ?? 0m);
            var revenue = row.Tag as Revenue;
            if (revenue != null)
            {
                if (e.ColumnIndex == EstimatedColumn)
                {
                    revenue.EstimatedRevenueAmount = amount;
                    revenue.EstimatedInputTypeCode = RevenueEstimatedInputMethod.ManualEntry;
                }
                else
                {
                    revenue.ActualRevenueAmount = amount;
                    revenue.ActualInputTypeCode = RevenueActualInputMethod.ManualEntry;
                }

                presenter.UpdateRevenue(revenue);
            }
            else
            {
                var total = (RevenueTotal)row.Tag;
                if (e.ColumnIndex == EstimatedColumn)
                {
                    presenter.CalculateEstimatedRevenuePerDayFromTotal(total.RevenueStream, amount);
                }
                else
                {
                    presenter.CalculateActualRevenuePerDayFromTotal(total.RevenueStream, amount);
                }

                UpdateRevenueTotal(total);
            }
        }

        /// <summary>
        /// Before the site or week changes or the screen closes: asks whether the changes are saved;
        /// false when the user goes back to them.
        /// </summary>
        private bool AskToSave()
        {
            if (presenter == null || !presenter.RequiresSave())
            {
                return true;
            }

            switch (MessageBox.Show(this, "Save the changes to the revenue?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    presenter.Save();
                    return true;
                case DialogResult.No:
                    presenter.Cancel();
                    return true;
                default:
                    return false;
            }
        }

        private void OnSiteChanged(object sender, EventArgs e)
        {
            var site = sites.SelectedItem as Area;
            if (updating || presenter == null || site == null || site.Id == presenter.SiteId)
            {
                return;
            }

            if (AskToSave())
            {
                presenter.ChangeSite(site.Id);
            }
            else
            {
                updating = true;
                sites.SelectedItem = sites.Items.Cast<Area>().FirstOrDefault(o => o.Id == presenter.SiteId);
                updating = false;
            }
        }

        private void OnWeekendingChanged(object sender, EventArgs e)
        {
            if (updating || presenter == null)
            {
                return;
            }

            if (AskToSave())
            {
                presenter.ChangeWeekending(Ending(weekending.Value.Date));
            }

            Weekending = shownWeekending;
        }

        /// <summary>
        /// The end of the week that the chosen day falls in: the first day from it on the weekday
        /// the shown week ends on.
        /// </summary>
        private DateTime Ending(DateTime chosen)
        {
            return chosen.AddDays(((int)shownWeekending.DayOfWeek - (int)chosen.DayOfWeek + 7) % 7);
        }

        private void OnDaysChanged(object sender, EventArgs e)
        {
            if (presenter == null)
            {
                return;
            }

            if (days.SelectedIndex > 0)
            {
                presenter.DayOfWeekFilter = (DayOfWeek)days.SelectedItem;
            }

            presenter.IsDayOfWeekFilteringEnabled = days.SelectedIndex > 0;
        }

        private void OnForecast(object sender, EventArgs e)
        {
            IEnumerable<RevenueForecastSiteMapping> mappings;
            using (var sitesToForecast = IoC.Resolve<RevenueForecastSitePresenter>())
            {
                mappings = sitesToForecast.Display(presenter.SiteId);
            }

            presenter.ForecastRevenue(mappings);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.RevenueForecast
{
    /// <summary>
    /// The sites and the forecast template each uses: the template of the selected site is chosen
    /// below the list (and kept at once), and the ticked sites are forecast with theirs, for all
    /// their revenue streams or the one chosen.
    /// </summary>
    public class RevenueForecastSiteView : Form, IRevenueForecastSiteView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, CheckBoxes = true, Dock = DockStyle.Fill };
        private readonly ComboBox daily = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox hourly = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly Label hourlyLabel = new Label { Text = "Hourly template", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly ComboBox stream = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private RevenueForecastSitePresenter presenter;
        private bool isSolvevioIntegrated;
        private bool updating;

        public RevenueForecastSiteView()
        {
            Text = "Forecast Revenue";
            ClientSize = new Size(700, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Site", 180);
            list.Columns.Add("Daily template", 180);
            list.Columns.Add("Hourly template", 150);
            list.Columns.Add("Revenue stream", 160);

            var grid = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Bottom, AutoSize = true, Padding = new Padding(8) };
            grid.Controls.Add(new Label { Text = "Daily template", AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(daily);
            grid.Controls.Add(hourlyLabel);
            grid.Controls.Add(hourly);
            grid.Controls.Add(new Label { Text = "Revenue stream", AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(stream);

            var templates = new Button { Text = "Templates...", AutoSize = true };
            var ok = new Button { Text = "Forecast", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, templates });
            Controls.Add(list);
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            list.SelectedIndexChanged += (s, e) => ShowSelected();
            daily.SelectedIndexChanged += (s, e) => Change(mapping => presenter.SetDailyConfig(mapping, daily.SelectedItem as RevenueForecastDailyConfig));
            hourly.SelectedIndexChanged += (s, e) => Change(mapping => presenter.SetHourlyConfig(mapping, hourly.SelectedItem as RevenueForecastHourlyConfig));
            stream.SelectedIndexChanged += (s, e) => Change(mapping => presenter.SetRevenueStream(mapping, stream.SelectedItem as RevenueStream));
            templates.Click += OnTemplates;
            IsSolvevioIntegrated = false;
        }

        public bool IsSolvevioIntegrated
        {
            get { return isSolvevioIntegrated; }
            set
            {
                isSolvevioIntegrated = value;
                hourly.Visible = value;
                hourlyLabel.Visible = value;
                list.Columns[2].Width = value ? 150 : 0;
            }
        }

        public IEnumerable<RevenueForecastSiteMapping> SelectedMapping
        {
            get { return list.CheckedItems.Cast<ListViewItem>().Select(o => (RevenueForecastSiteMapping)o.Tag).ToList(); }
        }

        public void SetHourlyForecastConfigList(IEnumerable<RevenueForecastHourlyConfig> configList)
        {
            Fill(hourly, configList);
        }

        public void SetDailyForecastConfigList(IEnumerable<RevenueForecastDailyConfig> configList)
        {
            Fill(daily, configList);
        }

        private void Fill<T>(ComboBox combo, IEnumerable<T> items)
        {
            updating = true;
            try
            {
                combo.Items.Clear();
                foreach (T item in items)
                {
                    combo.Items.Add(item);
                }
            }
            finally
            {
                updating = false;
            }

            ShowSelected();
        }

        public void AddSiteMapping(RevenueForecastSiteMapping mapping, bool isSelected)
        {
            var row = new ListViewItem(mapping.Site.Description) { Tag = mapping, Checked = isSelected };
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            list.Items.Add(row);
            Describe(row);
            if (isSelected)
            {
                row.Selected = true;
            }
        }

        private static void Describe(ListViewItem row)
        {
            var mapping = (RevenueForecastSiteMapping)row.Tag;
            row.SubItems[1].Text = mapping.DailyConfig.Id == Guid.Empty ? "<None>" : mapping.DailyConfig.Description;
            row.SubItems[2].Text = mapping.HourlyConfig.Id == Guid.Empty ? "<None>" : mapping.HourlyConfig.Description;
            row.SubItems[3].Text = mapping.RevenueStreams.Any() ? string.Join(", ", mapping.RevenueStreams.Select(o => o.Description)) : "<All>";
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AttachPresenter(RevenueForecastSitePresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        private ListViewItem SelectedRow
        {
            get { return list.SelectedItems.Count == 0 ? null : list.SelectedItems[0]; }
        }

        /// <summary>
        /// Shows the templates and stream of the selected site in the choices below the list.
        /// </summary>
        private void ShowSelected()
        {
            ListViewItem row = SelectedRow;
            updating = true;
            try
            {
                stream.Items.Clear();
                if (row == null)
                {
                    daily.SelectedIndex = -1;
                    hourly.SelectedIndex = -1;
                    return;
                }

                var mapping = (RevenueForecastSiteMapping)row.Tag;
                daily.SelectedItem = daily.Items.Cast<RevenueForecastDailyConfig>().FirstOrDefault(o => o.Id == mapping.DailyConfig.Id);
                hourly.SelectedItem = hourly.Items.Cast<RevenueForecastHourlyConfig>().FirstOrDefault(o => o.Id == mapping.HourlyConfig.Id);
                if (presenter != null)
                {
                    stream.Items.Add(new RevenueStream(Guid.Empty, "<All>"));
                    foreach (RevenueStream revenueStream in presenter.ValidRevenueStreams(mapping.Site.Id))
                    {
                        stream.Items.Add(revenueStream);
                    }

                    RevenueStream chosen = mapping.RevenueStreams.FirstOrDefault();
                    stream.SelectedIndex = chosen == null ? 0 : Math.Max(0, stream.Items.Cast<RevenueStream>().ToList().FindIndex(o => o.Id == chosen.Id));
                }
            }
            finally
            {
                updating = false;
            }
        }

        private void Change(Action<RevenueForecastSiteMapping> change)
        {
            ListViewItem row = SelectedRow;
            if (updating || presenter == null || row == null)
            {
                return;
            }

            change((RevenueForecastSiteMapping)row.Tag);
            Describe(row);
        }

        private void OnTemplates(object sender, EventArgs e)
        {
            using (var templates = IoC.Resolve<RevenueForecastConfigEditorPresenter>())
            {
                templates.Display();
            }

            presenter.Refresh();
        }
    }
}

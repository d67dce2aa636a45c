using System;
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
    /// The revenue forecast templates of the site: the daily ones, and the hourly ones when the
    /// point-of-sale integration is on; add and edit through the template editor, and delete.
    /// </summary>
    public class RevenueForecastConfigEditorView : Form, IRevenueForecastConfigEditorView
    {
        private readonly ListView daily = Templates();
        private readonly ListView hourly = Templates();
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button delete = new Button { Text = "Delete" };
        private RevenueForecastConfigEditorPresenter presenter;

        public RevenueForecastConfigEditorView()
        {
            Text = "Revenue Forecast Templates";
            ClientSize = new Size(640, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            daily.Columns.Add("Days", 160);
            var dailyPage = new TabPage("Daily");
            dailyPage.Controls.Add(daily);
            var hourlyPage = new TabPage("Hourly");
            hourlyPage.Controls.Add(hourly);
            tabs.TabPages.AddRange(new[] { dailyPage, hourlyPage });

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, edit, add });
            Controls.Add(tabs);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += OnAdd;
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            daily.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
            hourly.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        private static ListView Templates()
        {
            var list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
            list.Columns.Add("Description", 200);
            list.Columns.Add("Based on", 240);
            return list;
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

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public void AddHourlyTemplate(RevenueForecastHourlyConfig config)
        {
            var row = new ListViewItem(config.Description) { Tag = config };
            row.SubItems.Add(TypeOf(config.BasedOnMethod));
            hourly.Items.Add(row);
        }

        public void AddDailyTemplate(RevenueForecastDailyConfig config)
        {
            var row = new ListViewItem(config.Description) { Tag = config };
            row.SubItems.Add(config.LongDescription);
            row.SubItems.Add(string.Join(" ", config.ForecastDays.Select(o => o.ToString().Substring(0, 3))));
            daily.Items.Add(row);
        }

        public void Clear()
        {
            daily.Items.Clear();
            hourly.Items.Clear();
        }

        public void Display()
        {
            ShowDialog();
        }

        public void AttachPresenter(RevenueForecastConfigEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        private static string TypeOf(RevenueForecastMethodType method)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(method).ConvertToString(method);
        }

        private object Selected
        {
            get
            {
                ListView list = tabs.SelectedIndex == 1 ? hourly : daily;
                return list.SelectedItems.Count == 0 ? null : list.SelectedItems[0].Tag;
            }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<RevenueForecastEditorPresenter>())
            {
                editor.Create();
            }

            presenter.Refresh();
        }

        private void OnEdit(object sender, EventArgs e)
        {
            object selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<RevenueForecastEditorPresenter>())
            {
                if (selected is RevenueForecastDailyConfig)
                {
                    editor.Update((RevenueForecastDailyConfig)selected);
                }
                else
                {
                    editor.Update((RevenueForecastHourlyConfig)selected);
                }
            }

            presenter.Refresh();
        }

        private void OnDelete(object sender, EventArgs e)
        {
            object selected = Selected;
            if (selected == null ||
                MessageBox.Show(this, "Delete the template '" + selected + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            if (selected is RevenueForecastDailyConfig)
            {
                presenter.Remove((RevenueForecastDailyConfig)selected);
            }
            else
            {
                presenter.Remove((RevenueForecastHourlyConfig)selected);
            }
        }
    }
}

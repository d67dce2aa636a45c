using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.RosterExporter
{
    /// <summary>
    /// Publishing a site's week of rosters: by email or SMS to each employee, or uploaded to the
    /// roster web site. The list shows the employees that the chosen way reaches (or all of them)
    /// with what was sent to each; Export sends to those not yet sent, and an employee's status
    /// can be set by hand (sent, to send again) or cleared.
    /// </summary>
    public class RosterExportView : Form, IRosterExportView
    {
        private static readonly RosterExportType[] ExportTypes = { RosterExportType.None, RosterExportType.Email, RosterExportType.Sms, RosterExportType.Web };

        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private readonly DateTimePicker weekending = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly ComboBox exportTypes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        private readonly CheckBox showAll = new CheckBox { Text = "Show all employees", AutoSize = true, Margin = new Padding(12, 6, 3, 0) };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = true, Dock = DockStyle.Fill };
        private readonly Button export = new Button { Text = "Export", Width = 80 };
        private readonly Button markSent = new Button { Text = "Mark Sent", Width = 80 };
        private readonly Button sendAgain = new Button { Text = "Send Again", Width = 80 };
        private readonly Button clearStatus = new Button { Text = "Clear Status", Width = 90 };
        private bool isExportEnabled;
        private bool isExecuteEnabled;
        private bool filling;
        private RosterExportPresenter presenter;

        public RosterExportView()
        {
            Text = "Publish Rosters";
            ClientSize = new Size(860, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            foreach (RosterExportType type in ExportTypes)
            {
                exportTypes.Items.Add(TypeDescriptor.GetConverter(type).ConvertToString(type));
            }

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.AddRange(new Control[] { Caption("Site"), sites, Caption("Week ending"), weekending, Caption("Send by"), exportTypes, showAll });

            list.Columns.Add("Employee", 170);
            list.Columns.Add("Email", 190);
            list.Columns.Add("Mobile", 110);
            list.Columns.Add("Status", 100);
            list.Columns.Add("Message", 260);

            var refresh = new Button { Text = "Refresh" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, refresh, clearStatus, sendAgain, markSent, export });
            Controls.Add(list);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectedIndexChanged += (s, e) => { if (!filling) presenter.ChangeSite(sites.SelectedItem as Area); };
            weekending.ValueChanged += (s, e) => { if (!filling) presenter.SetWeekendingDate(DateUtilities.Weekending(weekending.Value.Date, presenter.StartDayOfWeek)); };
            exportTypes.SelectedIndexChanged += (s, e) => { if (!filling && exportTypes.SelectedIndex >= 0) presenter.SetExportType(ExportTypes[exportTypes.SelectedIndex]); };
            showAll.CheckedChanged += (s, e) => { if (!filling) presenter.ToggleShowAll(); };
            export.Click += (s, e) => { Cursor = Cursors.WaitCursor; try { presenter.Export(); } finally { Cursor = Cursors.Default; } };
            markSent.Click += (s, e) => SetSelectedStatus(RosterExportStatus.Sent);
            sendAgain.Click += (s, e) => SetSelectedStatus(RosterExportStatus.Unsent);
            clearStatus.Click += (s, e) => SetSelectedStatus(RosterExportStatus.None);
            refresh.Click += (s, e) => presenter.Refresh();
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(6, 6, 2, 0) };
        }

        public void AttachPresenter(RosterExportPresenter presenter)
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

        public void DisplayInformation(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Whether the week's rosters of the site may be exported (they are completed).
        /// </summary>
        public bool IsExportEnabled
        {
            get { return isExportEnabled; }
            set { isExportEnabled = value; EnableCommands(); }
        }

        /// <summary>
        /// Whether the user may export rosters at all.
        /// </summary>
        public bool IsExecuteEnabled
        {
            get { return isExecuteEnabled; }
            set { isExecuteEnabled = value; EnableCommands(); }
        }

        private void EnableCommands()
        {
            export.Enabled = isExportEnabled && isExecuteEnabled;
            markSent.Enabled = sendAgain.Enabled = clearStatus.Enabled = isExecuteEnabled;
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        public void ClearSites()
        {
            filling = true;
            try
            {
                sites.Items.Clear();
            }
            finally
            {
                filling = false;
            }
        }

        public void AddSite(Area site, bool isSelected)
        {
            filling = true;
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
                filling = false;
            }
        }

        public void AddRecord(Employee employee, RosterExportStatus status, string statusMessage)
        {
            var row = new ListViewItem(employee.ToString()) { Tag = employee };
            row.SubItems.Add(employee.Email);
            row.SubItems.Add(employee.MobilePhone);
            row.SubItems.Add(TypeDescriptor.GetConverter(status).ConvertToString(status));
            row.SubItems.Add(statusMessage);
            list.Items.Add(row);
        }

        public void SetWeekending(DateTime weekEnding)
        {
            filling = true;
            try
            {
                weekending.Value = weekEnding;
            }
            finally
            {
                filling = false;
            }
        }

        public void SetExportType(RosterExportType exportType)
        {
            filling = true;
            try
            {
                exportTypes.SelectedIndex = Array.IndexOf(ExportTypes, exportType);
            }
            finally
            {
                filling = false;
            }
        }

        private void SetSelectedStatus(RosterExportStatus status)
        {
            foreach (Employee employee in list.SelectedItems.Cast<ListViewItem>().Select(o => (Employee)o.Tag).ToList())
            {
                if (status == RosterExportStatus.None)
                {
                    presenter.ClearStatus(employee.Id);
                }
                else
                {
                    presenter.SetStatus(employee.Id, status);
                }
            }

            presenter.Refresh();
        }
    }
}

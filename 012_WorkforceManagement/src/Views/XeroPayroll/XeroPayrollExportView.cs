using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.XeroPayrollExport;

namespace WorkforceManagement.Views.XeroPayroll
{
    /// <summary>
    /// The export to Xero: a finalised week's timesheets in the chosen pay cycle, or the employees
    /// (terminated ones and ones already in Xero as chosen); the messages of the last export below.
    /// </summary>
    public class XeroPayrollExportView : Form, IXeroPayrollExportView
    {
        /// <summary>
        /// The pay cycles by name (their enum has several names for each).
        /// </summary>
        private static readonly string[] CycleNames = { "Default", "Weekly", "Fortnightly", "Monthly", "Daily", "Twice weekly", "Twice monthly", "Every 4 weeks" };

        private readonly ComboBox exportType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, FormattingEnabled = true };
        private readonly ComboBox weeks = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, FormattingEnabled = true };
        private readonly ComboBox payCycles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, FormattingEnabled = true };
        private readonly CheckBox terminated = new CheckBox { Text = "Include terminated employees", AutoSize = true };
        private readonly CheckBox updateExisting = new CheckBox { Text = "Update employees already in Xero", AutoSize = true };
        private readonly ListView messages = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private XeroPayrollExportPresenter presenter;
        private bool exported;

        public XeroPayrollExportView()
        {
            Text = "Xero Export";
            ClientSize = new Size(520, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            exportType.Items.Add(ExportType.Payroll);
            exportType.Items.Add(ExportType.Employees);
            exportType.Format += (s, e) => e.Value = (ExportType)e.ListItem == ExportType.Payroll ? "Timesheets of the week" : "Employees";
            Add("Export", exportType);
            Add("Week ending", weeks);
            Add("Pay cycle", payCycles);
            Add(string.Empty, terminated);
            Add(string.Empty, updateExisting);
            messages.Columns.Add("Employee", 160);
            messages.Columns.Add("Message", 330);

            var export = new Button { Text = "Export" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, export });
            Controls.Add(messages);
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = close;

            exportType.SelectedIndexChanged += (s, e) =>
            {
                bool isPayroll = (ExportType)exportType.SelectedItem == ExportType.Payroll;
                weeks.Enabled = payCycles.Enabled = isPayroll;
                terminated.Enabled = updateExisting.Enabled = !isPayroll;
                presenter?.SetExportType((ExportType)exportType.SelectedItem);
            };
            weeks.Format += (s, e) => e.Value = ((WeeklyStatus)e.ListItem).Weekending.ToShortDateString();
            weeks.SelectedIndexChanged += (s, e) => presenter?.SetWeeklyStatus((WeeklyStatus)weeks.SelectedItem);
            payCycles.Format += (s, e) => e.Value = CycleNames[(int)(PayrollCycle)e.ListItem];
            payCycles.SelectedIndexChanged += (s, e) => presenter?.SetPaycycle((PayrollCycle)payCycles.SelectedItem);
            terminated.CheckedChanged += (s, e) => presenter?.IsExportingTerminatedEmployees(terminated.Checked);
            updateExisting.CheckedChanged += (s, e) => presenter?.IsUpdatingExistingRecords(updateExisting.Checked);
            export.Click += OnExport;
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public void AttachPresenter(XeroPayrollExportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            exported = false;
            exportType.SelectedItem = ExportType.Payroll;
            if (weeks.SelectedIndex < 0 && weeks.Items.Count > 0)
            {
                weeks.SelectedIndex = 0;
            }

            ShowDialog();
            return exported;
        }

        public void ClearPayPeriods()
        {
            weeks.Items.Clear();
        }

        public void ClearPayCycles()
        {
            payCycles.Items.Clear();
        }

        public void AddPayrollCycle(PayrollCycle cycle, bool isSelected)
        {
            payCycles.Items.Add(cycle);
            if (isSelected)
            {
                payCycles.SelectedItem = cycle;
            }
        }

        public void AddWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            weeks.Items.Add(weeklyStatus);
        }

        public void SetIsTerminatedEmployeeIncluded(bool value)
        {
            terminated.Checked = value;
        }

        public void SetIsUpdatingExistingRecords(bool value)
        {
            updateExisting.Checked = value;
        }

        public bool DisplayPrompt(string question, string caption)
        {
            return MessageBox.Show(this, question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string message, string caption)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void OnExport(object sender, EventArgs e)
        {
            var result = new Collection<PayrollMessage>();
            messages.Items.Clear();
            Cursor = Cursors.WaitCursor;
            bool isExported = presenter.Export(ref result);
            Cursor = Cursors.Default;

            foreach (PayrollMessage message in result)
            {
                messages.Items.Add(new ListViewItem(new[] { message.Employee, message.Message }));
            }

            if (isExported)
            {
                exported = true;
                MessageBox.Show(this, "The export to Xero is done.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}

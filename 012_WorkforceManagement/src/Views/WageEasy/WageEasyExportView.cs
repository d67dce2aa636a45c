using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageEasy
{
    /// <summary>
    /// The export to WageEasy: a processed week's time cards in the chosen pay cycle (with leave
    /// and pay rates as chosen), the employees, the locations or the departments, each to the file
    /// named below.
    /// </summary>
    public class WageEasyExportView : Form, IWageEasyExportView
    {
        /// <summary>
        /// The pay cycles by name (their enum has several names for each).
        /// </summary>
        private static readonly string[] CycleNames = { "Default", "Weekly", "Fortnightly", "Monthly", "Daily", "Twice weekly", "Twice monthly", "Every 4 weeks" };

        private readonly ComboBox exportType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260, FormattingEnabled = true };
        private readonly ComboBox weeks = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260, FormattingEnabled = true };
        private readonly CheckBox includeSent = new CheckBox { Text = "Include weeks already sent", AutoSize = true };
        private readonly ComboBox payCycles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260, FormattingEnabled = true };
        private readonly CheckBox exportLeave = new CheckBox { Text = "Export leave", AutoSize = true };
        private readonly CheckBox exportPayRates = new CheckBox { Text = "Export pay rates", AutoSize = true };
        private readonly CheckBox terminated = new CheckBox { Text = "Include terminated employees", AutoSize = true };
        private readonly TextBox fileName = new TextBox { Width = 260 };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private WageEasyExportPresenter presenter;
        private bool exported;

        public WageEasyExportView()
        {
            Text = "WageEasy Export";
            ClientSize = new Size(440, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            exportType.Items.AddRange(new object[] { ExportType.WageEasyPayroll, ExportType.EmployeeLoad, ExportType.MyobPowerPayLocation, ExportType.MyobPowerPayDepartment });
            exportType.Format += (s, e) => e.Value = Describe((ExportType)e.ListItem);
            payCycles.Items.AddRange(new object[] { PayrollCycle.Week1, PayrollCycle.Week2, PayrollCycle.Last2WeeksInMonthly });
            var browse = new Button { Text = "Browse...", AutoSize = true };
            var filePanel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
            filePanel.Controls.AddRange(new Control[] { fileName, browse });

            Add("Export", exportType);
            Add("Week ending", weeks);
            Add(string.Empty, includeSent);
            Add("Pay cycle", payCycles);
            Add(string.Empty, exportLeave);
            Add(string.Empty, exportPayRates);
            Add(string.Empty, terminated);
            Add("File", filePanel);

            var export = new Button { Text = "Export" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, export });
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = close;

            exportType.SelectedIndexChanged += (s, e) => presenter?.SetExportType((ExportType)exportType.SelectedItem);
            weeks.Format += (s, e) => e.Value = ((WeeklyStatus)e.ListItem).Weekending.ToShortDateString();
            weeks.SelectedIndexChanged += (s, e) => presenter?.SetWeeklyStatus((WeeklyStatus)weeks.SelectedItem);
            includeSent.CheckedChanged += (s, e) => presenter?.IncludeSentPeriods(includeSent.Checked);
            payCycles.Format += (s, e) => e.Value = CycleNames[(int)(PayrollCycle)e.ListItem];
            payCycles.SelectedIndexChanged += (s, e) => presenter?.SetPayrollCycle((PayrollCycle)payCycles.SelectedItem);
            exportLeave.CheckedChanged += (s, e) => presenter?.SetExportLeave(exportLeave.Checked);
            exportPayRates.CheckedChanged += (s, e) => presenter?.SetExportPayRates(exportPayRates.Checked);
            terminated.CheckedChanged += (s, e) => presenter?.IsExportingTerminatedEmployees(terminated.Checked);
            fileName.Validated += (s, e) => presenter?.SetExportFileName(fileName.Text);
            browse.Click += OnBrowse;
            export.Click += OnExport;
        }

        private static string Describe(ExportType type)
        {
            switch (type)
            {
                case ExportType.WageEasyPayroll:
                    return "Payroll (time cards)";
                case ExportType.EmployeeLoad:
                    return "Employees";
                case ExportType.MyobPowerPayLocation:
                    return "Locations";
                default:
                    return "Departments";
            }
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public string ExportFileName
        {
            get { return fileName.Text; }
            set { fileName.Text = value; }
        }

        public void AttachPresenter(WageEasyExportPresenter presenter)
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
            payCycles.SelectedItem = PayrollCycle.Week1;
            exportType.SelectedItem = ExportType.WageEasyPayroll;
            if (weeks.SelectedIndex < 0 && weeks.Items.Count > 0)
            {
                weeks.SelectedIndex = 0;
            }

            ShowDialog();
            return exported;
        }

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void AddWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            weeks.Items.Add(weeklyStatus);
        }

        public void ClearPayPeriods()
        {
            weeks.Items.Clear();
        }

        public void ClearPayCycles()
        {
            payCycles.Items.Clear();
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { FileName = Path.GetFileName(fileName.Text), OverwritePrompt = false })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    presenter.SetExportPath(Path.GetDirectoryName(dialog.FileName));
                    presenter.SetExportFileName(dialog.FileName);
                }
            }
        }

        private void OnExport(object sender, EventArgs e)
        {
            var messages = new Collection<PayrollMessage>();
            if (presenter.Export(ref messages))
            {
                exported = true;
                MessageBox.Show(this, "Exported to " + presenter.Filename + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}

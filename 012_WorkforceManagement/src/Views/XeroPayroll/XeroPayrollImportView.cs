using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.XeroPayrollExport;

namespace WorkforceManagement.Views.XeroPayroll
{
    /// <summary>
    /// The import from Xero: its pay items as the product's item codes, or the posted pay run of a
    /// verified week in the chosen pay cycle as the week's pay.
    /// </summary>
    public class XeroPayrollImportView : Form, IXeroPayrollImportView
    {
        /// <summary>
        /// The pay cycles by name (their enum has several names for each).
        /// </summary>
        private static readonly string[] CycleNames = { "Default", "Weekly", "Fortnightly", "Monthly", "Daily", "Twice weekly", "Twice monthly", "Every 4 weeks" };

        private readonly ComboBox importType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, FormattingEnabled = true };
        private readonly ComboBox weeks = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, FormattingEnabled = true };
        private readonly ComboBox payCycles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, FormattingEnabled = true };
        private readonly Button import = new Button { Text = "Import" };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private XeroPayrollImportPresenter presenter;
        private bool imported;

        public XeroPayrollImportView()
        {
            Text = "Xero Import";
            ClientSize = new Size(360, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            importType.Items.Add(ImportType.ItemCodes);
            importType.Items.Add(ImportType.PayrollAdjustments);
            importType.Format += (s, e) => e.Value = (ImportType)e.ListItem == ImportType.ItemCodes ? "Pay items (item codes)" : "Posted pay run";
            Add("Import", importType);
            Add("Week ending", weeks);
            Add("Pay cycle", payCycles);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, import });
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = close;

            importType.SelectedIndexChanged += (s, e) => presenter?.SetImportType((ImportType)importType.SelectedItem);
            weeks.Format += (s, e) => e.Value = ((WeeklyStatus)e.ListItem).Weekending.ToShortDateString();
            weeks.SelectedIndexChanged += (s, e) => presenter?.SetWeeklyStatus((WeeklyStatus)weeks.SelectedItem);
            payCycles.Format += (s, e) => e.Value = CycleNames[(int)(PayrollCycle)e.ListItem];
            payCycles.SelectedIndexChanged += (s, e) => presenter?.SetPaycycle((PayrollCycle)payCycles.SelectedItem);
            import.Click += OnImport;
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public bool CanRunImport
        {
            get { return import.Enabled; }
            set { import.Enabled = value; }
        }

        public void AttachPresenter(XeroPayrollImportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            imported = false;
            if (weeks.SelectedIndex < 0 && weeks.Items.Count > 0)
            {
                weeks.SelectedIndex = 0;
            }

            ShowDialog();
            return imported;
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string message, string caption)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void EnableWaitCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void DisableWaitCursor()
        {
            Cursor = Cursors.Default;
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

        private void OnImport(object sender, EventArgs e)
        {
            if (presenter.Import())
            {
                imported = true;
                MessageBox.Show(this, "The import from Xero is done.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}

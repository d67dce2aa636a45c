using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// What the payroll export forms share: the finalised weeks to choose from (the sent ones too on
    /// asking), the pay cycle, what to export, the file and the export itself, with its messages.
    /// Each form hands the choices to its own presenter.
    /// </summary>
    public abstract class PayrollExportForm<TPresenter> : Form
        where TPresenter : class
    {
        private readonly ListBox weeks = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly ComboBox cycles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly ComboBox exportTypes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly CheckBox includeSent = new CheckBox { Text = "Include sent periods", AutoSize = true };
        private readonly TextBox file = new TextBox { Width = 320 };
        private readonly FlowLayoutPanel options = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
        private bool exported;
        private bool warned;

        /// <param name="fileCaption">What the file box holds ("File" or "Folder").</param>
        /// <param name="types">What the presenter exports, the first chosen on display; none where it has one export only.</param>
        protected PayrollExportForm(string title, string fileCaption, params ExportType[] types)
        {
            Text = title;
            ClientSize = new Size(680, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var browse = new Button { Text = "...", Width = 30 };
            browse.Click += OnBrowse;
            var filePanel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
            filePanel.Controls.AddRange(new Control[] { file, browse });

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Right, Width = 460, Padding = new Padding(8) };
            if (types.Length > 0)
            {
                Add(fields, "Export", exportTypes);
            }

            Add(fields, "Pay cycle", cycles);
            Add(fields, string.Empty, includeSent);
            Add(fields, fileCaption, filePanel);
            Add(fields, string.Empty, options);

            var weekPanel = new GroupBox { Text = "Week ending", Dock = DockStyle.Fill, Padding = new Padding(8) };
            weekPanel.Controls.Add(weeks);

            var export = new Button { Text = "Export" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, export });
            Controls.Add(weekPanel);
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = close;

            foreach (ExportType type in types)
            {
                exportTypes.Items.Add(new Choice<ExportType>(type, Describe(type)));
            }

            weeks.SelectedIndexChanged += (s, e) => { if (IsAttached && weeks.SelectedItem != null) ChooseWeek(ChosenWeek); };
            cycles.SelectedIndexChanged += (s, e) => { if (IsAttached && cycles.SelectedItem != null) ChooseCycle(((Choice<PayrollCycle>)cycles.SelectedItem).Value); };
            exportTypes.SelectedIndexChanged += (s, e) => { if (IsAttached && exportTypes.SelectedItem != null) ChooseExportType(((Choice<ExportType>)exportTypes.SelectedItem).Value); };
            includeSent.CheckedChanged += (s, e) => { if (IsAttached) IncludeSentPeriods(includeSent.Checked); };
            export.Click += OnExport;
        }

        /// <summary>
        /// The presenter the form hands the choices to, or null.
        /// </summary>
        protected TPresenter Presenter { get; private set; }

        /// <summary>
        /// Whether the form has a presenter to hand the choices to.
        /// </summary>
        protected bool IsAttached
        {
            get { return Presenter != null; }
        }

        protected abstract void ChooseWeek(WeeklyStatus weeklyStatus);

        protected abstract void ChooseCycle(PayrollCycle payCycle);

        protected abstract void IncludeSentPeriods(bool value);

        /// <summary>
        /// The file (or folder) typed or browsed to.
        /// </summary>
        protected abstract void ChooseFile(string name);

        protected abstract bool Export(ref Collection<PayrollMessage> messages);

        protected virtual void ChooseExportType(ExportType exportType)
        {
        }

        /// <summary>
        /// The file written by an export: the file box's.
        /// </summary>
        protected virtual string ExportedFile
        {
            get { return file.Text; }
        }

        /// <summary>
        /// The file box holds a folder, browsed to with a folder dialog.
        /// </summary>
        protected bool IsFolder { get; set; }

        /// <summary>
        /// The text of the file box.
        /// </summary>
        protected string FileText
        {
            get { return file.Text; }
            set { file.Text = value; }
        }

        /// <summary>
        /// The week chosen, or null.
        /// </summary>
        protected WeeklyStatus ChosenWeek
        {
            get { return weeks.SelectedItem == null ? null : ((Choice<WeeklyStatus>)weeks.SelectedItem).Value; }
        }

        /// <summary>
        /// Adds a form's own option (a check box) below the file.
        /// </summary>
        protected void AddOption(Control option)
        {
            options.Controls.Add(option);
        }

        public void AttachPresenter(TPresenter presenter)
        {
            Presenter = presenter;
        }

        public void RemovePresenter()
        {
            Presenter = null;
        }

        public bool Display()
        {
            exported = false;
            if (exportTypes.Items.Count > 0)
            {
                exportTypes.SelectedIndex = 0;
            }

            if (weeks.Items.Count > 0)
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

        public void AddWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            weeks.Items.Add(new Choice<WeeklyStatus>(weeklyStatus, Describe(weeklyStatus)));
        }

        public void ClearPayCycles()
        {
            cycles.Items.Clear();
        }

        public void AddPayrollCycle(PayrollCycle cycle, bool isSelected)
        {
            int index = cycles.Items.Add(new Choice<PayrollCycle>(cycle, Describe(cycle)));
            if (isSelected)
            {
                cycles.SelectedIndex = index;
            }
        }

        public void SetIsProcessedPayrollDisplayed(bool isChecked)
        {
            includeSent.Checked = isChecked;
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string caption)
        {
            warned = true;
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            if (IsFolder)
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = file.Text })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        file.Text = dialog.SelectedPath;
                        ChooseFile(file.Text);
                    }
                }
            }
            else
            {
                using (var dialog = new SaveFileDialog { FileName = file.Text, OverwritePrompt = false })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        file.Text = dialog.FileName;
                        ChooseFile(file.Text);
                    }
                }
            }
        }

        private void OnExport(object sender, EventArgs e)
        {
            ChooseFile(file.Text);
            warned = false;
            var messages = new Collection<PayrollMessage>();
            Cursor = Cursors.WaitCursor;
            bool done;
            try
            {
                done = Export(ref messages);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            string text = string.Join(Environment.NewLine, messages.Select(o => string.IsNullOrEmpty(o.Employee) ? o.Message : o.Employee + ": " + o.Message).ToArray());
            if (done)
            {
                exported = true;
                MessageBox.Show(this, "Exported to " + ExportedFile + (text.Length > 0 ? Environment.NewLine + Environment.NewLine + text : string.Empty), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (text.Length > 0)
            {
                MessageBox.Show(this, "Nothing was exported:" + Environment.NewLine + Environment.NewLine + text, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (!warned)
            {
                MessageBox.Show(this, "Nothing was exported.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private static void Add(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        private static string Describe(WeeklyStatus weeklyStatus)
        {
            return weeklyStatus.Weekending.ToString("ddd dd/MM/yyyy") + (weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.SentToPayroll ? " (sent)" : string.Empty);
        }

        private static string Describe(PayrollCycle cycle)
        {
            switch (cycle)
            {
                case PayrollCycle.Weekly: return "Weekly";
                case PayrollCycle.Fortnightly: return "Fortnightly";
                case PayrollCycle.Monthly: return "Monthly";
                case PayrollCycle.Daily: return "Daily";
                case PayrollCycle.TwiceWeekly: return "Twice weekly";
                case PayrollCycle.TwiceMonthly: return "Twice monthly";
                case PayrollCycle.Every4Weeks: return "Four weekly";
                default: return "Default";
            }
        }

        private static string Describe(ExportType type)
        {
            switch (type)
            {
                case ExportType.Payroll: return "Payroll";
                case ExportType.Employees: return "Employees";
                case ExportType.Departments: return "Departments";
                case ExportType.Locations: return "Locations";
                default: return "None";
            }
        }

        /// <summary>
        /// A value of a list with the text it shows.
        /// </summary>
        private sealed class Choice<T>
        {
            public Choice(T value, string text)
            {
                Value = value;
                Text = text;
            }

            public T Value { get; private set; }

            public string Text { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }
    }
}

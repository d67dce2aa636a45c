using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Services.Imports;
using Workforce.LorlaTor.Services.Imports.Employees;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.DataImport
{
    /// <summary>
    /// The import of records (employees) from a delimited file or straight from a database: the kind
    /// of record, the format and the file (for a database, its connection string and, under SQL..., the
    /// query); Load reads the records into the list, Save creates or updates them.
    /// </summary>
    public class DataImportView : Form, IDataImportView
    {
        private readonly ComboBox recordType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        private readonly ComboBox code = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly Label fileLabel = new Label { Text = "File", AutoSize = true, Margin = new Padding(12, 6, 4, 0) };
        private readonly TextBox file = new TextBox { Width = 360 };
        private readonly Button browse = new Button { Text = "Browse...", Width = 75 };
        private readonly Button sql = new Button { Text = "SQL...", Width = 60 };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill, ShowItemToolTips = true };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private DataImportPresenter presenter;

        public DataImportView()
        {
            Text = "Data Import";
            ClientSize = new Size(1000, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var source = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(6, 6, 6, 0), WrapContents = false };
            source.Controls.Add(new Label { Text = "Records", AutoSize = true, Margin = new Padding(0, 6, 4, 0) });
            source.Controls.Add(recordType);
            source.Controls.Add(new Label { Text = "Format", AutoSize = true, Margin = new Padding(12, 6, 4, 0) });
            source.Controls.Add(code);
            source.Controls.Add(fileLabel);
            source.Controls.Add(file);
            source.Controls.Add(browse);
            source.Controls.Add(sql);

            var load = new Button { Text = "Load" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, load });
            Controls.Add(list);
            Controls.Add(source);
            Controls.Add(buttons);
            CancelButton = close;

            recordType.DisplayMember = "Key";
            code.DisplayMember = "Key";
            recordType.SelectionChangeCommitted += (s, e) => presenter.SetRecordType(((KeyValuePair<string, GenericImportRecordType>)recordType.SelectedItem).Value);
            code.SelectionChangeCommitted += (s, e) => presenter.SetImportTypeCode(((KeyValuePair<string, GenericImportTypeCode>)code.SelectedItem).Value);
            file.Validated += (s, e) => { if (presenter != null) presenter.SetFilename(file.Text); };
            browse.Click += OnBrowse;
            sql.Click += (s, e) => presenter.PromptForSql();
            load.Click += (s, e) =>
            {
                presenter.SetFilename(file.Text);
                presenter.Load();
            };
            save.Click += (s, e) => presenter.Save();
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public string Filename
        {
            get { return file.Text; }
            set { file.Text = value; }
        }

        public GenericImportRecordType RecordType
        {
            get { return recordType.SelectedItem == null ? GenericImportRecordType.None : ((KeyValuePair<string, GenericImportRecordType>)recordType.SelectedItem).Value; }
            set { recordType.SelectedItem = recordType.Items.Cast<KeyValuePair<string, GenericImportRecordType>>().FirstOrDefault(o => o.Value == value); }
        }

        /// <summary>
        /// The format; a direct database import takes a connection string in place of the file
        /// and its query under SQL...
        /// </summary>
        public GenericImportTypeCode Code
        {
            get { return code.SelectedItem == null ? GenericImportTypeCode.None : ((KeyValuePair<string, GenericImportTypeCode>)code.SelectedItem).Value; }
            set
            {
                code.SelectedItem = code.Items.Cast<KeyValuePair<string, GenericImportTypeCode>>().FirstOrDefault(o => o.Value == value);
                bool database = value == GenericImportTypeCode.DirectDatabase;
                fileLabel.Text = database ? "Connection" : "File";
                browse.Enabled = !database;
                sql.Enabled = database;
            }
        }

        public void AttachPresenter(DataImportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void LoadControls()
        {
            recordType.Items.Clear();
            foreach (KeyValuePair<string, GenericImportRecordType> type in presenter.RetrieveImportRecordTypes())
            {
                recordType.Items.Add(type);
            }

            code.Items.Clear();
            foreach (KeyValuePair<string, GenericImportTypeCode> type in presenter.RetrieveImportTypeCodes())
            {
                code.Items.Add(type);
            }

            Code = GenericImportTypeCode.None;
        }

        public void InitialiseEmployeeImportGrid()
        {
            if (list.Columns.Count == 0)
            {
                list.Columns.Add("Problem", 200);
                list.Columns.Add("Employee code", 90);
                list.Columns.Add("Site code", 70);
                list.Columns.Add("Default area", 100);
                list.Columns.Add("First name", 90);
                list.Columns.Add("Last name", 90);
                list.Columns.Add("Gender", 55);
                list.Columns.Add("Date of birth", 85);
                list.Columns.Add("Address 1", 120);
                list.Columns.Add("Suburb", 90);
                list.Columns.Add("State", 50);
                list.Columns.Add("Postcode", 60);
                list.Columns.Add("Start date", 85);
                list.Columns.Add("Termination", 85);
                list.Columns.Add("Employee type", 100);
                list.Columns.Add("Wage rates", 80);
                list.Columns.Add("Working hours", 100);
                list.Columns.Add("Calendar", 90);
            }

            list.Items.Clear();
        }

        public void AddEmployeeImportRecord(EmployeeImportRecord record)
        {
            string problem = (record.ErrorMessage ?? string.Empty).Trim();
            var row = new ListViewItem(problem.Replace("\r\n", "; ")) { Tag = record, ToolTipText = problem };
            if (problem.Length != 0)
            {
                row.ForeColor = Color.DarkRed;
            }

            row.SubItems.Add(record.EmployeeCode);
            row.SubItems.Add(record.SiteCode);
            row.SubItems.Add(record.DefaultAreaDescription);
            row.SubItems.Add(record.FirstName);
            row.SubItems.Add(record.LastName);
            row.SubItems.Add(record.Gender);
            row.SubItems.Add(Date(record.DateOfBirth));
            row.SubItems.Add(record.Address1);
            row.SubItems.Add(record.Suburb);
            row.SubItems.Add(record.StateDescription);
            row.SubItems.Add(record.PostCode);
            row.SubItems.Add(Date(record.StartDate));
            row.SubItems.Add(Date(record.TerminationDate));
            row.SubItems.Add(record.EmployeeTypeDescription);
            row.SubItems.Add(string.Join(",", record.WageRates.Select(o => o.ToString(CultureInfo.CurrentCulture)).ToArray()));
            row.SubItems.Add(record.WorkingHoursDescription);
            row.SubItems.Add(record.CalendarDescription);
            list.Items.Add(row);
        }

        public void DisplayMessage(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void DisplayError(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string Date(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToShortDateString();
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Title = "Import From", FileName = file.Text, Filter = "Delimited files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    presenter.SetFilename(dialog.FileName);
                }
            }
        }
    }
}

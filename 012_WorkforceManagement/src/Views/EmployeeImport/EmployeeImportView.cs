using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.Views.EmployeeImporter;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeImport
{
    /// <summary>
    /// The import of new employees from a CSV file: each row of the file with its values, those that
    /// are not valid marked with what is wrong; Save creates the employees of the valid rows.
    /// </summary>
    public class EmployeeImportView : Form, IEmployeeImportView
    {
        private static readonly string[] Columns =
        {
            "Payroll code", "Salutation", "First name", "Last name", "Sex", "Date of birth", "Work type", "Weekly salary",
            "Working hours", "Start date", "Preferred hours", "Payroll reporting", "Status", "Employee type", "Wage award",
            "Classification", "Site", "Area", "Address 1", "Address 2", "Suburb", "Postcode", "State", "Home phone", "Mobile",
            "Email", "Contact name", "Contact phone", "Payroll extras", "Tax file number", "BSB", "Account no", "Account name",
            "Tax scale", "Super fund", "Member number", "Calendar"
        };

        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill, ShowItemToolTips = true };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private EmployeeImportPresenter presenter;

        public EmployeeImportView()
        {
            Text = "Employee Import";
            ClientSize = new Size(1000, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Problems", 260);
            foreach (string column in Columns)
            {
                list.Columns.Add(column, 100);
            }

            var open = new Button { Text = "Import File...", Width = 100 };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, open });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            open.Click += OnOpen;
            save.Click += (s, e) => presenter.Save();
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public void AttachPresenter(EmployeeImportPresenter presenter)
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

        public void Clear()
        {
            list.Items.Clear();
        }

        /// <summary>
        /// A row of the file: what is wrong with it first, then its values, those in error in red.
        /// </summary>
        public void AddEmployeeRecord(EmployeeImportRecord[] record)
        {
            string[] problems = record.Where(o => !string.IsNullOrEmpty(o.ErrorMessage))
                .Select(o => o.ErrorMessage.Trim().Replace(Environment.NewLine, "; ")).ToArray();
            var row = new ListViewItem(string.Join("; ", problems)) { UseItemStyleForSubItems = false, ToolTipText = string.Join(Environment.NewLine, problems) };
            if (problems.Length != 0)
            {
                row.ForeColor = Color.DarkRed;
            }

            foreach (EmployeeImportRecord value in record)
            {
                var cell = row.SubItems.Add(value.Value ?? string.Empty);
                if (!string.IsNullOrEmpty(value.ErrorMessage))
                {
                    cell.BackColor = Color.MistyRose;
                }
            }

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

        private void OnOpen(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Title = "Import Employees", Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    presenter.ImportFile(dialog.FileName);
                }
            }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Registration;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Registration
{
    /// <summary>
    /// The program's registration: the licence details, their code and expiry, and the download of
    /// a registration from the registration server by client id and key.
    /// </summary>
    public class RegistrationView : Form, IRegistrationView
    {
        private readonly NumericUpDown clientId = Number(0);
        private readonly TextBox groupName = new TextBox { Width = 220 };
        private readonly NumericUpDown employeeCount = Number(1);
        private readonly NumericUpDown siteCount = Number(2);
        private readonly NumericUpDown kioskCount = Number(3);
        private readonly NumericUpDown workstationCount = Number(4);
        private readonly CheckBox solvevio = new CheckBox { Text = "Solvevio integration", Width = 220 };
        private readonly CheckBox auctions = new CheckBox { Text = "Auctions enabled", Width = 220 };
        private readonly ComboBox payrollInterface = Choice(typeof(PayrollInterfaceType));
        private readonly ComboBox validationCycle = Choice(typeof(ValidationCycle));
        private readonly TextBox registrationCode = new TextBox { Width = 220 };
        private readonly DateTimePicker expiryDate = new DateTimePicker { Width = 220 };
        private readonly Label expiryMessage = new Label { Width = 220 };
        private readonly TextBox key = new TextBox { Width = 140 };
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoSize = true, Padding = new Padding(8) };
        private RegistrationPresenter presenter;

        public RegistrationView()
        {
            Text = "Registration";
            ClientSize = new Size(400, 470);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            var download = new Button { Text = "Download", Width = 75 };
            download.Click += (s, e) => presenter.AutomaticDownload((int)clientId.Value, key.Text);
            var keyPanel = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
            keyPanel.Controls.AddRange(new Control[] { key, download });

            Add("Client id", clientId);
            Add("Key", keyPanel);
            Add("Group name", groupName);
            Add("Employees", employeeCount);
            Add("Sites", siteCount);
            Add("Kiosks", kioskCount);
            Add("Workstations", workstationCount);
            Add("Payroll interface", payrollInterface);
            Add("Validation cycle", validationCycle);
            Add(string.Empty, solvevio);
            Add(string.Empty, auctions);
            Add("Registration code", registrationCode);
            Add("Expiry date", expiryDate);
            Add(string.Empty, expiryMessage);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            clientId.ValueChanged += (s, e) => presenter?.ChangeClientId((int)clientId.Value);
            groupName.TextChanged += (s, e) => presenter?.ChangeGroupName(groupName.Text);
            employeeCount.ValueChanged += (s, e) => presenter?.ChangeEmployeeCount((int)employeeCount.Value);
            siteCount.ValueChanged += (s, e) => presenter?.ChangeSiteCount((int)siteCount.Value);
            kioskCount.ValueChanged += (s, e) => presenter?.ChangeKioskCount((int)kioskCount.Value);
            workstationCount.ValueChanged += (s, e) => presenter?.ChangeWorkstationCount((int)workstationCount.Value);
            payrollInterface.SelectedIndexChanged += (s, e) => presenter?.ChangePayrollInterface(PayrollInterface);
            validationCycle.SelectedIndexChanged += (s, e) => presenter?.ChangeValidationCycle(ValidationCycle);
            solvevio.CheckedChanged += (s, e) => presenter?.ChangeSolvevioIntegration(solvevio.Checked);
            auctions.CheckedChanged += (s, e) => presenter?.ChangeAuctionsEnabled(auctions.Checked);
            registrationCode.TextChanged += (s, e) => presenter?.ChangeRegistrationCode(registrationCode.Text);
            expiryDate.ValueChanged += (s, e) => presenter?.ChangeExpiryDate(expiryDate.Value);
        }

        private static NumericUpDown Number(int tabIndex)
        {
            return new NumberBox { Maximum = 1000000, Width = 100, TabIndex = tabIndex };
        }

        private static ComboBox Choice(Type enumType)
        {
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
            foreach (var value in Enum.GetValues(enumType))
            {
                box.Items.Add(value);
            }

            return box;
        }

        private void Add(string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        public bool IsReadOnly
        {
            get { return !fields.Enabled; }
            set { fields.Enabled = !value; }
        }

        public int ClientId { get { return (int)clientId.Value; } set { clientId.Value = value; } }
        public string GroupName { get { return groupName.Text; } set { groupName.Text = value; } }
        public int EmployeeCount { get { return (int)employeeCount.Value; } set { employeeCount.Value = value; } }
        public int SiteCount { get { return (int)siteCount.Value; } set { siteCount.Value = value; } }
        public int KioskCount { get { return (int)kioskCount.Value; } set { kioskCount.Value = value; } }
        public int WorkstationCount { get { return (int)workstationCount.Value; } set { workstationCount.Value = value; } }
        public bool SolvevioIntegration { get { return solvevio.Checked; } set { solvevio.Checked = value; } }
        public bool IsAuctionsEnabled { get { return auctions.Checked; } set { auctions.Checked = value; } }
        public PayrollInterfaceType PayrollInterface { get { return (PayrollInterfaceType)(payrollInterface.SelectedItem ?? default(PayrollInterfaceType)); } set { payrollInterface.SelectedItem = value; } }
        public ValidationCycle ValidationCycle { get { return (ValidationCycle)(validationCycle.SelectedItem ?? default(ValidationCycle)); } set { validationCycle.SelectedItem = value; } }
        public string RegistrationCode { get { return registrationCode.Text; } set { registrationCode.Text = value; } }
        public DateTime ExpiryDate { get { return expiryDate.Value; } set { expiryDate.Value = value; } }
        public string ExpiryMessage { get { return expiryMessage.Text; } set { expiryMessage.Text = value; } }
        public Color ExpiryMessageColor { get { return expiryMessage.ForeColor; } set { expiryMessage.ForeColor = value; } }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void AttachPresenter(RegistrationPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeTypes
{
    /// <summary>
    /// One employee type: its description, work type, wage rate and break time setup, and the
    /// penalties and allowances that apply to it, chosen from the penalty list.
    /// </summary>
    public class EmployeeTypeView : Form, IEmployeeTypeView
    {
        private readonly TextBox description = new TextBox { Width = 320 };
        private readonly ComboBox workType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320, DisplayMember = "Description" };
        private readonly ComboBox wageRate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320, DisplayMember = "Description" };
        private readonly ComboBox breakSetup = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320, DisplayMember = "Description" };
        private readonly ListView penalties = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };
        private readonly Button addPenalties = new Button { Text = "Add...", AutoSize = true };
        private readonly Button removePenalties = new Button { Text = "Remove", AutoSize = true };
        private readonly Button ok = new Button { Text = "OK" };
        private EmployeeTypePresenter presenter;
        private bool updating;

        public EmployeeTypeView()
        {
            Text = "Employee Type";
            ClientSize = new Size(560, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            foreach (var field in new[] { Tuple.Create("Description", (Control)description), Tuple.Create("Work type", (Control)workType),
                Tuple.Create("Wage rate", (Control)wageRate), Tuple.Create("Break time setup", (Control)breakSetup) })
            {
                fields.Controls.Add(new Label { Text = field.Item1, AutoSize = true, Anchor = AnchorStyles.Left });
                fields.Controls.Add(field.Item2);
            }

            penalties.Columns.Add("Penalties and allowances", 280);
            penalties.Columns.Add("Penalty type", 220);
            var penaltyButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            penaltyButtons.Controls.AddRange(new Control[] { addPenalties, removePenalties });
            var penaltyBox = new GroupBox { Text = "Penalties and allowances", Dock = DockStyle.Fill, Padding = new Padding(8) };
            penaltyBox.Controls.Add(penalties);
            penaltyBox.Controls.Add(penaltyButtons);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(penaltyBox);
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = cancel;

            description.Validated += (s, e) => { if (description.Text != presenter.EmployeeType.Description) presenter.SetDescription(description.Text); };
            workType.SelectedIndexChanged += (s, e) => { if (!updating && WorkType != null) presenter.ChangeWorkType(WorkType); };
            wageRate.SelectedIndexChanged += (s, e) => { if (!updating && WageRate != null) presenter.ChangeWageAward(WageRate); };
            breakSetup.SelectedIndexChanged += (s, e) => { if (!updating && breakSetup.SelectedItem != null) presenter.ChangeBreakTimeSetup((BreakTimeSetup)breakSetup.SelectedItem); };
            addPenalties.Click += OnAddPenalties;
            removePenalties.Click += (s, e) => presenter.RemovePenalties(penalties.SelectedItems.Cast<ListViewItem>().Select(o => (Penalty)o.Tag).ToList());
            ok.Click += OnOk;
            cancel.Click += (s, e) => presenter.Cancel();
        }

        public void AddBreakSetup(BreakTimeSetup setup, bool isSelected)
        {
            Quietly(() =>
            {
                breakSetup.Items.Add(setup);
                if (isSelected) breakSetup.SelectedItem = setup;
            });
        }

        public bool IsEditEnabled
        {
            get { return ok.Enabled; }
            set
            {
                ok.Enabled = addPenalties.Enabled = removePenalties.Enabled = breakSetup.Enabled = value;
                description.ReadOnly = !value;
            }
        }

        public void AddPenalty(Penalty penalty)
        {
            var row = new ListViewItem(penalty.Description) { Tag = penalty };
            row.SubItems.Add(penalty.PenaltyType.Description);
            penalties.Items.Add(row);
        }

        public void AddWageRate(WageRate rate, bool isSelected)
        {
            Quietly(() =>
            {
                wageRate.Items.Add(rate);
                if (isSelected) wageRate.SelectedItem = rate;
            });
        }

        public void AddWorkType(WorkType type, bool isSelected)
        {
            Quietly(() =>
            {
                workType.Items.Add(type);
                if (isSelected) workType.SelectedItem = type;
            });
        }

        public void AttachPresenter(EmployeeTypePresenter presenter)
        {
            this.presenter = presenter;
        }

        public void BeginUpdate()
        {
            penalties.BeginUpdate();
        }

        public void Clear()
        {
            Quietly(() =>
            {
                description.Clear();
                workType.Items.Clear();
                wageRate.Items.Clear();
                breakSetup.Items.Clear();
                penalties.Items.Clear();
            });
        }

        public void ClearWageRates()
        {
            Quietly(() => wageRate.Items.Clear());
        }

        /// <summary>
        /// Closes the form as Cancel does.
        /// </summary>
        public bool CloseForm()
        {
            Close();
            return true;
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public void EndUpdate()
        {
            penalties.EndUpdate();
        }

        public bool IsWageRateAllowEditing
        {
            get { return wageRate.Enabled; }
            set { wageRate.Enabled = value; }
        }

        public bool IsWorkTypeAllowEditing
        {
            get { return workType.Enabled; }
            set { workType.Enabled = value; }
        }

        public void Remove(Penalty penalty)
        {
            foreach (ListViewItem row in penalties.Items.Cast<ListViewItem>().Where(o => o.Tag == penalty).ToList())
            {
                penalties.Items.Remove(row);
            }
        }

        public bool RequiresSave { get; set; }

        public WageRate WageRate
        {
            get { return wageRate.SelectedItem as WageRate; }
        }

        public WorkType WorkType
        {
            get { return workType.SelectedItem as WorkType; }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private void OnAddPenalties(object sender, EventArgs e)
        {
            using (var penaltyList = IoC.Resolve<PenaltyPresenter>())
            {
                presenter.AddPenalties(penaltyList.DisplayAvailableForEmployeeType(presenter.EmployeeType, presenter.CurrentEmployeeTypePenalties));
            }
        }

        /// <summary>
        /// Saves when the presenter finds the description right, else says why and stays open.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            string error = presenter.ValidateDescription(description.Text);
            if (error.Length != 0)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            presenter.Save();
            DialogResult = DialogResult.OK;
        }

        private void Quietly(Action change)
        {
            bool was = updating;
            updating = true;
            try
            {
                change();
            }
            finally
            {
                updating = was;
            }
        }
    }
}

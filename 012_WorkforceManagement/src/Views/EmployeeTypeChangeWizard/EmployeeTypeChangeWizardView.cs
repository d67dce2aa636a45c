using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.Presenters.EmployeeTypeChangeWizard;

namespace WorkforceManagement.Views.EmployeeTypeChangeWizard
{
    /// <summary>
    /// Changes an employee's type in three pages: the work type, wage award, working hours (and
    /// weekly salary) that apply; the new employee type and classification for each of the
    /// employee's classifications; and Apply, which saves the change.
    /// </summary>
    public class EmployeeTypeChangeWizardView : Form, IEmployeeTypeChangeWizardView
    {
        private readonly Panel awardPage = new Panel { Dock = DockStyle.Fill };
        private readonly Panel typePage = new Panel { Dock = DockStyle.Fill };
        private readonly Panel applyPage = new Panel { Dock = DockStyle.Fill };
        private readonly Label pageTitle = new Label { Dock = DockStyle.Top, Height = 28, Padding = new Padding(8, 8, 8, 0), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly ComboBox workTypes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 240 };
        private readonly ListBox wageAwards = new ListBox { Width = 240, Height = 100 };
        private readonly ComboBox workingHours = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 240 };
        private readonly Label weeklySalaryLabel = new Label { Text = "Weekly salary", AutoSize = true, Anchor = AnchorStyles.Left, Visible = false };
        private readonly NumericUpDown weeklySalary = new NumberBox { Maximum = 1000000, DecimalPlaces = 2, Width = 120, Visible = false };
        private readonly ListView mappings = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Label summary = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly Button previous = new Button { Text = "< Previous", AutoSize = true };
        private readonly Button next = new Button { Text = "Next >", AutoSize = true };
        private readonly Button apply = new Button { Text = "Apply", Enabled = false };
        private EmployeeTypeChangeWizardPresenter presenter;
        private bool updating;

        public EmployeeTypeChangeWizardView()
        {
            Text = "Change Employee Type";
            ClientSize = new Size(560, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            Add(fields, "Work type", workTypes);
            Add(fields, "Wage award", wageAwards);
            Add(fields, "Working hours", workingHours);
            fields.Controls.Add(weeklySalaryLabel);
            fields.Controls.Add(weeklySalary);
            awardPage.Controls.Add(fields);

            mappings.Columns.Add("Current type and classification", 250);
            mappings.Columns.Add("New type and classification", 250);
            var map = new Button { Text = "Select New Type...", AutoSize = true };
            var reset = new Button { Text = "Reset" };
            var mapButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            mapButtons.Controls.AddRange(new Control[] { map, reset });
            typePage.Controls.Add(mappings);
            typePage.Controls.Add(mapButtons);

            applyPage.Controls.Add(summary);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, apply, next, previous });
            Controls.Add(awardPage);
            Controls.Add(typePage);
            Controls.Add(applyPage);
            Controls.Add(pageTitle);
            Controls.Add(buttons);
            CancelButton = cancel;

            workTypes.SelectedIndexChanged += (s, e) => { if (!updating) presenter.ChangeWorkType((WorkType)workTypes.SelectedItem); };
            wageAwards.SelectedIndexChanged += (s, e) => { if (!updating) presenter.ChangeWageAward((WageAward)wageAwards.SelectedItem); };
            wageAwards.Click += (s, e) => { if (!updating) presenter.ChangeWageAward((WageAward)wageAwards.SelectedItem); };
            workingHours.SelectedIndexChanged += (s, e) => { if (!updating) presenter.ChangeWorkingHours((WorkingHours)workingHours.SelectedItem); };
            weeklySalary.ValueChanged += (s, e) => { if (!updating) presenter.ChangeSalaryAmount(weeklySalary.Value); };
            map.Click += (s, e) => { if (mappings.SelectedItems.Count != 0) presenter.Map((EmployeeTypeClassification)mappings.SelectedItems[0].Tag); };
            mappings.DoubleClick += (s, e) => { if (mappings.SelectedItems.Count != 0) presenter.Map((EmployeeTypeClassification)mappings.SelectedItems[0].Tag); };
            reset.Click += (s, e) => presenter.ResetMapping();
            previous.Click += (s, e) => presenter.Previous();
            next.Click += (s, e) => presenter.Next();
            apply.Click += OnApply;
        }

        public bool IsApplyButtonEnabled
        {
            get { return apply.Enabled; }
            set { apply.Enabled = value; }
        }

        public bool IsNextButtonEnabled
        {
            get { return next.Enabled; }
            set { next.Enabled = value; }
        }

        public bool IsPreviousButtonEnabled
        {
            get { return previous.Enabled; }
            set { previous.Enabled = value; }
        }

        public bool IsWeeklySalaryVisible
        {
            get { return weeklySalary.Visible; }
            set { weeklySalary.Visible = weeklySalaryLabel.Visible = value; }
        }

        public decimal WeeklySalaryAmount
        {
            get { return weeklySalary.Value; }
            set { Updating(() => weeklySalary.Value = Math.Max(weeklySalary.Minimum, Math.Min(weeklySalary.Maximum, value))); }
        }

        public void AttachPresenter(EmployeeTypeChangeWizardPresenter presenter)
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

        public void AddWorkType(WorkType workType, bool isSelected)
        {
            Updating(() =>
            {
                workTypes.Items.Add(workType);
                if (isSelected)
                {
                    workTypes.SelectedItem = workType;
                    IsWeeklySalaryVisible = workType.Id == 1;
                }
            });
        }

        public void AddWageAward(WageAward wageAward, bool isSelected)
        {
            Updating(() =>
            {
                wageAwards.Items.Add(wageAward);
                if (isSelected)
                {
                    wageAwards.SelectedItem = wageAward;
                }
            });
        }

        public void ClearWorkingHours()
        {
            Updating(() => workingHours.Items.Clear());
        }

        public void AddWorkingHours(WorkingHours workingHours, bool isSelected)
        {
            Updating(() =>
            {
                this.workingHours.Items.Add(workingHours);
                if (isSelected)
                {
                    this.workingHours.SelectedItem = workingHours;
                }
            });
        }

        public void AddEmployeeTypeClassification(EmployeeTypeClassification classification)
        {
            var row = new ListViewItem(classification.ToString()) { Tag = classification };
            row.SubItems.Add(string.Empty);
            mappings.Items.Add(row);
        }

        public void SetEmployeeTypeMapping(EmployeeTypeClassification oldClassification, EmployeeTypeClassification newClassification)
        {
            ListViewItem row = mappings.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == oldClassification);
            if (row != null)
            {
                row.SubItems[1].Text = newClassification == null ? string.Empty : newClassification.ToString();
            }
        }

        public void DisplayPage(EmployeeTypeChangeWizardPageType pageType)
        {
            awardPage.Visible = pageType == EmployeeTypeChangeWizardPageType.SelectApplicableWageAward;
            typePage.Visible = pageType == EmployeeTypeChangeWizardPageType.SelectNewEmployeeType;
            applyPage.Visible = pageType == EmployeeTypeChangeWizardPageType.ApplyChanges;
            switch (pageType)
            {
                case EmployeeTypeChangeWizardPageType.SelectApplicableWageAward:
                    pageTitle.Text = "Select the work type, wage award and working hours that apply";
                    break;
                case EmployeeTypeChangeWizardPageType.SelectNewEmployeeType:
                    pageTitle.Text = "Select the new employee type for each classification";
                    break;
                default:
                    pageTitle.Text = "Apply the changes";
                    summary.Text = string.Format("Work type: {0}\r\nWage award: {1}\r\nWorking hours: {2}\r\n\r\n{3}",
                        workTypes.SelectedItem, wageAwards.SelectedItem, workingHours.SelectedItem,
                        string.Join("\r\n", mappings.Items.Cast<ListViewItem>().Select(o => o.Text + "  ->  " + o.SubItems[1].Text).ToArray()));
                    break;
            }
        }

        public Guid PromptForClassificationId(IEnumerable<EmployeeTypeClassification> list)
        {
            using (var dialog = new Form { Text = "Select Classification", ClientSize = new Size(360, 260), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var choices = new ListBox { Dock = DockStyle.Fill };
                foreach (EmployeeTypeClassification classification in list)
                {
                    choices.Items.Add(new Choice(classification));
                }

                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                dialog.Controls.Add(choices);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                choices.DoubleClick += (s, e) => { if (choices.SelectedItem != null) dialog.DialogResult = DialogResult.OK; };

                if (dialog.ShowDialog(this) == DialogResult.OK && choices.SelectedItem != null)
                {
                    return ((Choice)choices.SelectedItem).Classification.WageClassification.Id;
                }

                return Guid.Empty;
            }
        }

        private static void Add(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        private void Updating(Action action)
        {
            bool was = updating;
            updating = true;
            try
            {
                action();
            }
            finally
            {
                updating = was;
            }
        }

        private void OnApply(object sender, EventArgs e)
        {
            try
            {
                presenter.Save();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A classification offered for the new employee type, shown by its wage classification.
        /// </summary>
        private class Choice
        {
            public Choice(EmployeeTypeClassification classification)
            {
                Classification = classification;
            }

            public EmployeeTypeClassification Classification { get; private set; }

            public override string ToString()
            {
                return Classification.WageClassification.Description;
            }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.ReportEditor;

namespace WorkforceManagement.Views.ReportBatches
{
    /// <summary>
    /// The report batches of the group: their list, new and remove, and for the chosen batch its
    /// description, recipients, whether the payroll files go with it and the exportable reports it
    /// runs. Save writes the changes.
    /// </summary>
    public class ReportBatchEditorView : Form, IReportBatchEditorView
    {
        private readonly ListBox batches = new ListBox { Dock = DockStyle.Left, Width = 220, FormattingEnabled = true, IntegralHeight = false };
        private readonly TextBox description = new TextBox { Width = 300 };
        private readonly TextBox recipients = new TextBox { Width = 300 };
        private readonly CheckBox includePayroll = new CheckBox { Text = "Include payroll files", AutoSize = true };
        private readonly CheckedListBox reports = new CheckedListBox { Dock = DockStyle.Fill, DisplayMember = "Name", CheckOnClick = true, IntegralHeight = false };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private ReportBatchPresenter presenter;
        private bool showing;

        public ReportBatchEditorView()
        {
            Text = "Report Batches";
            ClientSize = new Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
            fields.Controls.Add(new Label { Text = "Description", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            fields.Controls.Add(description);
            fields.Controls.Add(new Label { Text = "Recipients", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            fields.Controls.Add(recipients);
            fields.Controls.Add(new Label());
            fields.Controls.Add(includePayroll);
            fields.Controls.Add(new Label { Text = "Reports", AutoSize = true });

            var batch = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8, 0, 0, 0) };
            batch.Controls.Add(reports);
            batch.Controls.Add(fields);

            var add = new Button { Text = "New" };
            var remove = new Button { Text = "Remove" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, remove, add });
            Controls.Add(batch);
            Controls.Add(batches);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += (s, e) =>
            {
                presenter.NewBatch();
                batches.SelectedIndex = batches.Items.Count - 1;
            };
            remove.Click += (s, e) => presenter.RemoveBatch(Selected);
            save.Click += (s, e) => presenter.Save();
            batches.Format += (s, e) => e.Value = ((ReportBatch)e.ListItem).Description ?? string.Empty;
            batches.SelectedIndexChanged += (s, e) => ShowSelected();
            description.TextChanged += (s, e) =>
            {
                if (!showing && Selected != null)
                {
                    presenter.SetDescription(Selected, description.Text);
                    batches.Items[batches.SelectedIndex] = Selected;
                }
            };
            recipients.TextChanged += (s, e) => { if (!showing) presenter.SetRecipients(Selected, recipients.Text); };
            includePayroll.Click += (s, e) => presenter.SetIncludePayrollFiles(Selected, includePayroll.Checked);
            reports.ItemCheck += (s, e) => presenter.SelectReport((ReportDetail)reports.Items[e.Index], e.NewValue == CheckState.Checked);
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public void AttachPresenter(ReportBatchPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            if (batches.Items.Count > 0)
            {
                batches.SelectedIndex = 0;
            }

            return ShowDialog() == DialogResult.OK;
        }

        public void Clear()
        {
            batches.Items.Clear();
            reports.Items.Clear();
        }

        public void AddReportBatch(ReportBatch batch)
        {
            batches.Items.Add(batch);
        }

        public void RemoveReportBatch(ReportBatch batch)
        {
            batches.Items.Remove(batch);
        }

        public void AddReport(ReportDetail report)
        {
            reports.Items.Add(report);
        }

        public void ResetSelection()
        {
            for (int i = 0; i < reports.Items.Count; i++)
            {
                reports.SetItemChecked(i, false);
            }
        }

        public void SelectReport(Guid reportId)
        {
            for (int i = 0; i < reports.Items.Count; i++)
            {
                if (new Guid(((ReportDetail)reports.Items[i]).Id) == reportId)
                {
                    reports.SetItemChecked(i, true);
                }
            }
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private ReportBatch Selected
        {
            get { return batches.SelectedItem as ReportBatch; }
        }

        /// <summary>
        /// Shows the chosen batch's fields and has the presenter tick its reports.
        /// </summary>
        private void ShowSelected()
        {
            var selected = Selected;
            showing = true;
            try
            {
                description.Text = selected == null ? string.Empty : selected.Description;
                recipients.Text = selected == null ? string.Empty : selected.Recipients;
                includePayroll.Checked = selected != null && selected.IncludePayroll;
            }
            finally
            {
                showing = false;
            }

            presenter.SelectReportBatch(selected);
        }
    }
}

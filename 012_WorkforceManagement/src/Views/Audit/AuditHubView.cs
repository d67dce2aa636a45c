using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Audit
{
    /// <summary>
    /// The audit of the interface runs (exports, imports, uploads): the runs of the chosen
    /// interface with their counts, the log of the selected run, and the purge of old runs.
    /// </summary>
    public class AuditHubView : Form, IAuditHubView
    {
        private readonly ComboBox types = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly CheckBox filtered = new CheckBox { Text = "Logs only", AutoSize = true };
        private readonly ListView runs = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly TextBox logs = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
        private AuditHubPresenter presenter;

        public AuditHubView()
        {
            Text = "Interface Audit";
            ClientSize = new Size(820, 460);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            runs.Columns.Add("Run", 140);
            runs.Columns.Add("Processed", 70);
            runs.Columns.Add("Succeeded", 70);
            runs.Columns.Add("Failed", 60);

            var purge = new Button { Text = "Purge", AutoSize = true };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(4) };
            top.Controls.AddRange(new Control[]
            {
                new Label { Text = "Interface", AutoSize = true, Margin = new Padding(3, 7, 3, 0) }, types, filtered, purge
            });

            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(runs);
            split.Panel2.Controls.Add(logs);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(split);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;
            Load += (s, e) => split.SplitterDistance = 360;

            types.SelectedIndexChanged += (s, e) => ShowRuns();
            filtered.CheckedChanged += (s, e) =>
            {
                presenter.Filtered = filtered.Checked;
                ShowRuns();
            };
            purge.Click += OnPurge;
            runs.SelectedIndexChanged += (s, e) => ShowLogs();
        }

        public void AddAuditLog(Collection<InterfaceAudit> audits)
        {
            runs.BeginUpdate();
            runs.Items.Clear();
            foreach (InterfaceAudit audit in audits)
            {
                var row = new ListViewItem(audit.RunDateTime.ToString("g")) { Tag = audit };
                row.SubItems.Add(audit.RecordsProcessed.ToString());
                row.SubItems.Add(audit.RecordsSuccess.ToString());
                row.SubItems.Add(audit.RecordsFail.ToString());
                runs.Items.Add(row);
            }

            runs.EndUpdate();
            logs.Clear();
        }

        public void AddTypes(Collection<InterfaceType> types)
        {
            foreach (InterfaceType type in types)
            {
                this.types.Items.Add(type);
            }

            if (this.types.Items.Count > 0)
            {
                this.types.SelectedIndex = 0;
            }
        }

        public void AttachPresenter(AuditHubPresenter presenter)
        {
            this.presenter = presenter;
            presenter.Filtered = filtered.Checked;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        private void ShowRuns()
        {
            var type = types.SelectedItem as InterfaceType;
            if (presenter != null && type != null)
            {
                presenter.SetAuditLogs(type.Id);
            }
        }

        private void ShowLogs()
        {
            logs.Clear();
            if (runs.SelectedItems.Count > 0)
            {
                logs.Lines = new System.Collections.Generic.List<string>(((InterfaceAudit)runs.SelectedItems[0].Tag).Logs).ToArray();
            }
        }

        private void OnPurge(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Delete the audit of the runs older than four weeks?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.PurgeRecords();
                ShowRuns();
            }
        }
    }
}

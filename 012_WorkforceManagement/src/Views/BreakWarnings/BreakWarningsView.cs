using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.BreakWarnings;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.BreakWarnings
{
    /// <summary>
    /// The break warnings of shifts: ignore them, force the breaks in, or go back to the shift.
    /// </summary>
    public class BreakWarningsView : Form, IBreakWarningsView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };
        private BreakWarningPresenter presenter;

        public BreakWarningsView()
        {
            Text = "Break Warnings";
            ClientSize = new Size(640, 280);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;

            list.Columns.Add("Date", 90);
            list.Columns.Add("Employee", 150);
            list.Columns.Add("Shift", 120);
            list.Columns.Add("Warning", 260);

            var ignore = new Button { Text = "Ignore", DialogResult = DialogResult.OK, AutoSize = true };
            var force = new Button { Text = "Force Breaks", DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, force, ignore });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = cancel;

            ignore.Click += (s, e) => presenter.SetBreakWarningResult(BreakWarningResult.Ignore);
            force.Click += (s, e) => presenter.SetBreakWarningResult(BreakWarningResult.Force);
        }

        public void AttachPresenter(BreakWarningPresenter presenter)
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

        public void AddBreakWarning(PayrollDetail detail, PayrollWarning warning)
        {
            var row = new ListViewItem(warning.Date.ToShortDateString()) { Tag = detail };
            row.SubItems.Add(warning.Employee);
            row.SubItems.Add(detail.StartTime.ToShortTimeString() + " - " + detail.EndTime.ToShortTimeString());
            row.SubItems.Add(warning.Message);
            list.Items.Add(row);
        }

        public void Clear()
        {
            list.Items.Clear();
        }
    }
}

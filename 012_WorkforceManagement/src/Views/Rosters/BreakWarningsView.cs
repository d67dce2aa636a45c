using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.BreakWarnings;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// The shifts that lack the breaks their employee type needs: the user has the breaks put in
    /// (Force), keeps the shifts as they are (Ignore) or goes back to change them (None).
    /// </summary>
    public class BreakWarningsView : Form, IBreakWarningsView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
        private BreakWarningPresenter presenter;

        public BreakWarningsView()
        {
            Text = "Break Warnings";
            ClientSize = new Size(900, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Employee", 160);
            list.Columns.Add("Date", 90);
            list.Columns.Add("Shift", 100);
            list.Columns.Add("Breaks", 150);
            list.Columns.Add("Warning", 380);

            var note = new Label { Dock = DockStyle.Top, Height = 30, Padding = new Padding(6), Text = "These shifts lack breaks that their employee type needs." };
            var addBreaks = new Button { Text = "Add Breaks", Width = 90, DialogResult = DialogResult.OK };
            var ignore = new Button { Text = "Ignore", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ignore, addBreaks });
            Controls.Add(list);
            Controls.Add(note);
            Controls.Add(buttons);
            CancelButton = cancel;

            addBreaks.Click += (s, e) => presenter.SetBreakWarningResult(BreakWarningResult.Force);
            ignore.Click += (s, e) => presenter.SetBreakWarningResult(BreakWarningResult.Ignore);
            FormClosing += (s, e) =>
            {
                if (DialogResult != DialogResult.OK)
                {
                    presenter.SetBreakWarningResult(BreakWarningResult.None);
                }
            };
        }

        public void AttachPresenter(BreakWarningPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        void IBreakWarningsView.Display()
        {
            ShowDialog();
        }

        public void AddBreakWarning(PayrollDetail detail, PayrollWarning warning)
        {
            var row = new ListViewItem(detail.PayrollDate.PayrollEmployee.ToString()) { Tag = detail };
            row.SubItems.Add(detail.RosterDetailDate.ToShortDateString());
            row.SubItems.Add(string.Format("{0:HH:mm}-{1:HH:mm}", detail.StartTime, detail.EndTime));
            row.SubItems.Add(string.Join(", ", new[] { detail.Break1, detail.Break2, detail.Break3 }.Where(o => o.IsValid).Select(o => string.Format("{0:HH:mm}-{1:HH:mm}", o.Start, o.End)).ToArray()));
            row.SubItems.Add(warning.Message);
            list.Items.Add(row);
        }

        public void Clear()
        {
            list.Items.Clear();
        }
    }
}

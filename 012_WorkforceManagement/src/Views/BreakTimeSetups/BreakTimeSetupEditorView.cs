using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.BreakTimeSetups
{
    /// <summary>
    /// One break time setup: its description and up to three breaks, each with the minutes worked
    /// before it, its length, whether it is paid and the minutes before the next after a restart.
    /// </summary>
    public class BreakTimeSetupEditorView : Form, IBreakTimeSetupEditorView
    {
        private readonly TextBox description = new TextBox { Width = 300 };
        private readonly BreakTimeSetupDetail[] details = new BreakTimeSetupDetail[3];
        private readonly CheckBox[] enabled = new CheckBox[3];
        private readonly NumericUpDown[] minutesWorked = new NumericUpDown[3];
        private readonly CheckBox[] fromStartOfDay = new CheckBox[3];
        private readonly NumericUpDown[] entitlement = new NumericUpDown[3];
        private readonly CheckBox[] paid = new CheckBox[3];
        private readonly NumericUpDown[] minutesAfterRestart = new NumericUpDown[3];
        private BreakTimeSetupEditorPresenter presenter;

        public BreakTimeSetupEditorView()
        {
            Text = "Break Time Setup";
            ClientSize = new Size(640, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Description", AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(description);

            var grid = new TableLayoutPanel { ColumnCount = 7, Dock = DockStyle.Fill, Padding = new Padding(8) };
            foreach (string caption in new[] { "Break", "Enabled", "After minutes worked", "From start of day", "Minutes", "Paid", "Minutes after restart" })
            {
                grid.Controls.Add(new Label { Text = caption, AutoSize = true, MaximumSize = new Size(90, 0) });
            }

            for (int i = 0; i < 3; i++)
            {
                enabled[i] = new CheckBox { Width = 20 };
                minutesWorked[i] = new NumberBox { Maximum = 1440, Width = 70 };
                fromStartOfDay[i] = new CheckBox { Width = 20 };
                entitlement[i] = new NumberBox { Maximum = 1440, Width = 70 };
                paid[i] = new CheckBox { Width = 20 };
                minutesAfterRestart[i] = new NumberBox { Maximum = 1440, Width = 70 };
                grid.Controls.AddRange(new Control[]
                {
                    new Label { Text = (i + 1).ToString(), AutoSize = true, Anchor = AnchorStyles.Left },
                    enabled[i], minutesWorked[i], fromStartOfDay[i], entitlement[i], paid[i], minutesAfterRestart[i]
                });
            }

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(grid);
            Controls.Add(top);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AttachPresenter(BreakTimeSetupEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public BreakTimeSetupDetail Break1
        {
            get { return GetBreak(0); }
            set { SetBreak(0, value); }
        }

        public BreakTimeSetupDetail Break2
        {
            get { return GetBreak(1); }
            set { SetBreak(1, value); }
        }

        public BreakTimeSetupDetail Break3
        {
            get { return GetBreak(2); }
            set { SetBreak(2, value); }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        private void SetBreak(int index, BreakTimeSetupDetail detail)
        {
            details[index] = detail;
            enabled[index].Checked = detail.IsEnabled;
            minutesWorked[index].Value = detail.MinutesWorked;
            fromStartOfDay[index].Checked = detail.IsFromStartOfDay;
            entitlement[index].Value = detail.Entitlement;
            paid[index].Checked = detail.IsPaid;
            minutesAfterRestart[index].Value = detail.DefaultMintuesAfterRestart;
        }

        private BreakTimeSetupDetail GetBreak(int index)
        {
            var detail = details[index] ?? new BreakTimeSetupDetail { BreakNumber = index + 1 };
            detail.IsEnabled = enabled[index].Checked;
            detail.MinutesWorked = (int)minutesWorked[index].Value;
            detail.IsFromStartOfDay = fromStartOfDay[index].Checked;
            detail.Entitlement = (int)entitlement[index].Value;
            detail.IsPaid = paid[index].Checked;
            detail.DefaultMintuesAfterRestart = (int)minutesAfterRestart[index].Value;
            return detail;
        }
    }
}

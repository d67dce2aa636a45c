using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.AdjustmentReasons
{
    /// <summary>
    /// The reason for a change to a timesheet's times, picked beside the changed row: the cancel
    /// entry first, then the reasons; OK gives the presenter the picked reason.
    /// </summary>
    public class AdjustmentReasonView : Form, IAdjustmentReasonView
    {
        private readonly ListBox reasons = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private AdjustmentReasonPresenter presenter;

        public AdjustmentReasonView()
        {
            Text = "Reason for the change";
            ClientSize = new Size(300, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(reasons);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ok.Click += (s, e) => presenter.Reason = reasons.SelectedItem as BaseCode;
            reasons.DoubleClick += (s, e) =>
            {
                if (reasons.SelectedItem != null)
                {
                    ok.PerformClick();
                }
            };
        }

        public void AddAdjustmentReason(ICode reason)
        {
            reasons.Items.Add(reason);
        }

        public void AddAdjustmentCancel(ICode reason)
        {
            reasons.Items.Add(reason);
        }

        public bool Display(int x, int y)
        {
            Location = new Point(x, y);
            return ShowDialog() == DialogResult.OK;
        }

        public void AttachPresenter(AdjustmentReasonPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.LeaveRequests
{
    /// <summary>
    /// Asks for the reason a leave request is denied; OK denies it.
    /// </summary>
    public class LeaveRequestDenialView : Form, ILeaveRequestDenialView
    {
        private readonly TextBox reason = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        public LeaveRequestDenialView()
        {
            Text = "Deny Leave Request";
            ClientSize = new Size(400, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var caption = new Label { Text = "Reason for denying the request", Dock = DockStyle.Top, Height = 24, Padding = new Padding(6, 6, 0, 0) };
            var ok = new Button { Text = "Deny", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(reason);
            Controls.Add(caption);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        public string DenialReason
        {
            get { return reason.Text; }
            set { reason.Text = value; }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

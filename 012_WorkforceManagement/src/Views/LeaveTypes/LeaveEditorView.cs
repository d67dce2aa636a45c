using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveTypes
{
    /// <summary>
    /// One day type: its description, whether its leave is paid, may be requested at the kiosk and
    /// is a liability (shown after a number of years), and whether it is active. OK saves it.
    /// </summary>
    public class LeaveEditorView : Form, ILeaveEditorView
    {
        private readonly TextBox description = new TextBox { Width = 260, MaxLength = 50 };
        private readonly CheckBox paidLeave = new CheckBox { Text = "Paid leave", AutoSize = true };
        private readonly CheckBox kioskLeaveRequest = new CheckBox { Text = "May be requested at the kiosk", AutoSize = true };
        private readonly CheckBox liability = new CheckBox { Text = "Liability, shown after (years)", AutoSize = true };
        private readonly NumericUpDown liabilityYears = new NumberBox { Maximum = 100, Width = 60, Enabled = false };
        private readonly CheckBox active = new CheckBox { Text = "Active", AutoSize = true };
        private readonly Button ok = new Button { Text = "OK" };
        private LeaveEditorPresenter presenter;

        public LeaveEditorView()
        {
            Text = "Day Type";
            ClientSize = new Size(400, 210);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            fields.Controls.Add(new Label { Text = "Description", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(description);
            fields.Controls.Add(new Label());
            fields.Controls.Add(paidLeave);
            fields.Controls.Add(new Label());
            fields.Controls.Add(kioskLeaveRequest);
            fields.Controls.Add(new Label());
            var liabilityRow = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            liabilityRow.Controls.AddRange(new Control[] { liability, liabilityYears });
            fields.Controls.Add(liabilityRow);
            fields.Controls.Add(new Label());
            fields.Controls.Add(active);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            description.TextChanged += (s, e) => { if (presenter != null) presenter.SetDescription(description.Text); };
            paidLeave.CheckedChanged += (s, e) => { if (presenter != null) presenter.SetPaidLeave(paidLeave.Checked); };
            kioskLeaveRequest.CheckedChanged += (s, e) => { if (presenter != null) presenter.SetIsKioskLeaveRequest(kioskLeaveRequest.Checked); };
            liability.CheckedChanged += (s, e) =>
            {
                liabilityYears.Enabled = liability.Checked;
                if (presenter != null) presenter.SetIsLiability(liability.Checked);
            };
            liabilityYears.ValueChanged += (s, e) => { if (presenter != null) presenter.SetLiabilityYears((int)liabilityYears.Value); };
            active.CheckedChanged += (s, e) => { if (presenter != null) presenter.SetActive(active.Checked); };
            ok.Click += (s, e) =>
            {
                if (presenter.Save())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public void AttachPresenter(LeaveEditorPresenter presenter)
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

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        /// <summary>
        /// OK is offered only when something was changed.
        /// </summary>
        public bool HasChanges
        {
            get { return ok.Enabled; }
            set { ok.Enabled = value; }
        }

        public bool IsActive
        {
            get { return active.Checked; }
            set { active.Checked = value; }
        }

        public bool IsPaidLeave
        {
            get { return paidLeave.Checked; }
            set { paidLeave.Checked = value; }
        }

        public bool IsLiability
        {
            get { return liability.Checked; }
            set { liability.Checked = value; }
        }

        public bool IsKioskLeaveRequest
        {
            get { return kioskLeaveRequest.Checked; }
            set { kioskLeaveRequest.Checked = value; }
        }

        public int ShowLiabilityAfterYears
        {
            get { return (int)liabilityYears.Value; }
            set { liabilityYears.Value = value; }
        }

        public void DisplayMessage(string message, string caption, MessageBoxIcon icon)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, icon);
        }
    }
}

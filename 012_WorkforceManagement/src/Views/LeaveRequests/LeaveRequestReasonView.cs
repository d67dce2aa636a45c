using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveRequests
{
    /// <summary>
    /// One leave request: the employee, the dates, the reason given and any denial's reason; OK
    /// changes its leave type to the one chosen.
    /// </summary>
    public class LeaveRequestReasonView : Form, ILeaveRequestReasonView
    {
        private readonly Label employee = new Label { AutoSize = true };
        private readonly Label dates = new Label { AutoSize = true };
        private readonly ComboBox dayType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly TextBox reason = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Width = 300, Height = 80 };
        private readonly TextBox denialReason = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Width = 300, Height = 60 };
        private LeaveRequestListPresenter presenter;

        public LeaveRequestReasonView()
        {
            Text = "Leave Request";
            ClientSize = new Size(440, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            fields.Controls.Add(new Label { Text = "Employee", AutoSize = true });
            fields.Controls.Add(employee);
            fields.Controls.Add(new Label { Text = "Dates", AutoSize = true });
            fields.Controls.Add(dates);
            fields.Controls.Add(new Label { Text = "Leave type", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(dayType);
            fields.Controls.Add(new Label { Text = "Reason", AutoSize = true });
            fields.Controls.Add(reason);
            fields.Controls.Add(new Label { Text = "Denial reason", AutoSize = true });
            fields.Controls.Add(denialReason);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void AttachPresenter(LeaveRequestListPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void ClearDayTypes()
        {
            dayType.Items.Clear();
        }

        public void AddDayType(DayType item, bool isSelected)
        {
            dayType.Items.Add(item);
            if (isSelected)
            {
                dayType.SelectedItem = item;
            }
        }

        public bool Display(EmployeeLeaveRequest request)
        {
            employee.Text = request.Employee.ToString();
            dates.Text = request.FromDateTime.ToShortDateString() + " - " + request.ToDateTime.ToShortDateString();
            reason.Text = request.RequestReason;
            denialReason.Text = request.DenialReason;

            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            var chosen = dayType.SelectedItem as DayType;
            if (chosen != null && chosen.Id != request.DayType.Id)
            {
                presenter.ChangeLeaveType(request, chosen);
            }

            return true;
        }
    }
}

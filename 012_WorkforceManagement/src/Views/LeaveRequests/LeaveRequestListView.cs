using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.LeaveRequests
{
    /// <summary>
    /// The employees' leave requests, filtered by status and leave type: approve, deny (with a
    /// reason), see a request's reason and change its leave type, open the employee's calendar and
    /// the public holidays.
    /// </summary>
    public class LeaveRequestListView : Form, ILeaveRequestListView
    {
        private static readonly EmployeeLeaveRequestApprovalStatus[] Statuses =
        {
            EmployeeLeaveRequestApprovalStatus.Unapproved, EmployeeLeaveRequestApprovalStatus.Cancelled,
            EmployeeLeaveRequestApprovalStatus.Approved, EmployeeLeaveRequestApprovalStatus.Denied
        };

        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly ComboBox statusFilter = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
        private readonly ComboBox typeFilter = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private readonly Button approve = new Button { Text = "Approve" };
        private readonly Button deny = new Button { Text = "Deny..." };
        private readonly List<EmployeeLeaveRequest> requests = new List<EmployeeLeaveRequest>();
        private LeaveRequestListPresenter presenter;

        public LeaveRequestListView()
        {
            Text = "Leave Requests";
            ClientSize = new Size(980, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var filters = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(6, 6, 6, 0) };
            filters.Controls.Add(new Label { Text = "Status", AutoSize = true, Margin = new Padding(0, 6, 4, 0) });
            filters.Controls.Add(statusFilter);
            filters.Controls.Add(new Label { Text = "Leave type", AutoSize = true, Margin = new Padding(12, 6, 4, 0) });
            filters.Controls.Add(typeFilter);

            var reason = new Button { Text = "Reason...", Width = 80 };
            var employeeCalendar = new Button { Text = "Employee Calendar...", Width = 130 };
            var publicCalendar = new Button { Text = "Public Holidays...", Width = 120 };
            var refresh = new Button { Text = "Refresh" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, refresh, publicCalendar, employeeCalendar, reason, deny, approve });
            Controls.Add(list);
            Controls.Add(filters);
            Controls.Add(buttons);
            CancelButton = close;

            statusFilter.SelectionChangeCommitted += (s, e) =>
            {
                presenter.StatusFilterIndex = statusFilter.SelectedIndex <= 0 ? -1 : (int)Statuses[statusFilter.SelectedIndex - 1];
                FilterGrid();
            };
            typeFilter.SelectionChangeCommitted += (s, e) =>
            {
                var dayType = typeFilter.SelectedItem as DayType;
                presenter.TypeFilterIndex = dayType == null ? -1 : dayType.Id;
                FilterGrid();
            };
            approve.Click += (s, e) => { if (Selected != null && presenter.Approve(Selected)) FilterGrid(); };
            deny.Click += (s, e) => { if (Selected != null && presenter.Deny(Selected)) FilterGrid(); };
            reason.Click += OnReason;
            list.DoubleClick += OnReason;
            employeeCalendar.Click += (s, e) => { if (Selected != null) presenter.ViewEmployeeCalendar(Selected.Employee.Id, Selected.FromDateTime); };
            publicCalendar.Click += (s, e) => presenter.ViewPublicCalendar();
            refresh.Click += (s, e) => presenter.LoadView(false);
        }

        public bool IsEditEnabled
        {
            get { return approve.Enabled; }
            set
            {
                approve.Enabled = value;
                deny.Enabled = value;
            }
        }

        public void AttachPresenter(LeaveRequestListPresenter presenter)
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

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void SetupGrid()
        {
            if (list.Columns.Count == 0)
            {
                list.Columns.Add("Employee", 150);
                list.Columns.Add("Leave type", 120);
                list.Columns.Add("From", 90);
                list.Columns.Add("To", 90);
                list.Columns.Add("Times", 90);
                list.Columns.Add("Requested", 120);
                list.Columns.Add("Status", 80);
                list.Columns.Add("Reason", 120);
                list.Columns.Add("Denial reason", 120);
            }

            requests.Clear();
            list.Items.Clear();
        }

        public void LoadStatuses()
        {
            statusFilter.Items.Clear();
            statusFilter.Items.Add("(all)");
            foreach (EmployeeLeaveRequestApprovalStatus status in Statuses)
            {
                statusFilter.Items.Add(status.ToString());
            }

            statusFilter.SelectedIndex = 0;
        }

        public void LoadRequestTypes(Collection<DayType> types)
        {
            typeFilter.Items.Clear();
            typeFilter.Items.Add("(all)");
            foreach (DayType dayType in types)
            {
                typeFilter.Items.Add(dayType);
            }

            typeFilter.SelectedIndex = 0;
        }

        public void AddLeaveRequest(EmployeeLeaveRequest request)
        {
            requests.Add(request);
        }

        public void SortGrid()
        {
            requests.Sort((a, b) => a.FromDateTime.CompareTo(b.FromDateTime));
        }

        /// <summary>
        /// Shows the requests that the presenter's filters let through.
        /// </summary>
        public void FilterGrid()
        {
            EmployeeLeaveRequest selected = Selected;
            list.BeginUpdate();
            list.Items.Clear();
            foreach (EmployeeLeaveRequest request in requests.Where(o => presenter.IsVisible(o)))
            {
                var row = new ListViewItem(request.Employee.ToString()) { Tag = request };
                row.SubItems.Add(request.DayType.Description);
                row.SubItems.Add(request.FromDateTime.ToShortDateString());
                row.SubItems.Add(request.ToDateTime.ToShortDateString());
                row.SubItems.Add(request.StartTime == 0 && request.EndTime == 0 ? "Full day" : Time(request.StartTime) + " - " + Time(request.EndTime));
                row.SubItems.Add(request.RequestedDateTime == DateTime.MinValue ? string.Empty : request.RequestedDateTime.ToString("g", CultureInfo.CurrentCulture));
                row.SubItems.Add((request.IsCancellation ? "Cancel: " : string.Empty) + request.ApprovalStatus);
                row.SubItems.Add(request.RequestReason);
                row.SubItems.Add(request.DenialReason);
                list.Items.Add(row);
                row.Selected = request == selected;
            }

            list.EndUpdate();
        }

        public void UnselectAll()
        {
            list.SelectedItems.Clear();
        }

        private static string Time(int hhmm)
        {
            return DateUtilities.ToDateTime(hhmm).ToShortTimeString();
        }

        private EmployeeLeaveRequest Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (EmployeeLeaveRequest)list.SelectedItems[0].Tag; }
        }

        private void OnReason(object sender, EventArgs e)
        {
            if (Selected != null && presenter.ViewReason(Selected))
            {
                FilterGrid();
            }
        }
    }
}

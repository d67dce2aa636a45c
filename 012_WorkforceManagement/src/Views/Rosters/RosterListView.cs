using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.Presenters.RosterList;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// The rosters of a site by status (schedules, rosters being worked, templates, completed
    /// rosters, shifts), filtered by area and by week; the roster picked is opened. The commands
    /// activate, complete, reactivate, recalculate the costs of, delete, lock and unlock the rosters
    /// selected, and show the warnings that stop them.
    /// </summary>
    public class RosterListView : Form, IRosterListView
    {
        private readonly ComboBox site = new ComboBox { Left = 60, Top = 10, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox area = new ComboBox { Left = 300, Top = 10, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox status = new ComboBox { Left = 545, Top = 10, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
        private readonly DateTimePicker dateFrom = new DateTimePicker { Left = 60, Top = 42, Width = 180, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
        private readonly DateTimePicker dateTo = new DateTimePicker { Left = 300, Top = 42, Width = 180, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel commands = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 130, FlowDirection = FlowDirection.TopDown };
        private readonly Button activate = new Button { Text = "Activate", Width = 120 };
        private readonly Button complete = new Button { Text = "Complete", Width = 120 };
        private readonly Button uncomplete = new Button { Text = "Reactivate", Width = 120 };
        private readonly Button recalculate = new Button { Text = "Recalculate Costs", Width = 120 };
        private readonly Button delete = new Button { Text = "Delete", Width = 120 };
        private readonly Button lockRoster = new Button { Text = "Lock", Width = 120, Enabled = false };
        private readonly Button unlockRoster = new Button { Text = "Unlock", Width = 120, Enabled = false };
        private readonly Button select = new Button { Text = "Open", DialogResult = DialogResult.OK, Enabled = false };
        private readonly Label message = new Label { AutoSize = true, Padding = new Padding(6) };
        private readonly List<Roster> rosters = new List<Roster>();
        private RosterListPresenter presenter;
        private bool updating;

        public RosterListView()
        {
            Text = "Rosters";
            ClientSize = new Size(900, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Roster", 260);
            list.Columns.Add("Area", 150);
            list.Columns.Add("Week ending", 100);
            list.Columns.Add("Status", 100);
            list.Columns.Add("Locked", 60);
            status.Format += (s, e) => e.Value = TypeDescriptor.GetConverter(e.ListItem).ConvertToString(e.ListItem);

            var filters = new Panel { Dock = DockStyle.Top, Height = 74 };
            filters.Controls.AddRange(new Control[]
            {
                new Label { Text = "Site", Left = 10, Top = 13, Width = 50 }, site,
                new Label { Text = "Area", Left = 250, Top = 13, Width = 50 }, area,
                new Label { Text = "Status", Left = 490, Top = 13, Width = 55 }, status,
                new Label { Text = "From", Left = 10, Top = 45, Width = 50 }, dateFrom,
                new Label { Text = "To", Left = 250, Top = 45, Width = 50 }, dateTo
            });
            commands.Controls.AddRange(new Control[] { activate, complete, uncomplete, recalculate, delete, lockRoster, unlockRoster });
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, select, message });
            Controls.Add(list);
            Controls.Add(commands);
            Controls.Add(filters);
            Controls.Add(buttons);
            AcceptButton = select;
            CancelButton = close;

            site.SelectionChangeCommitted += (s, e) => presenter.ChangeSite((Area)site.SelectedItem);
            area.SelectionChangeCommitted += (s, e) => presenter.ChangeArea((Area)area.SelectedItem);
            status.SelectionChangeCommitted += (s, e) => presenter.ChangeRosterStatus((RosterListMode)status.SelectedItem);
            dateFrom.ValueChanged += (s, e) =>
            {
                if (!updating) presenter.ChangeFilterStartDate(dateFrom.Checked ? dateFrom.Value.Date : DateTime.MinValue);
            };
            dateTo.ValueChanged += (s, e) =>
            {
                if (!updating) presenter.ChangeFilterEndDate(dateTo.Checked ? dateTo.Value.Date : DateTime.MinValue);
            };
            list.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && SelectedRoster != null) presenter.ChangeSelectedRoster(SelectedRoster);
            };
            list.DoubleClick += (s, e) =>
            {
                if (select.Enabled) DialogResult = DialogResult.OK;
            };

            activate.Click += (s, e) => ShowWarnings(presenter.ActivateRoster(SelectedRosters), "Activated");
            complete.Click += (s, e) => ShowWarnings(presenter.CompleteRoster(SelectedRosters), "Completed");
            recalculate.Click += (s, e) => ShowWarnings(presenter.RecalculateCosts(SelectedRosters), "Costs recalculated");
            uncomplete.Click += (s, e) =>
            {
                if (presenter.UncompleteRoster(SelectedRoster)) message.Text = "Reactivated";
            };
            delete.Click += (s, e) => presenter.DeleteRoster();
            lockRoster.Click += (s, e) => ChangeLock(presenter.LockRoster);
            unlockRoster.Click += (s, e) => ChangeLock(presenter.UnlockRoster);
        }

        public bool CanUnlockRosters
        {
            get { return unlockRoster.Visible; }
            set { unlockRoster.Visible = value; }
        }

        public DateTime DateFrom
        {
            get { return dateFrom.Checked ? dateFrom.Value.Date : DateTime.MinValue; }
            set { SetDate(dateFrom, value); }
        }

        public DateTime DateTo
        {
            get { return dateTo.Checked ? dateTo.Value.Date : DateTime.MinValue; }
            set { SetDate(dateTo, value); }
        }

        public bool IsActivateCommandEnabled
        {
            get { return activate.Enabled; }
            set { activate.Enabled = value; }
        }

        public bool IsCommandToolbarVisible
        {
            get { return commands.Visible; }
            set { commands.Visible = value; }
        }

        public bool IsCompleteCommandEnabled
        {
            get { return complete.Enabled; }
            set { complete.Enabled = value; }
        }

        public bool IsDeleteCommandEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsLockCommandEnabled
        {
            get { return lockRoster.Enabled; }
            set { lockRoster.Enabled = value; }
        }

        public bool IsRecalculateCommandEnabled
        {
            get { return recalculate.Enabled; }
            set { recalculate.Enabled = value; }
        }

        public bool IsSelectButtonEnabled
        {
            get { return select.Enabled; }
            set { select.Enabled = value; }
        }

        public bool IsUncompleteCommandEnabled
        {
            get { return uncomplete.Enabled; }
            set { uncomplete.Enabled = value; }
        }

        public bool IsUnlockCommandEnabled
        {
            get { return unlockRoster.Enabled; }
            set { unlockRoster.Enabled = value; }
        }

        public Roster SelectedRoster
        {
            get { return list.SelectedItems.Count == 0 ? null : (Roster)list.SelectedItems[0].Tag; }
        }

        private IEnumerable<Roster> SelectedRosters
        {
            get { return list.SelectedItems.Cast<ListViewItem>().Select(o => (Roster)o.Tag).ToList(); }
        }

        public void AttachPresenter(RosterListPresenter presenter)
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

        public void AddArea(Area area)
        {
            this.area.Items.Add(area);
        }

        public void AddRoster(Roster roster)
        {
            rosters.Add(roster);
            if (presenter.IsVisible(roster))
            {
                AddRow(roster);
            }
        }

        public void AddSite(Area site, bool isSelected)
        {
            this.site.Items.Add(site);
            if (isSelected)
            {
                this.site.SelectedItem = site;
            }
        }

        public void AddStatus(RosterListMode status, bool isSelected)
        {
            this.status.Items.Add(status);
            if (isSelected)
            {
                this.status.SelectedItem = status;
            }
        }

        public void BeginUpdate()
        {
            updating = true;
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
            updating = false;
        }

        public void Clear()
        {
            site.Items.Clear();
            area.Items.Clear();
            area.Items.Add(new Area(Guid.Empty, "(All areas)"));
            area.SelectedIndex = 0;
            status.Items.Clear();
            rosters.Clear();
            list.Items.Clear();
            message.Text = string.Empty;
        }

        public void Filter()
        {
            list.Items.Clear();
            foreach (Roster roster in rosters.Where(o => presenter.IsVisible(o)))
            {
                AddRow(roster);
            }
        }

        /// <summary>
        /// The roster's row, selected when it is the presenter's selection.
        /// </summary>
        private void AddRow(Roster roster)
        {
            ListViewItem row = list.Items.Add(Row(roster));
            if (roster == presenter.SelectedRoster)
            {
                bool wasUpdating = updating;
                updating = true;
                row.Selected = true;
                updating = wasUpdating;
            }
        }

        public void Remove(Roster roster)
        {
            rosters.Remove(roster);
            foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Where(o => o.Tag == roster).ToList())
            {
                list.Items.Remove(row);
            }
        }

        public void SetRosterMode(RosterListMode mode)
        {
            Text = "Rosters - " + TypeDescriptor.GetConverter(mode).ConvertToString(mode);
        }

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void ShowValidationError(string message, string title)
        {
            MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void WaitCursorOn()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void WaitCursorOff()
        {
            Cursor = Cursors.Default;
        }

        private void SetDate(DateTimePicker picker, DateTime value)
        {
            bool wasUpdating = updating;
            updating = true;
            picker.Checked = value != DateTime.MinValue;
            if (value != DateTime.MinValue)
            {
                picker.Value = value;
            }

            updating = wasUpdating;
        }

        private static ListViewItem Row(Roster roster)
        {
            var row = new ListViewItem(roster.Description) { Tag = roster };
            row.SubItems.Add(roster.Area.Description);
            row.SubItems.Add(roster.Weekending.ToShortDateString());
            row.SubItems.Add(TypeDescriptor.GetConverter(roster.RosterStatus).ConvertToString(roster.RosterStatus));
            row.SubItems.Add(roster.IsUserLocked ? "Locked" : string.Empty);
            return row;
        }

        private void ChangeLock(Action<Roster> change)
        {
            ListViewItem selected = list.SelectedItems.Count == 0 ? null : list.SelectedItems[0];
            if (selected != null)
            {
                Roster roster = (Roster)selected.Tag;
                change(roster);
                selected.SubItems[4].Text = roster.IsUserLocked ? "Locked" : string.Empty;
                presenter.ChangeSelectedRoster(roster);
            }
        }

        /// <summary>
        /// The warnings that stopped a command, in the roster warnings screen; without any, what was done.
        /// </summary>
        private void ShowWarnings(IEnumerable<PayrollWarning> warnings, string done)
        {
            message.Text = string.Empty;
            if (warnings.Any())
            {
                using (var warningList = IoC.Resolve<RosterWarningsPresenter>())
                {
                    warningList.Clear();
                    warningList.AddWarningRange(warnings);
                    warningList.Display();
                }
            }
            else
            {
                message.Text = done;
            }
        }
    }
}

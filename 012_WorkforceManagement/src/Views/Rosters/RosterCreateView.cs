using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.RosterCreateWizard;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// The new roster wizard: the site and area, then page by page what to make (a week's roster,
    /// a set of shifts or a template), what from (nothing, a set of shifts, a template or an
    /// existing roster) and for which week, the roster or template to start from, and a summary
    /// before Create.
    /// </summary>
    public class RosterCreateView : Form, IRosterCreateView
    {
        private readonly ComboBox site = new ComboBox { Left = 70, Top = 10, Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox area = new ComboBox { Left = 340, Top = 10, Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };

        private readonly Panel typePage = new Panel { Dock = DockStyle.Fill };
        private readonly RadioButton typeRoster = new RadioButton { Text = "A roster for a week", Left = 20, Top = 40, Width = 300, Checked = true };
        private readonly RadioButton typeShift = new RadioButton { Text = "A set of shifts", Left = 20, Top = 65, Width = 300 };
        private readonly RadioButton typeTemplate = new RadioButton { Text = "A roster template for standard working week", Left = 20, Top = 90, Width = 300 };
        private readonly NumericUpDown workWeek = new NumberBox { Left = 330, Top = 90, Width = 50, Minimum = 1, Maximum = 1, Enabled = false };

        private readonly Panel sourcePage = new Panel { Dock = DockStyle.Fill };
        private readonly RadioButton sourceNew = new RadioButton { Text = "A new, empty roster", Left = 20, Top = 40, Width = 300 };
        private readonly RadioButton sourceShift = new RadioButton { Text = "From a set of shifts", Left = 20, Top = 65, Width = 300 };
        private readonly RadioButton sourceTemplate = new RadioButton { Text = "From a roster template", Left = 20, Top = 90, Width = 300 };
        private readonly RadioButton sourceExisting = new RadioButton { Text = "From an existing roster", Left = 20, Top = 115, Width = 300 };
        private readonly Label weekendingLabel = new Label { Text = "Week ending", Left = 20, Top = 153, Width = 100 };
        private readonly DateTimePicker weekending = new DateTimePicker { Left = 120, Top = 150, Width = 250, Format = DateTimePickerFormat.Long };

        private readonly Panel basePage = new Panel { Dock = DockStyle.Fill };
        private readonly Label baseTitle = new Label { Left = 20, Top = 10, Width = 500 };
        private readonly ListBox baseRosters = new ListBox { Left = 20, Top = 35, Width = 520, Height = 180, DisplayMember = "Description" };

        private readonly Panel choicePage = new Panel { Dock = DockStyle.Fill };
        private readonly ComboBox filterStatus = new ComboBox { Left = 70, Top = 8, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
        private readonly DateTimePicker filterFrom = new DateTimePicker { Left = 245, Top = 8, Width = 120, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
        private readonly DateTimePicker filterTo = new DateTimePicker { Left = 405, Top = 8, Width = 120, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
        private readonly ListBox existingRosters = new ListBox { Left = 20, Top = 40, Width = 520, Height = 150, DisplayMember = "Description" };
        private readonly RadioButton copyScheduled = new RadioButton { Text = "Copy scheduled times", Left = 20, Top = 195, Width = 200, Checked = true };
        private readonly RadioButton copyActual = new RadioButton { Text = "Copy actual (worked) times", Left = 230, Top = 195, Width = 250 };

        private readonly Panel summaryPage = new Panel { Dock = DockStyle.Fill };
        private readonly Label summary = new Label { Left = 20, Top = 40, Width = 520, Height = 120 };

        private readonly Button previous = new Button { Text = "< Previous" };
        private readonly Button next = new Button { Text = "Next >" };
        private readonly Button create = new Button { Text = "Create" };
        private readonly List<Roster> rosters = new List<Roster>();
        private RosterCreatePresenter presenter;
        private DateTime shownWeekending;
        private bool updating;

        public RosterCreateView()
        {
            Text = "New Roster";
            ClientSize = new Size(570, 340);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            typePage.Controls.AddRange(new Control[] { new Label { Text = "Make", Left = 20, Top = 15, Width = 300 }, typeRoster, typeShift, typeTemplate, workWeek });
            sourcePage.Controls.AddRange(new Control[] { new Label { Text = "Make it", Left = 20, Top = 15, Width = 300 }, sourceNew, sourceShift, sourceTemplate, sourceExisting, weekendingLabel, weekending });
            basePage.Controls.AddRange(new Control[] { baseTitle, baseRosters });
            choicePage.Controls.AddRange(new Control[]
            {
                new Label { Text = "Status", Left = 20, Top = 11, Width = 50 }, filterStatus,
                new Label { Text = "From", Left = 200, Top = 11, Width = 45 }, filterFrom,
                new Label { Text = "To", Left = 375, Top = 11, Width = 30 }, filterTo,
                existingRosters, copyScheduled, copyActual
            });
            summaryPage.Controls.Add(new Label { Text = "Create this roster?", Left = 20, Top = 15, Width = 300 });
            summaryPage.Controls.Add(summary);

            var pages = new Panel { Dock = DockStyle.Fill };
            pages.Controls.AddRange(new Control[] { typePage, sourcePage, basePage, choicePage, summaryPage });
            var top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.AddRange(new Control[] { new Label { Text = "Site", Left = 20, Top = 13, Width = 50 }, site, new Label { Text = "Area", Left = 290, Top = 13, Width = 50 }, area });
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, create, next, previous });
            Controls.Add(pages);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = cancel;

            filterStatus.Items.AddRange(new object[] { RosterStatus.Schedule, RosterStatus.Completed });
            filterStatus.SelectedItem = RosterStatus.Locked;
            filterStatus.Format += (s, e) => e.Value = TypeDescriptor.GetConverter(e.ListItem).ConvertToString(e.ListItem);

            site.SelectionChangeCommitted += (s, e) => presenter.ChangeSite((Area)site.SelectedItem);
            area.SelectionChangeCommitted += (s, e) => presenter.ChangeArea((Area)area.SelectedItem);
            typeRoster.CheckedChanged += (s, e) => ChangeType(typeRoster, RosterType.Roster);
            typeShift.CheckedChanged += (s, e) => ChangeType(typeShift, RosterType.Shift);
            typeTemplate.CheckedChanged += (s, e) => ChangeType(typeTemplate, RosterType.RosterTemplate);
            workWeek.ValueChanged += (s, e) => presenter.ChangeStandardWorkWeek((int)workWeek.Value);
            foreach (var source in new[] { sourceNew, sourceShift, sourceTemplate, sourceExisting })
            {
                source.CheckedChanged += (s, e) =>
                {
                    if (!updating && ((RadioButton)s).Checked) presenter.ChangeRosterSource(RosterSource);
                };
            }

            weekending.ValueChanged += (s, e) =>
            {
                if (!updating)
                {
                    // Rosters run for whole weeks: the date picked stands for the week it ends, and
                    // a step back from a week ending goes to the week before.
                    DateTime picked = weekending.Value.Date;
                    DateTime weekend = DateUtilities.Weekending(picked, presenter.StartDayOfWeek);
                    Weekending = weekend == shownWeekending && picked < shownWeekending ? weekend.AddDays(-7) : weekend;
                    presenter.ChangeWeekending(Weekending);
                }
            };
            baseRosters.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && baseRosters.SelectedItem != null) presenter.ChangeBaseRoster((Roster)baseRosters.SelectedItem);
            };
            existingRosters.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && existingRosters.SelectedItem != null) presenter.ChangeBaseRoster((Roster)existingRosters.SelectedItem);
            };
            filterStatus.SelectionChangeCommitted += (s, e) => presenter.ChangeFilterRosterStatus(FilteredRosterStatus);
            filterFrom.ValueChanged += (s, e) => presenter.ChangeFilterStartDate(filterFrom.Checked ? filterFrom.Value.Date : DateTime.MinValue);
            filterTo.ValueChanged += (s, e) => presenter.ChangeFilterEndDate(filterTo.Checked ? filterTo.Value.Date : DateTime.MaxValue);
            copyActual.CheckedChanged += (s, e) => presenter.ChangeBasedOnCostType(copyActual.Checked ? CostType.Actual : CostType.Scheduled);

            previous.Click += (s, e) => presenter.PreviousPage();
            next.Click += (s, e) => presenter.NextPage();
            create.Click += (s, e) =>
            {
                presenter.Create();
                DialogResult = DialogResult.OK;
            };
            cancel.Click += (s, e) => presenter.Cancel();
        }

        public RosterStatus FilteredRosterStatus
        {
            get { return filterStatus.SelectedItem == null ? RosterStatus.Schedule : (RosterStatus)filterStatus.SelectedItem; }
            set { filterStatus.SelectedItem = value; }
        }

        public bool IsCreateButtonEnabled
        {
            get { return create.Enabled; }
            set { create.Enabled = value; }
        }

        public bool IsNextButtonEnabled
        {
            get { return next.Enabled; }
            set { next.Enabled = value; }
        }

        public bool IsPreviousButtonEnabled
        {
            get { return previous.Enabled; }
            set { previous.Enabled = value; }
        }

        public bool IsWeekendingVisible
        {
            get { return weekending.Visible; }
            set { weekending.Visible = weekendingLabel.Visible = value; }
        }

        public RosterSource RosterSource
        {
            get
            {
                if (sourceNew.Checked) return RosterSource.New;
                if (sourceShift.Checked) return RosterSource.Shift;
                if (sourceTemplate.Checked) return RosterSource.TemplateRoster;
                return RosterSource.ExistingRoster;
            }

            set
            {
                updating = true;
                sourceNew.Checked = value == RosterSource.New;
                sourceShift.Checked = value == RosterSource.Shift;
                sourceTemplate.Checked = value == RosterSource.TemplateRoster;
                sourceExisting.Checked = value == RosterSource.ExistingRoster;
                updating = false;
            }
        }

        public DateTime Weekending
        {
            get { return weekending.Value.Date; }
            set
            {
                bool wasUpdating = updating;
                updating = true;
                if (value != DateTime.MinValue)
                {
                    weekending.Value = value;
                    shownWeekending = value;
                }

                updating = wasUpdating;
            }
        }

        public void AttachPresenter(RosterCreatePresenter presenter)
        {
            this.presenter = presenter;
            workWeek.Maximum = Math.Max(1, presenter.StandardWorkingWeeks);
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AddArea(Area area, bool isSelected)
        {
            this.area.Items.Add(area);
            if (isSelected)
            {
                this.area.SelectedItem = area;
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

        public void AddBaseRoster(Roster roster)
        {
            baseRosters.Items.Add(roster);
            if (baseRosters.Items.Count == 1)
            {
                SelectQuietly(baseRosters, roster);
            }
        }

        public void AddRoster(Roster roster)
        {
            rosters.Add(roster);
            if (presenter.IsRosterVisible(roster))
            {
                existingRosters.Items.Add(roster);
            }
        }

        public void FilterRosters()
        {
            var selected = existingRosters.SelectedItem;
            existingRosters.Items.Clear();
            existingRosters.Items.AddRange(rosters.Where(o => presenter.IsRosterVisible(o)).ToArray<object>());
            if (selected != null && existingRosters.Items.Contains(selected))
            {
                SelectQuietly(existingRosters, selected);
            }
        }

        public void BeginUpdate()
        {
            existingRosters.BeginUpdate();
        }

        public void EndUpdate()
        {
            existingRosters.EndUpdate();
        }

        public void Clear()
        {
            site.Items.Clear();
            area.Items.Clear();
            rosters.Clear();
            existingRosters.Items.Clear();
            baseRosters.Items.Clear();
        }

        public void ClearAreas()
        {
            area.Items.Clear();
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowRosterTypeChoice()
        {
            ShowPage(typePage);
        }

        public void ShowRosterSource()
        {
            ShowPage(sourcePage);
        }

        public void ShowRosterBase()
        {
            baseTitle.Text = RosterSource == RosterSource.Shift ? "The set of shifts to start from" : "The roster template to start from";
            baseRosters.Items.Clear();
            ShowPage(basePage);
        }

        public void ShowRosterChoice()
        {
            rosters.Clear();
            existingRosters.Items.Clear();
            ShowPage(choicePage);
        }

        public void ShowSummary(RosterType itemType, string area, string createFrom, DateTime weekending)
        {
            string what = itemType == RosterType.Roster ? "A roster for the week ending " + weekending.ToLongDateString()
                : itemType == RosterType.Shift ? "A set of shifts" : "A roster template for standard working week " + workWeek.Value;
            summary.Text = string.Format("{0}\nArea: {1}\nFrom: {2}", what, area, createFrom);
            ShowPage(summaryPage);
        }

        private void ShowPage(Panel page)
        {
            foreach (Panel other in new[] { typePage, sourcePage, basePage, choicePage, summaryPage })
            {
                other.Visible = other == page;
            }
        }

        private void ChangeType(RadioButton type, RosterType rosterType)
        {
            workWeek.Enabled = typeTemplate.Checked;
            if (type.Checked)
            {
                presenter.ChangeRosterType(rosterType);
            }
        }

        private void SelectQuietly(ListBox list, object item)
        {
            bool wasUpdating = updating;
            updating = true;
            list.SelectedItem = item;
            updating = wasUpdating;
        }
    }
}

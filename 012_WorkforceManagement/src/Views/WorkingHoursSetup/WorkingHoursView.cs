using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WorkingHoursSetup
{
    /// <summary>
    /// The working hours patterns (standard weeks): their list; add and edit through the pattern's
    /// editor, its weekly limits, and delete.
    /// </summary>
    public class WorkingHoursView : Form, IWorkingHoursView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button limits = new Button { Text = "Limits" };
        private readonly Button delete = new Button { Text = "Delete" };
        private WorkingHoursPresenter presenter;

        public WorkingHoursView()
        {
            Text = "Working Hours";
            ClientSize = new Size(620, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 220);
            list.Columns.Add("Work type", 120);
            list.Columns.Add("Weeks", 60, HorizontalAlignment.Right);
            list.Columns.Add("Hours a week", 90, HorizontalAlignment.Right);
            list.Columns.Add("Leave hours a day", 110, HorizontalAlignment.Right);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, limits, edit, add });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += OnAdd;
            edit.Click += OnEdit;
            limits.Click += OnLimits;
            delete.Click += OnDelete;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsDeleteEnabled
        {
            get { return delete.Enabled; }
            set { delete.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public WorkingHours Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (WorkingHours)list.SelectedItems[0].Tag; }
        }

        public void AttachPresenter(WorkingHoursPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void AddWorkingHour(WorkingHours workingHour)
        {
            var row = new ListViewItem { Tag = workingHour };
            row.SubItems.AddRange(new[] { string.Empty, string.Empty, string.Empty, string.Empty });
            Show(row, workingHour);
            list.Items.Add(row);
        }

        public void UpdateWorkingHour(WorkingHours workingHour)
        {
            var row = list.Items.Cast<ListViewItem>().FirstOrDefault(o => ((WorkingHours)o.Tag).Id == workingHour.Id);
            if (row != null)
            {
                row.Tag = workingHour;
                Show(row, workingHour);
            }
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private static void Show(ListViewItem row, WorkingHours workingHour)
        {
            row.Text = workingHour.Description;
            row.SubItems[1].Text = workingHour.WorkType.Description;
            row.SubItems[2].Text = workingHour.WeekCycleCount.ToString(CultureInfo.CurrentCulture);
            row.SubItems[3].Text = workingHour.DefaultHoursPerWeek.ToString("0.##", CultureInfo.CurrentCulture);
            row.SubItems[4].Text = workingHour.LeaveHoursPerDay.ToString("0.##", CultureInfo.CurrentCulture);
        }

        private void OnAdd(object sender, EventArgs e)
        {
            using (var editor = IoC.Resolve<WorkingHoursDetailPresenter>())
            {
                var created = editor.Create();
                if (created != null && created.Id != Guid.Empty)
                {
                    AddWorkingHour(created);
                }
            }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<WorkingHoursDetailPresenter>())
            {
                var updated = editor.Edit(selected);
                if (updated != null)
                {
                    UpdateWorkingHour(updated);
                }
            }
        }

        private void OnLimits(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<WorkingHoursLimitPresenter>())
            {
                editor.Display(selected);
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected != null &&
                MessageBox.Show(this, "Delete the working hours '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Delete(selected);
                list.Items.Remove(list.SelectedItems[0]);
            }
        }
    }
}

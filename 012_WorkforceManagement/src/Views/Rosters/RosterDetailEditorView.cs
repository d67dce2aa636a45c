using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// An employee's shifts on one day: each shift's area, classification, times and breaks, a new
    /// shift, saving and deleting one, and a check of the employee's week against the shift.
    /// </summary>
    public class RosterDetailEditorView : Form, IRosterDetailEditorView
    {
        private readonly Label heading = new Label { Dock = DockStyle.Top, Height = 28, Padding = new Padding(6), Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly ListView shifts = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Left, Width = 330 };
        private readonly Panel editor = new Panel { Dock = DockStyle.Fill };
        private readonly ComboBox area = new ComboBox { Left = 110, Top = 10, Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox classification = new ComboBox { Left = 110, Top = 40, Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DateTimePicker start = TimePicker(110, 75);
        private readonly DateTimePicker end = TimePicker(230, 75);
        private readonly DateTimePicker[] breakStarts = { TimePicker(110, 110), TimePicker(110, 140), TimePicker(110, 170) };
        private readonly DateTimePicker[] breakEnds = { TimePicker(230, 110), TimePicker(230, 140), TimePicker(230, 170) };
        private readonly CheckBox[] breakPaid = { PaidBox(110), PaidBox(140), PaidBox(170) };
        private RosterDetailEditorPresenter presenter;
        private string employeeName;
        private bool updating;

        public RosterDetailEditorView()
        {
            Text = "Shift";
            ClientSize = new Size(760, 300);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            shifts.Columns.Add("Area", 110);
            shifts.Columns.Add("Scheduled", 100);
            shifts.Columns.Add("Worked", 100);

            editor.Controls.AddRange(new Control[]
            {
                new Label { Text = "Area", Left = 10, Top = 13, Width = 95 }, area,
                new Label { Text = "Classification", Left = 10, Top = 43, Width = 95 }, classification,
                new Label { Text = "Start - end", Left = 10, Top = 78, Width = 95 }, start, end
            });
            for (int i = 0; i < 3; i++)
            {
                editor.Controls.AddRange(new Control[] { new Label { Text = "Break " + (i + 1), Left = 10, Top = 113 + (30 * i), Width = 95 }, breakStarts[i], breakEnds[i], breakPaid[i] });
            }

            var newShift = new Button { Text = "New" };
            var save = new Button { Text = "Save" };
            var delete = new Button { Text = "Delete" };
            var check = new Button { Text = "Check" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, check, delete, save, newShift });
            Controls.Add(editor);
            Controls.Add(shifts);
            Controls.Add(heading);
            Controls.Add(buttons);
            CancelButton = close;

            shifts.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && shifts.SelectedItems.Count != 0) presenter.SelectRosterDetail(((RosterDetail)shifts.SelectedItems[0].Tag).Id);
            };
            area.SelectedIndexChanged += (s, e) =>
            {
                if (area.SelectedItem != null) presenter.ChangeArea((Area)area.SelectedItem);
            };
            area.SelectionChangeCommitted += (s, e) =>
            {
                if (presenter.RosterDetail != null) presenter.SelectArea((Area)area.SelectedItem);
            };
            classification.SelectionChangeCommitted += (s, e) => presenter.SetEmployeeClassification((EmployeeTypeClassification)classification.SelectedItem);
            newShift.Click += (s, e) => presenter.New();
            save.Click += (s, e) => Save();
            delete.Click += (s, e) => Delete();
            check.Click += (s, e) => Check();
        }

        public bool IsEditEnabled
        {
            get { return editor.Enabled; }
            set { editor.Enabled = value; }
        }

        public void AttachPresenter(RosterDetailEditorPresenter presenter)
        {
            this.presenter = presenter;
            IsEditEnabled = false;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void DisplayDetail(RosterDetail detail)
        {
            updating = true;
            area.SelectedItem = area.Items.Cast<Area>().FirstOrDefault(o => detail.Area != null && o.Id == detail.Area.Id);
            classification.Items.Clear();
            classification.Items.AddRange(presenter.Employee.EmployeeTypeClassification.ToArray<object>());
            classification.SelectedItem = presenter.Employee.EmployeeTypeClassification.FirstOrDefault(
                o => o.EmployeeType.Id == detail.ScheduledEmployeeTypeId && o.WageClassification.Id == detail.ScheduledClassificationCodeId);
            RosterDateTime times = detail.Actual.Clock.IsValid ? detail.Actual : detail.Scheduled;
            SetTime(start, times.Clock.Start);
            SetTime(end, times.Clock.End);
            RosterTimeSpan[] breaks = { times.Break1, times.Break2, times.Break3 };
            for (int i = 0; i < 3; i++)
            {
                SetTime(breakStarts[i], breaks[i].Start);
                SetTime(breakEnds[i], breaks[i].End);
                breakPaid[i].Checked = breaks[i].IsPaid;
            }

            updating = false;
        }

        public void SetAreaList(IEnumerable<Area> areas, Area selected)
        {
            area.Items.Clear();
            area.Items.AddRange(areas.ToArray<object>());
            if (selected != null)
            {
                area.SelectedItem = area.Items.Cast<Area>().FirstOrDefault(o => o.Id == selected.Id);
            }
        }

        public void SetRosterDetailList(IEnumerable<RosterDetail> details)
        {
            updating = true;
            shifts.Items.Clear();
            foreach (RosterDetail detail in details)
            {
                shifts.Items.Add(Row(detail));
            }

            if (shifts.Items.Count != 0)
            {
                shifts.Items[0].Selected = true;
            }

            updating = false;
        }

        public void SetEmployee(Employee employee)
        {
            employeeName = employee.ToString();
            heading.Text = employeeName;
        }

        public void SetDate(DateTime date)
        {
            heading.Text = employeeName + " - " + date.ToLongDateString();
        }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private static DateTimePicker TimePicker(int left, int top)
        {
            return new DateTimePicker { Left = left, Top = top, Width = 110, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true, ShowCheckBox = true, Checked = false };
        }

        private static CheckBox PaidBox(int top)
        {
            return new CheckBox { Text = "Paid", Left = 350, Top = top, Width = 60 };
        }

        private static void SetTime(DateTimePicker picker, DateTime time)
        {
            picker.Checked = time != DateTime.MinValue;
            if (time != DateTime.MinValue)
            {
                picker.Value = time;
            }
        }

        private static DateTime TimeOf(DateTimePicker picker)
        {
            return picker.Checked ? picker.Value : DateTime.MinValue;
        }

        private static ListViewItem Row(RosterDetail detail)
        {
            var row = new ListViewItem(detail.Area == null ? string.Empty : detail.Area.Description) { Tag = detail };
            row.SubItems.Add(Describe(detail.Scheduled));
            row.SubItems.Add(Describe(detail.Actual));
            return row;
        }

        private static string Describe(RosterDateTime times)
        {
            return times.Clock.IsValid ? string.Format("{0:HH:mm}-{1:HH:mm}", times.Clock.Start, times.Clock.End) : string.Empty;
        }

        /// <summary>
        /// Puts the times shown into the shift and saves it.
        /// </summary>
        private void Save()
        {
            RosterDetail detail = presenter.RosterDetail;
            if (detail == null)
            {
                return;
            }

            presenter.SetStartTime(detail, TimeOf(start));
            presenter.SetEndTime(detail, TimeOf(end));
            for (int i = 0; i < 3; i++)
            {
                presenter.SetBreakStartTime(detail, i + 1, TimeOf(breakStarts[i]));
                presenter.SetBreakEndTime(detail, i + 1, TimeOf(breakEnds[i]));
                presenter.SetBreakPaid(i + 1, detail, breakPaid[i].Checked);
            }

            presenter.Save();
            if (detail.Id != Guid.Empty)
            {
                ListViewItem row = shifts.Items.Cast<ListViewItem>().FirstOrDefault(o => ((RosterDetail)o.Tag).Id == detail.Id);
                updating = true;
                if (row == null)
                {
                    shifts.Items.Add(Row(detail)).Selected = true;
                }
                else
                {
                    row.Tag = detail;
                    row.SubItems[0].Text = detail.Area == null ? string.Empty : detail.Area.Description;
                    row.SubItems[1].Text = Describe(detail.Scheduled);
                    row.SubItems[2].Text = Describe(detail.Actual);
                }

                updating = false;
            }
        }

        private void Delete()
        {
            RosterDetail detail = presenter.RosterDetail;
            if (detail == null || detail.Id == Guid.Empty)
            {
                return;
            }

            if (MessageBox.Show(this, "Delete this shift?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Delete();
                foreach (ListViewItem row in shifts.Items.Cast<ListViewItem>().Where(o => ((RosterDetail)o.Tag).Id == detail.Id).ToList())
                {
                    shifts.Items.Remove(row);
                }

                IsEditEnabled = false;
            }
        }

        /// <summary>
        /// The warnings of the employee's week for the shift (breaks, availability, visa hours).
        /// </summary>
        private void Check()
        {
            Dictionary<PayrollWarningType, string> warnings = presenter.ValidateRoster();
            if (warnings.Any())
            {
                DisplayWarning(string.Join(Environment.NewLine, warnings.Values.ToArray()), "Shift Warnings");
            }
            else
            {
                MessageBox.Show(this, "No warnings for this shift.", "Shift Warnings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}

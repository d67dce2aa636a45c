using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Notes;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.SystemNotes
{
    /// <summary>
    /// The system's notes and warnings of the group that nobody has dismissed yet: when, what and for
    /// which week. A note is dismissed with the text typed below the list. Opened for a roster, the
    /// notes can be limited to those of that roster.
    /// </summary>
    public class SystemNotesView : Form, ISystemNotesView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly CheckBox showAll = new CheckBox { Text = "Show the notes of all rosters", AutoSize = true, Checked = true, Visible = false };
        private readonly TextBox dismissal = new TextBox { Width = 360 };
        private readonly Button dismiss = new Button { Text = "Dismiss" };
        private readonly List<Note> notes = new List<Note>();
        private SystemNotesPresenter presenter;

        public SystemNotesView()
        {
            Text = "System Notes";
            ClientSize = new Size(860, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Date", 120);
            list.Columns.Add("Type", 120);
            list.Columns.Add("Warning", 340);
            list.Columns.Add("Week ending", 90);
            list.Columns.Add("Note", 200);

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30, Padding = new Padding(8, 4, 8, 0) };
            top.Controls.Add(showAll);

            var dismissRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(8, 4, 8, 0) };
            dismissRow.Controls.Add(new Label { Text = "Dismissal note", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            dismissRow.Controls.Add(dismissal);
            dismissRow.Controls.Add(dismiss);

            var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(list);
            Controls.Add(top);
            Controls.Add(dismissRow);
            Controls.Add(buttons);
            CancelButton = close;

            showAll.CheckedChanged += (s, e) => { if (presenter != null) presenter.ShowAll = showAll.Checked; };
            dismiss.Click += OnDismiss;
            list.SelectedIndexChanged += (s, e) => dismiss.Enabled = Selected != null;
            dismiss.Enabled = false;
        }

        public bool IsFilterOptionsShown
        {
            get { return showAll.Visible; }
            set { showAll.Visible = value; }
        }

        public void AttachPresenter(SystemNotesPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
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

        public void AddNote(Note note, bool isVisible)
        {
            notes.Add(note);
            if (isVisible)
            {
                list.Items.Add(Row(note));
            }
        }

        /// <summary>
        /// Shows the notes that the presenter finds visible now.
        /// </summary>
        public void Filter()
        {
            list.Items.Clear();
            foreach (Note note in notes.Where(o => presenter == null || presenter.IsVisible(o)))
            {
                list.Items.Add(Row(note));
            }
        }

        public void Clear()
        {
            notes.Clear();
            list.Items.Clear();
        }

        private static ListViewItem Row(Note note)
        {
            var row = new ListViewItem(Date(note.NoteDate, "g")) { Tag = note };
            row.SubItems.Add(note.WarningType);
            row.SubItems.Add(note.WarningMessage);
            row.SubItems.Add(Date(note.Weekending, "d"));
            row.SubItems.Add(note.NoteText);
            if (note.IsWarning)
            {
                row.ForeColor = Color.DarkRed;
            }

            return row;
        }

        private static string Date(DateTime value, string format)
        {
            return value == DateTime.MinValue ? string.Empty : value.ToString(format);
        }

        private Note Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (Note)list.SelectedItems[0].Tag; }
        }

        private void OnDismiss(object sender, EventArgs e)
        {
            Note note = Selected;
            if (note == null)
            {
                return;
            }

            presenter.Dismiss(note, dismissal.Text);
            dismissal.Text = string.Empty;
            presenter.Refresh();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Select;
using Select.Presentation;

namespace WorkforceManagement.Views.Select
{
    /// <summary>
    /// Picks records of a selection: its shown fields as columns, the records found for the search
    /// text (Search), one or, where allowed, several of them chosen with OK.
    /// </summary>
    public class SelectView : Form, ISelectView
    {
        private readonly Label description = new Label { AutoSize = true, Margin = new Padding(0, 6, 8, 0) };
        private readonly TextBox search = new TextBox { Width = 260 };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly List<SQLFilterField> fields = new List<SQLFilterField>();
        private RENDALORSelectPresenter presenter;

        public SelectView()
        {
            Text = "Select";
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var find = new Button { Text = "Search" };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.AddRange(new Control[] { description, search, find });

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(list);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = cancel;

            find.Click += (s, e) => presenter.Search(search.Text);
            search.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    presenter.Search(search.Text);
                    e.SuppressKeyPress = true;
                }
            };
            list.DoubleClick += (s, e) => { if (list.SelectedItems.Count != 0) DialogResult = DialogResult.OK; };
        }

        public string Caption
        {
            set { Text = value; }
        }

        public string Description
        {
            set { description.Text = value; }
        }

        public bool AllowMultiSelect
        {
            set { list.MultiSelect = value; }
        }

        public IEnumerable<SQLFilterResult> SelectedRecords
        {
            get { return list.SelectedItems.Cast<ListViewItem>().Select(o => (SQLFilterResult)o.Tag).ToList(); }
        }

        public void AttachPresenter(RENDALORSelectPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void SetFields(IEnumerable<SQLFilterField> fields)
        {
            this.fields.Clear();
            this.fields.AddRange(fields);
            list.Columns.Clear();
            foreach (SQLFilterField field in this.fields)
            {
                list.Columns.Add(field.Description, Math.Max(field.FixedLength, field.MinimumFixedLength) * 7 + 20);
            }
        }

        public void SetRecords(IEnumerable<SQLFilterResult> records)
        {
            list.BeginUpdate();
            list.Items.Clear();
            foreach (SQLFilterResult record in records)
            {
                var shown = fields.Select(o => Convert.ToString(record.Fields.First(f => f.Field == o).Value)).ToArray();
                list.Items.Add(new ListViewItem(shown) { Tag = record });
            }

            list.EndUpdate();
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

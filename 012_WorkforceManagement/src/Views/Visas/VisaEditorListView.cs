using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Visas
{
    /// <summary>
    /// The work visas of the site: their list, and add and edit through the visa editor.
    /// </summary>
    public class VisaEditorListView : Form, IVisaEditorListView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private VisaEditorPresenter presenter;

        public VisaEditorListView()
        {
            Text = "Visas";
            ClientSize = new Size(540, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 230);
            list.Columns.Add("Expires after (months)", 140);
            list.Columns.Add("Most hours a week", 130);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, edit, add });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            add.Click += (s, e) => EditVisa(new EmployeeVisa());
            edit.Click += OnEdit;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public void Display()
        {
            ShowDialog();
        }

        public void ClearView()
        {
            list.Items.Clear();
        }

        public void AttachPresenter(VisaEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        /// <summary>
        /// The presenter offers no delete, so there is no delete button; the access is kept.
        /// </summary>
        public bool IsDeleteEnabled { get; set; }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void AddVisa(EmployeeVisa visa)
        {
            var row = new ListViewItem(visa.Description) { Tag = visa };
            row.SubItems.Add(visa.ExpiryMonths == 0 ? "never" : visa.ExpiryMonths.ToString());
            row.SubItems.Add(visa.MaximumHoursPerWeek == 0 ? "no limit" : visa.MaximumHoursPerWeek.ToString());
            list.Items.Add(row);
        }

        private void OnEdit(object sender, EventArgs e)
        {
            if (list.SelectedItems.Count > 0)
            {
                EditVisa((EmployeeVisa)list.SelectedItems[0].Tag);
            }
        }

        private void EditVisa(EmployeeVisa visa)
        {
            using (var item = IoC.Resolve<VisaEditorItemPresenter>())
            {
                if (item.Edit(visa))
                {
                    presenter.Save(item.Visa);
                }
            }
        }
    }
}

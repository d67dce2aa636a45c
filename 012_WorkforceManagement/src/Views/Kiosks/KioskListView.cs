using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Kiosks
{
    /// <summary>
    /// The kiosks of a site: the site, its kiosks, and add (as far as the registration allows),
    /// edit and delete, add and edit through the kiosk editor.
    /// </summary>
    public class KioskListView : Form, IKioskListView
    {
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button delete = new Button { Text = "Delete" };
        private KioskListPresenter presenter;

        public KioskListView()
        {
            Text = "Kiosks";
            ClientSize = new Size(600, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Name", 160);
            list.Columns.Add("Description", 250);
            list.Columns.Add("Device", 80);
            list.Columns.Add("Last polled", 100);

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Site", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(sites);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, edit, add });
            Controls.Add(list);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectionChangeCommitted += (s, e) => presenter.ChangeSite((Area)sites.SelectedItem);
            add.Click += OnAdd;
            edit.Click += OnEdit;
            delete.Click += OnDelete;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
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

        public void AttachPresenter(KioskListPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        public void Display()
        {
            ShowDialog();
        }

        public void AddKiosk(Kiosk kiosk)
        {
            var row = new ListViewItem { Tag = kiosk };
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            Show(row, kiosk);
            list.Items.Add(row);
        }

        public void UpdateKiosk(Kiosk kiosk)
        {
            ListViewItem row = Find(kiosk);
            if (row != null)
            {
                Show(row, kiosk);
            }
        }

        public void RemoveKiosk(Kiosk kiosk)
        {
            ListViewItem row = Find(kiosk);
            if (row != null)
            {
                list.Items.Remove(row);
            }
        }

        public void AddSite(Area sire, bool isSelected)
        {
            sites.Items.Add(sire);
            if (isSelected)
            {
                sites.SelectedItem = sire;
            }
        }

        private static void Show(ListViewItem row, Kiosk kiosk)
        {
            row.Tag = kiosk;
            row.Text = kiosk.Name;
            row.SubItems[1].Text = kiosk.Description;
            row.SubItems[2].Text = kiosk.DeviceType.Id.ToString();
            row.SubItems[3].Text = kiosk.LastPoll == DateTime.MinValue ? string.Empty : kiosk.LastPoll.ToString("g");
        }

        /// <summary>
        /// The row of the kiosk itself, else (a kiosk read again after its edit) the row of the
        /// kiosk with its id.
        /// </summary>
        private ListViewItem Find(Kiosk kiosk)
        {
            foreach (ListViewItem row in list.Items)
            {
                if (row.Tag == kiosk)
                {
                    return row;
                }
            }

            foreach (ListViewItem row in list.Items)
            {
                if (((Kiosk)row.Tag).Id == kiosk.Id)
                {
                    return row;
                }
            }

            return null;
        }

        private Kiosk Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (Kiosk)list.SelectedItems[0].Tag; }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            if (!presenter.CheckRegistration())
            {
                MessageBox.Show(this, "The registration allows no more kiosks.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            presenter.NewKiosk();
        }

        private void OnEdit(object sender, EventArgs e)
        {
            presenter.EditKiosk(Selected);
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            if (MessageBox.Show(this, "Delete the kiosk '" + selected.Name + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Delete(selected);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.RevenueStreams
{
    /// <summary>
    /// The revenue streams of a site: its revenue groups, and the revenue sources of the selected
    /// group. A name is changed in place (F2 or a second click), the tick marks a sundry stream;
    /// with the point of sale integration on, a group takes a point of sale location and a source
    /// a point of sale revenue group.
    /// </summary>
    public class RevenueStreamEditorView : Form, IRevenueStreamEditorView
    {
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly ListView groups = Streams();
        private readonly ListView sources = Streams();
        private readonly ComboBox locations = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox revenueGroups = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly Panel locationPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
        private readonly Panel revenueGroupPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
        private readonly Button addGroup = new Button { Text = "Add" };
        private readonly Button removeGroup = new Button { Text = "Delete" };
        private readonly Button addSource = new Button { Text = "Add" };
        private readonly Button removeSource = new Button { Text = "Delete" };
        private readonly Button autoGenerate = new Button { Text = "Auto Generate", AutoSize = true };
        private RevenueStreamEditPresenter presenter;
        private bool isAddEnabled = true;
        private bool isDeleteEnabled = true;
        private bool isRemoveEnabled = true;
        private bool isIntegratedToSolvevio;
        private bool updating;

        public RevenueStreamEditorView()
        {
            Text = "Revenue Streams";
            ClientSize = new Size(760, 440);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Site", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(sites);

            groups.Columns.Add("Revenue group (ticked: sundry)", 200);
            groups.Columns.Add("Location", 140);
            sources.Columns.Add("Revenue source (ticked: sundry)", 200);
            sources.Columns.Add("POS revenue group", 140);

            locationPanel.Controls.Add(new Label { Text = "Location", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            locationPanel.Controls.Add(locations);
            revenueGroupPanel.Controls.Add(new Label { Text = "POS revenue group", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            revenueGroupPanel.Controls.Add(revenueGroups);

            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            split.Panel1.Controls.Add(groups);
            split.Panel1.Controls.Add(locationPanel);
            split.Panel1.Controls.Add(Buttons(addGroup, removeGroup));
            split.Panel2.Controls.Add(sources);
            split.Panel2.Controls.Add(revenueGroupPanel);
            split.Panel2.Controls.Add(Buttons(addSource, removeSource));

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, autoGenerate });
            Controls.Add(split);
            Load += (s, e) => split.SplitterDistance = 370;
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectedIndexChanged += (s, e) => { if (!updating && presenter != null && sites.SelectedItem != null) presenter.ChangeSite(((Area)sites.SelectedItem).Id); };
            groups.SelectedIndexChanged += OnGroupSelected;
            sources.SelectedIndexChanged += OnSourceSelected;
            groups.AfterLabelEdit += (s, e) => Rename(groups, e);
            sources.AfterLabelEdit += (s, e) => Rename(sources, e);
            groups.ItemCheck += KeepUnlessEditable;
            sources.ItemCheck += KeepUnlessEditable;
            groups.ItemChecked += (s, e) => { if (!updating && presenter != null) presenter.SetIsSiteSundryStream((RevenueStream)e.Item.Tag, e.Item.Checked); };
            sources.ItemChecked += (s, e) => { if (!updating && presenter != null) presenter.SetIsGroupSundryStream((RevenueStream)e.Item.Tag, e.Item.Checked); };
            locations.SelectedIndexChanged += (s, e) => { if (!updating && presenter != null && locations.SelectedItem != null) presenter.SetRevenueLocation((RevenueLocation)locations.SelectedItem); };
            revenueGroups.SelectedIndexChanged += (s, e) => { if (!updating && presenter != null && revenueGroups.SelectedItem != null) presenter.SetRevenueGroup((RevenueGroup)revenueGroups.SelectedItem); };
            addGroup.Click += (s, e) => presenter.AddChild(null);
            addSource.Click += (s, e) => { if (Selected(groups) != null) presenter.AddChild(Selected(groups)); };
            removeGroup.Click += (s, e) => presenter.DeleteRevenueStream(Selected(groups));
            removeSource.Click += (s, e) => presenter.DeleteRevenueStream(Selected(sources));
            autoGenerate.Click += (s, e) => presenter.AutoGenerate();
            IsIntegratedToSolvevio = false;
        }

        private static ListView Streams()
        {
            return new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, CheckBoxes = true, LabelEdit = true, Dock = DockStyle.Fill };
        }

        private static Control Buttons(params Button[] buttons)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            panel.Controls.AddRange(buttons);
            return panel;
        }

        private static RevenueStream Selected(ListView list)
        {
            return list.SelectedItems.Count == 0 ? null : (RevenueStream)list.SelectedItems[0].Tag;
        }

        private static ListViewItem Row(ListView list, RevenueStream revenueStream)
        {
            return list.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == revenueStream)
                ?? list.Items.Cast<ListViewItem>().FirstOrDefault(o => revenueStream.Id != Guid.Empty && ((RevenueStream)o.Tag).Id == revenueStream.Id);
        }

        private void Rename(ListView list, LabelEditEventArgs e)
        {
            if (e.Label == null || presenter == null)
            {
                return;
            }

            presenter.SetDescription((RevenueStream)list.Items[e.Item].Tag, e.Label);
        }

        private void KeepUnlessEditable(object sender, ItemCheckEventArgs e)
        {
            if (!updating && !IsEditEnabled)
            {
                e.NewValue = e.CurrentValue;
            }
        }

        private void OnGroupSelected(object sender, EventArgs e)
        {
            RevenueStream group = Selected(groups);
            if (updating || presenter == null || group == null)
            {
                return;
            }

            presenter.SelectRevenueStream(group);
            if (isIntegratedToSolvevio)
            {
                presenter.PopulateRevenueLocation();
            }
        }

        private void OnSourceSelected(object sender, EventArgs e)
        {
            RevenueStream source = Selected(sources);
            if (updating || presenter == null || source == null)
            {
                return;
            }

            presenter.SelectRevenueStreamChild(source);
            if (isIntegratedToSolvevio)
            {
                presenter.PopulateRevenueGroup(source);
            }
        }

        private void Add(ListView list, RevenueStream revenueStream, string posText)
        {
            var row = new ListViewItem(revenueStream.Description) { Tag = revenueStream, Checked = revenueStream.IsSundryStream };
            row.SubItems.Add(posText);
            updating = true;
            try
            {
                list.Items.Add(row);
            }
            finally
            {
                updating = false;
            }
        }

        private static string Location(RevenueStream revenueStream)
        {
            return revenueStream.RevenueLocation.Id == Guid.Empty ? string.Empty : revenueStream.RevenueLocation.Description;
        }

        private static string Group(RevenueStream revenueStream)
        {
            return revenueStream.RevenueGroup.Id == Guid.Empty ? string.Empty : revenueStream.RevenueGroup.Description;
        }

        private void Refresh(ListView list, RevenueStream revenueStream, string posText)
        {
            ListViewItem row = Row(list, revenueStream);
            if (row == null)
            {
                return;
            }

            updating = true;
            try
            {
                row.Tag = revenueStream;
                row.Text = revenueStream.Description;
                row.Checked = revenueStream.IsSundryStream;
                row.SubItems[1].Text = posText;
            }
            finally
            {
                updating = false;
            }
        }

        private void EnableButtons()
        {
            addGroup.Enabled = isAddEnabled;
            addSource.Enabled = isAddEnabled;
            removeGroup.Enabled = isDeleteEnabled && isRemoveEnabled;
            removeSource.Enabled = isDeleteEnabled && isRemoveEnabled;
        }

        public bool IsAddEnabled
        {
            get { return isAddEnabled; }
            set { isAddEnabled = value; EnableButtons(); }
        }

        public bool IsDeleteEnabled
        {
            get { return isDeleteEnabled; }
            set { isDeleteEnabled = value; EnableButtons(); }
        }

        public bool IsEditEnabled
        {
            get { return groups.LabelEdit; }
            set
            {
                groups.LabelEdit = value;
                sources.LabelEdit = value;
                locations.Enabled = value;
                revenueGroups.Enabled = value;
            }
        }

        public void AddChildren(RevenueStream revenueStream)
        {
            Add(sources, revenueStream, Group(revenueStream));
        }

        public void AddRevenueStream(RevenueStream revenueStream)
        {
            Add(groups, revenueStream, Location(revenueStream));
        }

        public void UpdateRevenueStream(RevenueStream revenueStream)
        {
            Refresh(groups, revenueStream, Location(revenueStream));
        }

        public void UpdateRevenueGroup(RevenueStream revenueStream)
        {
            Refresh(sources, revenueStream, Group(revenueStream));
        }

        public void AddSite(Area area, bool isSelected)
        {
            updating = true;
            try
            {
                sites.Items.Add(area);
                if (isSelected)
                {
                    sites.SelectedItem = area;
                }
            }
            finally
            {
                updating = false;
            }
        }

        public void AttachPresenter(RevenueStreamEditPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void AttachRevenueStream(RevenueStream parent, RevenueStream revenueStream)
        {
            ListView list = parent == null ? groups : sources;
            Add(list, revenueStream, parent == null ? Location(revenueStream) : Group(revenueStream));
            ListViewItem row = Row(list, revenueStream);
            row.Selected = true;
            row.BeginEdit();
        }

        public void ClearRevenueStream()
        {
            groups.Items.Clear();
            sources.Items.Clear();
        }

        public void ClearChildren()
        {
            sources.Items.Clear();
        }

        public void ClearSites()
        {
            updating = true;
            try
            {
                sites.Items.Clear();
            }
            finally
            {
                updating = false;
            }
        }

        public bool IsIntegratedToSolvevio
        {
            get { return isIntegratedToSolvevio; }
            set
            {
                isIntegratedToSolvevio = value;
                locationPanel.Visible = value;
                revenueGroupPanel.Visible = value;
                groups.Columns[1].Width = value ? 140 : 0;
                sources.Columns[1].Width = value ? 140 : 0;
            }
        }

        public bool IsRemoveEnabled
        {
            get { return isRemoveEnabled; }
            set { isRemoveEnabled = value; EnableButtons(); }
        }

        public void Remove(RevenueStream revenueStream)
        {
            foreach (ListView list in new[] { groups, sources })
            {
                ListViewItem row = Row(list, revenueStream);
                if (row != null)
                {
                    list.Items.Remove(row);
                }
            }
        }

        public void SelectRevenueStream(RevenueStream revenueStream)
        {
            ListViewItem row = Row(groups, revenueStream);
            if (row != null && !row.Selected)
            {
                updating = true;
                try
                {
                    row.Selected = true;
                }
                finally
                {
                    updating = false;
                }
            }
        }

        public void SelectSite(Guid siteId)
        {
            updating = true;
            try
            {
                sites.SelectedItem = sites.Items.Cast<Area>().FirstOrDefault(o => o.Id == siteId);
            }
            finally
            {
                updating = false;
            }
        }

        public void Display()
        {
            ShowDialog();
        }

        public void BeginUpdate()
        {
            groups.BeginUpdate();
            sources.BeginUpdate();
        }

        public void EndUpdate()
        {
            groups.EndUpdate();
            sources.EndUpdate();
        }

        public bool IsAutoGenerateVisible
        {
            get { return autoGenerate.Visible; }
            set { autoGenerate.Visible = value; }
        }

        public void ClearRevenueLocation()
        {
            updating = true;
            try
            {
                locations.Items.Clear();
            }
            finally
            {
                updating = false;
            }
        }

        public void AddRevenueLocation(RevenueLocation revenueLocation, bool isSelected)
        {
            AddChoice(locations, revenueLocation, isSelected);
        }

        public void ClearRevenueGroup()
        {
            updating = true;
            try
            {
                revenueGroups.Items.Clear();
            }
            finally
            {
                updating = false;
            }
        }

        public void AddRevenueGroup(RevenueGroup revenueGroup, bool isSelected)
        {
            AddChoice(revenueGroups, revenueGroup, isSelected);
        }

        private void AddChoice(ComboBox combo, object item, bool isSelected)
        {
            updating = true;
            try
            {
                combo.Items.Add(item);
                if (isSelected)
                {
                    combo.SelectedItem = item;
                }
            }
            finally
            {
                updating = false;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Core.Printing;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement.Presenters;

namespace WorkforceManagement.Views.Sites
{
    /// <summary>
    /// The sites and their areas as a tree: new sites (as many as the licence allows), departments
    /// of a site and cost centres of a department, each edited in its own dialog, and deleted; the
    /// selected area's clocking settings. Beside the tree, what the selected area keeps here: its
    /// payroll code, its wage cost target, the revenue streams its revenue comes from and, with the
    /// point of sale integration on, its point of sale site or location.
    /// </summary>
    public class SiteEditorView : Form, ISiteEditorView
    {
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Button newSite = new Button { Text = "New Site...", AutoSize = true };
        private readonly Button newDepartment = new Button { Text = "New Department...", AutoSize = true };
        private readonly Button newCostCentre = new Button { Text = "New Cost Centre...", AutoSize = true };
        private readonly Button edit = new Button { Text = "Edit...", AutoSize = true };
        private readonly Button delete = new Button { Text = "Delete", AutoSize = true };
        private readonly Button clocking = new Button { Text = "Clocking...", AutoSize = true };
        private readonly TextBox payrollCode = new TextBox { Width = 100 };
        private readonly Button generatePayrollCode = new Button { Text = "Generate", AutoSize = true };
        private readonly ComboBox targetType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private readonly NumericUpDown wageCost = new NumberBox { DecimalPlaces = 2, Maximum = Area.MaxBudgetedWageCost, Width = 100 };
        private readonly ComboBox revenueSite = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox revenueLocation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly Label revenueSiteLabel = new Label { Text = "POS site", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly Label revenueLocationLabel = new Label { Text = "POS location", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly ListView streams = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Width = 330, Height = 140 };
        private readonly ComboBox streamChoice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly List<RevenueStream> streamChoices = new List<RevenueStream>();
        private readonly NumericUpDown streamPercent = new NumberBox { DecimalPlaces = 2, Maximum = 99999, Width = 80 };
        private readonly Button addStream = new Button { Text = "Add", AutoSize = true };
        private readonly Button removeStream = new Button { Text = "Remove", AutoSize = true };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private readonly Button cancel = new Button { Text = "Cancel", Enabled = false };
        private readonly Panel details = new Panel { Dock = DockStyle.Fill };
        private SiteEditorPresenter presenter;
        private bool isEditEnabled = true;
        private bool isAddEnabled = true;
        private bool isDeleteEnabled = true;
        private bool canAddSites;
        private bool isIntegratedToSolvevio;
        private int updating;

        public SiteEditorView()
        {
            Text = "Sites and Areas";
            ClientSize = new Size(860, 560);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Site", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(sites);

            var treeButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 66 };
            treeButtons.Controls.AddRange(new Control[] { newSite, newDepartment, newCostCentre, edit, delete, clocking });

            streams.Columns.Add("Revenue stream", 230);
            streams.Columns.Add("%", 80);
            var payrollPanel = new FlowLayoutPanel { AutoSize = true };
            payrollPanel.Controls.AddRange(new Control[] { payrollCode, generatePayrollCode });
            var targetPanel = new FlowLayoutPanel { AutoSize = true };
            targetPanel.Controls.AddRange(new Control[] { targetType, wageCost });
            var streamPanel = new FlowLayoutPanel { AutoSize = true, MaximumSize = new Size(360, 0) };
            streamPanel.Controls.AddRange(new Control[] { streamChoice, streamPercent, addStream, removeStream });

            var grid = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            AddRow(grid, new Label { Text = "Payroll code", AutoSize = true, Anchor = AnchorStyles.Left }, payrollPanel);
            AddRow(grid, new Label { Text = "Wage cost target", AutoSize = true, Anchor = AnchorStyles.Left }, targetPanel);
            AddRow(grid, revenueSiteLabel, revenueSite);
            AddRow(grid, revenueLocationLabel, revenueLocation);
            AddRow(grid, new Label { Text = "Revenue streams", AutoSize = true, Anchor = AnchorStyles.Left }, streams);
            AddRow(grid, new Label(), streamPanel);
            var detailButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            detailButtons.Controls.AddRange(new Control[] { cancel, save });
            details.Controls.Add(grid);
            details.Controls.Add(detailButtons);

            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            split.Panel1.Controls.Add(tree);
            split.Panel1.Controls.Add(treeButtons);
            split.Panel2.Controls.Add(details);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(split);
            Load += (s, e) => split.SplitterDistance = 360;
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            sites.SelectedIndexChanged += OnSiteChanged;
            tree.BeforeSelect += (s, e) => { if (updating == 0 && !CheckForChanges()) e.Cancel = true; };
            tree.AfterSelect += OnAreaSelected;
            payrollCode.TextChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SetPayrollCode(payrollCode.Text); };
            generatePayrollCode.Click += OnGeneratePayrollCode;
            targetType.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SetTargetApplication(TargetApplicationType); };
            wageCost.ValueChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SetTargetValue(wageCost.Value, TargetApplicationType); };
            revenueSite.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && revenueSite.SelectedItem != null) presenter.SetRevenueSite((RevenueSite)revenueSite.SelectedItem); };
            revenueLocation.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && revenueLocation.SelectedItem != null) presenter.SetRevenueLocation((RevenueLocation)revenueLocation.SelectedItem); };
            streams.SelectedIndexChanged += (s, e) => ShowSelectedStream();
            streamChoice.SelectedIndexChanged += OnStreamChosen;
            streamPercent.ValueChanged += OnStreamPercentChanged;
            addStream.Click += (s, e) => presenter.NewRevenueStream();
            removeStream.Click += (s, e) => { if (SelectedStream != null) presenter.RemoveRevenueStream(SelectedStream); };
            save.Click += (s, e) => Save();
            cancel.Click += (s, e) => presenter.Cancel();
            newSite.Click += OnNewSite;
            newDepartment.Click += OnNewDepartment;
            newCostCentre.Click += OnNewCostCentre;
            edit.Click += OnEdit;
            delete.Click += (s, e) => presenter.RemoveArea();
            clocking.Click += OnClocking;
            FormClosing += (s, e) => { if (!CheckForChanges()) e.Cancel = true; };
            IsIntegratedToSolvevio = false;
            EnableButtons();
        }

        private static void AddRow(TableLayoutPanel grid, Control caption, Control control)
        {
            grid.Controls.Add(caption);
            grid.Controls.Add(control);
        }

        private Area SelectedArea
        {
            get { return tree.SelectedNode == null ? null : (Area)tree.SelectedNode.Tag; }
        }

        private Area CurrentSite
        {
            get { return sites.SelectedItem as Area; }
        }

        private RevenueStream SelectedStream
        {
            get { return streams.SelectedItems.Count == 0 ? null : (RevenueStream)streams.SelectedItems[0].Tag; }
        }

        private void EnableButtons()
        {
            Area area = SelectedArea;
            newSite.Enabled = isAddEnabled && canAddSites;
            newDepartment.Enabled = isAddEnabled && area != null && area.AreaType == AreaType.Site;
            newCostCentre.Enabled = isAddEnabled && area != null && area.AreaType == AreaType.Department;
            edit.Enabled = isEditEnabled && area != null;
            clocking.Enabled = isEditEnabled && area != null;
            delete.Enabled = isDeleteEnabled && area != null;
            details.Enabled = isEditEnabled && area != null;
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set { isEditEnabled = value; EnableButtons(); }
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

        public TreeNode AddChildren(TreeNode parent, Area area)
        {
            var node = new TreeNode(area.Description) { Tag = area };
            if (parent == null)
            {
                tree.Nodes.Add(node);
            }
            else
            {
                parent.Nodes.Add(node);
            }

            foreach (Area child in area.Children)
            {
                AddChildren(node, child);
            }

            return node;
        }

        public void AddNewRevenueStream(RevenueStream rs)
        {
            var row = new ListViewItem(rs.Id == Guid.Empty ? "(choose a stream)" : rs.Description) { Tag = rs };
            row.SubItems.Add((rs.RevenuePercent * 100m).ToString("N2"));
            streams.Items.Add(row);
            if (updating == 0)
            {
                row.Selected = true;
            }
        }

        public void AddRevenueLocation(RevenueLocation location, bool isSelected)
        {
            AddChoice(revenueLocation, location, isSelected);
        }

        public void AddRevenueSite(RevenueSite site, bool isSelected)
        {
            AddChoice(revenueSite, site, isSelected);
        }

        public void AddSiteFilter(Area area, bool isSelected)
        {
            AddChoice(sites, area, isSelected);
        }

        private void AddChoice(ComboBox combo, object item, bool isSelected)
        {
            updating++;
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
                updating--;
            }
        }

        /// <summary>
        /// The site's revenue streams that an area's revenue can come from: the whole site, one of
        /// its revenue groups or one source of a group.
        /// </summary>
        public void AddSiteRevenueStream(RevenueStream revenueStream)
        {
            updating++;
            try
            {
                streamChoices.Clear();
                streamChoice.Items.Clear();
                if (revenueStream != null)
                {
                    AddStreamChoice(revenueStream, string.Empty);
                }
            }
            finally
            {
                updating--;
            }

            ShowSelectedStream();
        }

        private void AddStreamChoice(RevenueStream revenueStream, string indent)
        {
            streamChoices.Add(revenueStream);
            streamChoice.Items.Add(indent + revenueStream.Description);
            foreach (RevenueStream child in revenueStream.Children)
            {
                AddStreamChoice(child, indent + "    ");
            }
        }

        public void AttachPresenter(SiteEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void BeginUpdate()
        {
            updating++;
            tree.BeginUpdate();
        }

        /// <summary>
        /// When the selected area has changes not saved: asks whether they are saved; false when the
        /// user goes back to them.
        /// </summary>
        public bool CheckForChanges()
        {
            if (presenter == null || !RequiresSave)
            {
                return true;
            }

            switch (MessageBox.Show(this, "Save the changes to " + (SelectedArea == null ? "the area" : SelectedArea.Description) + "?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    return Save();
                case DialogResult.No:
                    presenter.Cancel();
                    return true;
                default:
                    return false;
            }
        }

        public void Clear()
        {
            updating++;
            try
            {
                tree.Nodes.Clear();
                sites.Items.Clear();
                streams.Items.Clear();
                streamChoices.Clear();
                streamChoice.Items.Clear();
                revenueSite.Items.Clear();
                revenueLocation.Items.Clear();
                payrollCode.Text = string.Empty;
            }
            finally
            {
                updating--;
            }

            EnableButtons();
        }

        public void ClearRevenueLocation()
        {
            revenueLocation.Items.Clear();
        }

        public void ClearRevenueSite()
        {
            revenueSite.Items.Clear();
        }

        public void ClearRevenueStreams()
        {
            streams.Items.Clear();
        }

        public void DisplaySite(Area site)
        {
            updating++;
            try
            {
                tree.Nodes.Clear();
                TreeNode node = AddChildren(null, site);
                tree.ExpandAll();
                tree.SelectedNode = node;
            }
            finally
            {
                updating--;
            }

            EnableButtons();
        }

        public void EndUpdate()
        {
            tree.EndUpdate();
            updating--;
        }

        public bool IsRevenueSiteReadOnly
        {
            get { return !revenueSite.Enabled; }
            set { revenueSite.Enabled = !value; }
        }

        public bool IsPayrollCodeEditable
        {
            get { return !payrollCode.ReadOnly; }
            set
            {
                payrollCode.ReadOnly = !value;
                generatePayrollCode.Enabled = value;
            }
        }

        public string PayrollCode
        {
            get { return payrollCode.Text; }
            set
            {
                updating++;
                try
                {
                    payrollCode.Text = value;
                }
                finally
                {
                    updating--;
                }
            }
        }

        public void Print(PrintElement element)
        {
            element.AddHeader(Text);
            foreach (TreeNode node in tree.Nodes)
            {
                Print(element, node, string.Empty);
            }
        }

        private static void Print(PrintElement element, TreeNode node, string indent)
        {
            element.AddText(indent + node.Text);
            foreach (TreeNode child in node.Nodes)
            {
                Print(element, child, indent + "    ");
            }
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void RemoveRevenueStream(RevenueStream rs)
        {
            ListViewItem row = streams.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == rs);
            if (row != null)
            {
                streams.Items.Remove(row);
            }
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set
            {
                save.Enabled = value;
                cancel.Enabled = value;
            }
        }

        public IEnumerable<RevenueStream> RevenueStreams
        {
            get { return streams.Items.Cast<ListViewItem>().Select(o => (RevenueStream)o.Tag).ToList(); }
        }

        public bool Save()
        {
            Area area = SelectedArea;
            if (area != null && area.AreaType != AreaType.Site && payrollCode.Text.Length != 0)
            {
                string message = presenter.ValidateDepartmentCode(payrollCode.Text);
                if (message.Length != 0)
                {
                    MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            return presenter.Save();
        }

        public void Setup()
        {
            updating++;
            try
            {
                targetType.Items.Clear();
                foreach (TargetType type in new[] { TargetType.Dollar, TargetType.Percentage, TargetType.NotApplicableToShortfall })
                {
                    targetType.Items.Add(type);
                }

                targetType.SelectedItem = TargetType.Percentage;
            }
            finally
            {
                updating--;
            }
        }

        public TargetType TargetApplicationType
        {
            get { return targetType.SelectedItem == null ? TargetType.Percentage : (TargetType)targetType.SelectedItem; }
            set
            {
                updating++;
                try
                {
                    if (!targetType.Items.Contains(value))
                    {
                        Setup();
                    }

                    targetType.SelectedItem = value;
                }
                finally
                {
                    updating--;
                }
            }
        }

        public decimal WageCost
        {
            get { return wageCost.Value; }
            set
            {
                updating++;
                try
                {
                    wageCost.Value = Math.Min(wageCost.Maximum, Math.Max(wageCost.Minimum, value));
                }
                finally
                {
                    updating--;
                }
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public bool CanAddSites
        {
            get { return canAddSites; }
            set { canAddSites = value; EnableButtons(); }
        }

        public bool IsIntegratedToSolvevio
        {
            get { return isIntegratedToSolvevio; }
            set
            {
                isIntegratedToSolvevio = value;
                foreach (Control control in new Control[] { revenueSite, revenueSiteLabel, revenueLocation, revenueLocationLabel })
                {
                    control.Visible = value;
                }
            }
        }

        private void OnSiteChanged(object sender, EventArgs e)
        {
            Area site = CurrentSite;
            if (updating != 0 || presenter == null || site == null)
            {
                return;
            }

            if (CheckForChanges())
            {
                presenter.ChangeSite(site.Id);
            }
            else
            {
                updating++;
                sites.SelectedItem = sites.Items.Cast<Area>().FirstOrDefault(o => tree.Nodes.Count != 0 && o.Id == ((Area)tree.Nodes[0].Tag).Id);
                updating--;
            }
        }

        private void OnAreaSelected(object sender, TreeViewEventArgs e)
        {
            if (updating == 0 && presenter != null)
            {
                presenter.SelectArea((Area)e.Node.Tag);
            }

            EnableButtons();
        }

        private void ShowSelectedStream()
        {
            RevenueStream rs = SelectedStream;
            updating++;
            try
            {
                streamChoice.SelectedIndex = rs == null ? -1 : streamChoices.FindIndex(o => o.Id == rs.Id && rs.Id != Guid.Empty);
                streamPercent.Value = rs == null ? 0m : Math.Min(streamPercent.Maximum, rs.RevenuePercent * 100m);
                streamChoice.Enabled = rs != null;
                streamPercent.Enabled = rs != null;
                removeStream.Enabled = rs != null;
            }
            finally
            {
                updating--;
            }
        }

        private void OnStreamChosen(object sender, EventArgs e)
        {
            RevenueStream rs = SelectedStream;
            if (updating != 0 || presenter == null || rs == null || streamChoice.SelectedIndex < 0)
            {
                return;
            }

            RevenueStream chosen = streamChoices[streamChoice.SelectedIndex];
            rs.Id = chosen.Id;
            rs.Description = chosen.Description;
            rs.ParentId = chosen.ParentId;
            rs.AreaType = chosen.AreaType;
            streams.SelectedItems[0].Text = chosen.Description;
            presenter.UpdateRevenueStream();
        }

        private void OnStreamPercentChanged(object sender, EventArgs e)
        {
            RevenueStream rs = SelectedStream;
            if (updating != 0 || presenter == null || rs == null)
            {
                return;
            }

            try
            {
                presenter.UpdateRevenueStreamPercentage(rs, streamPercent.Value / 100m);
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            streams.SelectedItems[0].SubItems[1].Text = (rs.RevenuePercent * 100m).ToString("N2");
            ShowSelectedStream();
        }

        private void OnGeneratePayrollCode(object sender, EventArgs e)
        {
            Area area = SelectedArea;
            if (area != null)
            {
                presenter.GeneratePayrollCode(area.Description);
                presenter.SelectArea(area);
            }
        }

        private void OnNewSite(object sender, EventArgs e)
        {
            if (!CheckForChanges())
            {
                return;
            }

            Area site;
            using (var editor = IoC.Resolve<SiteEditPresenter>())
            {
                site = editor.New();
            }

            if (site != null)
            {
                presenter.ChangeSite(site.Id);
            }
        }

        private void OnNewDepartment(object sender, EventArgs e)
        {
            Area parent = SelectedArea;
            if (parent == null || CurrentSite == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<DepartmentEditPresenter>())
            {
                Added(editor.New(parent.Id, CurrentSite.Id));
            }
        }

        private void OnNewCostCentre(object sender, EventArgs e)
        {
            Area parent = SelectedArea;
            if (parent == null || CurrentSite == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<CostCenterEditPresenter>())
            {
                Added(editor.New(parent.Id, CurrentSite.Id));
            }
        }

        /// <summary>
        /// A new area goes under the selected one and is selected.
        /// </summary>
        private void Added(Area area)
        {
            if (area != null)
            {
                tree.SelectedNode = AddChildren(tree.SelectedNode, area);
            }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            Area area = SelectedArea;
            if (area == null || !CheckForChanges())
            {
                return;
            }

            Area edited;
            switch (area.AreaType)
            {
                case AreaType.Site:
                    using (var editor = IoC.Resolve<SiteEditPresenter>())
                    {
                        edited = editor.Edit(area.Id);
                    }

                    break;
                case AreaType.Department:
                    using (var editor = IoC.Resolve<DepartmentEditPresenter>())
                    {
                        edited = editor.Edit(area.Id);
                    }

                    break;
                default:
                    using (var editor = IoC.Resolve<CostCenterEditPresenter>())
                    {
                        edited = editor.Edit(area.Id);
                    }

                    break;
            }

            if (edited != null)
            {
                Edited(edited);
            }
        }

        private void OnClocking(object sender, EventArgs e)
        {
            Area area = SelectedArea;
            if (area == null || !CheckForChanges())
            {
                return;
            }

            using (var editor = IoC.Resolve<AreaPresenter>())
            {
                editor.Edit(area.Id);
            }
        }

        /// <summary>
        /// Shows an edited area's new name in the tree (and in the sites for a site) and its details.
        /// </summary>
        private void Edited(Area edited)
        {
            TreeNode node = tree.SelectedNode;
            var area = (Area)node.Tag;
            area.Description = edited.Description;
            node.Text = edited.Description;
            if (area.AreaType == AreaType.Site)
            {
                int index = sites.Items.Cast<Area>().ToList().FindIndex(o => o.Id == area.Id);
                if (index >= 0)
                {
                    updating++;
                    ((Area)sites.Items[index]).Description = edited.Description;
                    sites.Items[index] = sites.Items[index];
                    updating--;
                }
            }

            presenter.SelectArea(area);
        }
    }
}

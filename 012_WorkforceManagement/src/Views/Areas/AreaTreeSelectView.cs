using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Commands;
using Workforce.Views.Core.Printing;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Areas
{
    /// <summary>
    /// The area picker: one site's areas as a tree, with the site to show chosen above it. One area
    /// is picked by selecting it once the presenter makes it single-select (Search), else several
    /// by ticking them, as the presenter starts; Edit opens the selected area's clocking settings.
    /// </summary>
    public class AreaTreeSelectView : Form, IAreaTreeSelectView
    {
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, CheckBoxes = true };
        private readonly Button edit = new Button { Text = "Edit..." };
        private readonly Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private AreaTreeSelectPresenter presenter;
        private bool updating;

        public AreaTreeSelectView()
        {
            Text = "Select Areas";
            ClientSize = new Size(400, 460);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Site", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(sites);

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, edit });
            Controls.Add(tree);
            Controls.Add(top);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            sites.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && presenter != null)
                {
                    presenter.ChangeSite(sites.SelectedItem as Area);
                }
            };
            tree.AfterSelect += (s, e) =>
            {
                if (!updating && presenter != null && !tree.CheckBoxes)
                {
                    presenter.Select((Area)e.Node.Tag);
                }
            };
            tree.AfterCheck += (s, e) =>
            {
                if (updating || presenter == null)
                {
                    return;
                }

                if (e.Node.Checked)
                {
                    presenter.Select((Area)e.Node.Tag);
                }
                else
                {
                    presenter.Unselect((Area)e.Node.Tag);
                }
            };
            edit.Click += OnEdit;
        }

        public bool IsSiteChangeEnabled
        {
            get { return sites.Enabled; }
            set { sites.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public void AddHierachy(Area site, IEnumerable<Area> currentSelection)
        {
            updating = true;
            try
            {
                tree.BeginUpdate();
                tree.Nodes.Clear();
                tree.Nodes.Add(Node(site, new HashSet<Guid>(currentSelection.Select(o => o.Id))));
                tree.ExpandAll();
            }
            finally
            {
                tree.EndUpdate();
                updating = false;
            }
        }

        private static TreeNode Node(Area area, HashSet<Guid> selected)
        {
            var node = new TreeNode(area.Description) { Tag = area, Checked = selected.Contains(area.Id) };
            foreach (Area child in area.Children)
            {
                node.Nodes.Add(Node(child, selected));
            }

            return node;
        }

        public void AddSite(Area site, bool isSelected)
        {
            updating = true;
            try
            {
                sites.Items.Add(site);
                if (isSelected)
                {
                    sites.SelectedItem = site;
                }
            }
            finally
            {
                updating = false;
            }
        }

        public void AttachPresenter(AreaTreeSelectPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void BeginUpdate()
        {
            tree.BeginUpdate();
        }

        public void EndUpdate()
        {
            tree.EndUpdate();
        }

        public bool IsSelectionEnabled
        {
            get { return ok.Enabled; }
            set { ok.Enabled = value; }
        }

        public bool IsSingleSelect
        {
            get { return !tree.CheckBoxes; }
            set { tree.CheckBoxes = !value; }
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

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            if (tree.SelectedNode == null)
            {
                return;
            }

            var command = IoC.Resolve<EditArea>();
            command.AreaId = ((Area)tree.SelectedNode.Tag).Id;
            command.Execute();
            presenter.ChangeSite(sites.SelectedItem as Area);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using ReportModel;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.ReportEditor;

namespace WorkforceManagement.Views.Reports
{
    /// <summary>
    /// The reports browser: the categories, the reports of the chosen one (grouped by sub-category),
    /// a search, the week ending the reports run for, and Run, which opens the report's criteria
    /// screen. The main window shows it (the presenter's View) after the presenter's Display.
    /// </summary>
    public class ReportEditorView : Form, IReportEditorView
    {
        private readonly TextBox search = new TextBox { Width = 240 };
        private readonly DateTimePicker weekending = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly TreeView categories = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
        private readonly TreeView reports = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Label comments = new Label { Dock = DockStyle.Bottom, Height = 48, Padding = new Padding(8) };
        private ReportEditorPresenter presenter;

        public ReportEditorView()
        {
            Text = "Reports";
            ClientSize = new Size(760, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var find = new Button { Text = "Search" };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            top.Controls.Add(new Label { Text = "Week ending", AutoSize = true, Margin = new Padding(0, 6, 8, 0) });
            top.Controls.Add(weekending);
            top.Controls.Add(new Label { Text = "Search", AutoSize = true, Margin = new Padding(16, 6, 8, 0) });
            top.Controls.Add(search);
            top.Controls.Add(find);

            var run = new Button { Text = "Run" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, run });
            Controls.Add(reports);
            Controls.Add(categories);
            Controls.Add(comments);
            Controls.Add(top);
            Controls.Add(buttons);
            AcceptButton = find;
            CancelButton = close;

            find.Click += (s, e) => presenter.Search(search.Text);
            weekending.ValueChanged += (s, e) => presenter.ChangeWeekending(weekending.Value);
            categories.AfterSelect += (s, e) => presenter.ChangeCategory(((ReportCategory)e.Node.Tag).Id);
            reports.AfterSelect += (s, e) => comments.Text = SelectedReport == null ? string.Empty : SelectedReport.Comments;
            reports.DoubleClick += OnRun;
            run.Click += OnRun;
        }

        public bool IsFinancialReportsVisible { get; set; }

        public void AttachPresenter(ReportEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public object AddCategory(object parent, ReportCategory category)
        {
            return Nodes(categories, parent).Add(new TreeNode(category.Description) { Tag = category });
        }

        /// <summary>
        /// The sub-category's node; a sub-category already shown gets no second one.
        /// </summary>
        public object AddSubCategory(object parent, ReportSubCategory subCategory)
        {
            TreeNodeCollection nodes = Nodes(reports, parent);
            foreach (TreeNode node in nodes)
            {
                var shown = node.Tag as ReportSubCategory;
                if (shown != null && shown.Id == subCategory.Id)
                {
                    return node;
                }
            }

            TreeNode added = nodes.Add(subCategory.Description);
            added.Tag = subCategory;
            return added;
        }

        public void AddReport(object parent, ReportDetail report)
        {
            Nodes(reports, parent).Add(new TreeNode(report.Name) { Tag = report });
        }

        public void ClearReports()
        {
            reports.Nodes.Clear();
            comments.Text = string.Empty;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            weekending.Value = presenter.Weekending;
        }

        private static TreeNodeCollection Nodes(TreeView tree, object parent)
        {
            return parent == null ? tree.Nodes : ((TreeNode)parent).Nodes;
        }

        private ReportDetail SelectedReport
        {
            get { return reports.SelectedNode == null ? null : reports.SelectedNode.Tag as ReportDetail; }
        }

        /// <summary>
        /// Opens the criteria screen on a new report of the chosen type, for the group and the week
        /// ending shown.
        /// </summary>
        private void OnRun(object sender, EventArgs e)
        {
            var selected = SelectedReport;
            if (selected == null)
            {
                return;
            }

            var report = (Report)Activator.CreateInstance(selected.ReportType);
            using (var parameters = IoC.Resolve<ReportParameterPresenter>())
            {
                parameters.Display(presenter.GroupId, null, presenter.Weekending, report);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageCategories
{
    /// <summary>
    /// The wage categories: those that employees have, or all of them; add (the new category
    /// dialog, then the category's editor), edit and remove.
    /// </summary>
    public class WageCategoryEditorListView : Form, IWageCategoryEditorListView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly CheckBox displayAll = new CheckBox { Text = "Show all wage categories", AutoSize = true, Margin = new Padding(8, 8, 8, 0) };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Edit" };
        private readonly Button remove = new Button { Text = "Remove" };
        private readonly List<ListViewItem> rows = new List<ListViewItem>();
        private WageCategoryEditorListPresenter presenter;
        private int updating;

        public WageCategoryEditorListView()
        {
            Text = "Wage Categories";
            ClientSize = new Size(620, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 260);
            list.Columns.Add("Derivation", 140);
            list.Columns.Add("Work type", 100);
            list.Columns.Add("Employees", 80, HorizontalAlignment.Right);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, remove, edit, add });
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            top.Controls.Add(displayAll);
            Controls.Add(list);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = close;

            displayAll.CheckedChanged += (s, e) => presenter.DisplayAll = displayAll.Checked;
            add.Click += OnAdd;
            edit.Click += OnEdit;
            remove.Click += OnRemove;
            list.DoubleClick += (s, e) => { if (edit.Enabled) OnEdit(s, e); };
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set { edit.Enabled = value; }
        }

        public bool IsRemoveEnabled
        {
            get { return remove.Enabled; }
            set { remove.Enabled = value; }
        }

        public void AttachPresenter(WageCategoryEditorListPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void AddWageCategory(WageRate wageCategory, string derivationMethod, int employeeCount)
        {
            var row = new ListViewItem(wageCategory.Description) { Tag = wageCategory };
            row.SubItems.Add(derivationMethod);
            row.SubItems.Add(wageCategory.WorkType.Description);
            row.SubItems.Add(employeeCount.ToString(CultureInfo.CurrentCulture));
            rows.Add(row);
            if (presenter.IsVisible(wageCategory))
            {
                list.Items.Add(row);
            }
        }

        public void UpdateWageCategory(WageRate wageCategory)
        {
            var row = rows.FirstOrDefault(o => ((WageRate)o.Tag).Id == wageCategory.Id);
            if (row != null)
            {
                row.Tag = wageCategory;
                row.Text = wageCategory.Description;
            }
        }

        public void BeginUpdate()
        {
            updating++;
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            if (updating > 0)
            {
                updating--;
                list.EndUpdate();
            }
        }

        public void Clear()
        {
            rows.Clear();
            list.Items.Clear();
        }

        public void Filter()
        {
            list.Items.Clear();
            foreach (var row in rows.Where(o => presenter.IsVisible((WageRate)o.Tag)))
            {
                list.Items.Add(row);
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private WageRate Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (WageRate)list.SelectedItems[0].Tag; }
        }

        private void Edit(WageRate wageRate)
        {
            using (var editor = IoC.Resolve<WageCategoryEditorPresenter>())
            {
                var updated = editor.Edit(wageRate);
                if (updated != null)
                {
                    presenter.UpdateWageRate(updated);
                }
            }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            WageRate created;
            using (var create = IoC.Resolve<WageCategoryCreatePresenter>())
            {
                created = create.Display();
            }

            if (created != null)
            {
                presenter.AddWageCategory(created);
                Edit(created);
            }
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected != null)
            {
                Edit(selected);
            }
        }

        private void OnRemove(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null ||
                MessageBox.Show(this, "Remove the wage category '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The presenter refuses (and says why) a category that employees have or that other
            // categories derive their rates from; the list holds every category.
            bool refused = presenter.GetWageCategoryCount(selected) != 0 ||
                rows.Any(o => ((WageRate)o.Tag).BaseWageRate != null && ((WageRate)o.Tag).BaseWageRate.Id == selected.Id);
            presenter.Remove(selected);
            if (!refused)
            {
                rows.Remove(list.SelectedItems[0]);
                list.Items.Remove(list.SelectedItems[0]);
            }
        }
    }
}

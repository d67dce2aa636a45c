using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.ItemCodes
{
    /// <summary>
    /// The payroll product's item codes: the list, a code added or removed, and the code, category
    /// and flags of the selected one, saved together.
    /// </summary>
    public class ItemCodeItemEditorView : Form, IItemCodeItemEditorView
    {
        private readonly ListView itemCodes = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly TextBox code = new TextBox { Left = 80, Top = 10, Width = 150, MaxLength = 31 };
        private readonly ComboBox category = new ComboBox { Left = 310, Top = 10, Width = 170, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox deduction = new CheckBox { Text = "Deduction", Left = 80, Top = 40, Width = 100 };
        private readonly CheckBox afterTax = new CheckBox { Text = "After tax", Left = 190, Top = 40, Width = 100 };
        private readonly CheckBox superGuarantee = new CheckBox { Text = "Super guarantee", Left = 300, Top = 40, Width = 140 };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button remove = new Button { Text = "Remove" };
        private readonly Button save = new Button { Text = "Save" };
        private ItemCodeItemEditorPresenter presenter;
        private ItemCode editing;
        private bool isRemoveEnabled = true;
        private bool canEditDescription = true;
        private bool canEditDeduction = true;
        private bool canEditAfterTax = true;
        private bool canEditSuperGuarantee = true;
        private bool canEditCategory = true;
        private bool requiresSave;
        private int updating;

        public ItemCodeItemEditorView()
        {
            Text = "Payroll Item Codes";
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            itemCodes.Columns.Add("Code", 150);
            itemCodes.Columns.Add("Category", 170);
            itemCodes.Columns.Add("Deduction", 80);
            itemCodes.Columns.Add("After tax", 80);
            itemCodes.Columns.Add("Super guarantee", 110);

            var editor = new Panel { Dock = DockStyle.Bottom, Height = 70 };
            editor.Controls.AddRange(new Control[]
            {
                new Label { Text = "Code", Left = 12, Top = 13, Width = 65 }, code,
                new Label { Text = "Category", Left = 245, Top = 13, Width = 62 }, category,
                deduction, afterTax, superGuarantee
            });
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, remove, add });
            Controls.Add(itemCodes);
            Controls.Add(editor);
            Controls.Add(buttons);
            CancelButton = close;

            itemCodes.SelectedIndexChanged += (s, e) =>
            {
                CommitCode();
                ShowSelected();
            };
            code.Validating += (s, e) => CommitCode();
            category.SelectedIndexChanged += (s, e) => Edit(o => presenter.SetCategoryId(o, ((PayItemCategory)category.SelectedItem).Id));
            deduction.CheckedChanged += (s, e) => Edit(o => presenter.SetDeduction(o, deduction.Checked));
            afterTax.CheckedChanged += (s, e) => Edit(o => presenter.SetAfterTax(o, afterTax.Checked));
            superGuarantee.CheckedChanged += (s, e) => Edit(o => presenter.SetSuperGuarantee(o, superGuarantee.Checked));
            add.Click += (s, e) =>
            {
                presenter.NewItemCode();
                itemCodes.Items[itemCodes.Items.Count - 1].Selected = true;
                code.Focus();
            };
            remove.Click += (s, e) =>
            {
                try
                {
                    presenter.Remove(Selected);
                }
                catch (AccessDeniedException ex)
                {
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            };
            save.Click += (s, e) =>
            {
                CommitCode();
                presenter.Save();
            };
            close.Click += (s, e) => presenter.Cancel();
            RequiresSave = false;
            ShowSelected();
        }

        public bool IsRemoveEnabled
        {
            get { return isRemoveEnabled; }
            set { isRemoveEnabled = value; EnableEditor(); }
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = save.Enabled = value; }
        }

        public bool CanEditDescription
        {
            get { return canEditDescription; }
            set { canEditDescription = value; EnableEditor(); }
        }

        public bool CanEditDeduction
        {
            get { return canEditDeduction; }
            set { canEditDeduction = value; EnableEditor(); }
        }

        public bool CanEditAfterTax
        {
            get { return canEditAfterTax; }
            set { canEditAfterTax = value; EnableEditor(); }
        }

        public bool CanEditSuperGuarantee
        {
            get { return canEditSuperGuarantee; }
            set { canEditSuperGuarantee = value; EnableEditor(); }
        }

        public bool CanEditCategory
        {
            get { return canEditCategory; }
            set { canEditCategory = value; EnableEditor(); }
        }

        public void AttachPresenter(ItemCodeItemEditorPresenter presenter)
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

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void AddCategory(PayItemCategory category)
        {
            this.category.Items.Add(category);
        }

        public void AddItemCode(ItemCode itemCode)
        {
            var row = new ListViewItem(itemCode.Code) { Tag = itemCode };
            for (int column = 1; column < itemCodes.Columns.Count; column++)
            {
                row.SubItems.Add(string.Empty);
            }

            itemCodes.Items.Add(row);
            Fill(itemCode);
        }

        public void RemoveItemCode(ItemCode itemCode)
        {
            if (editing == itemCode)
            {
                editing = null;
            }

            ListViewItem row = itemCodes.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == itemCode);
            if (row != null)
            {
                itemCodes.Items.Remove(row);
            }
        }

        private ItemCode Selected
        {
            get { return itemCodes.SelectedItems.Count == 0 ? null : (ItemCode)itemCodes.SelectedItems[0].Tag; }
        }

        private void Fill(ItemCode itemCode)
        {
            ListViewItem row = itemCodes.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == itemCode);
            if (row == null)
            {
                return;
            }

            PayItemCategory itemCategory = category.Items.Cast<PayItemCategory>().FirstOrDefault(o => o.Id == itemCode.CategoryId);
            row.Text = itemCode.Code;
            row.SubItems[1].Text = itemCategory == null ? string.Empty : itemCategory.Description;
            row.SubItems[2].Text = itemCode.IsDeduction ? "Yes" : "No";
            row.SubItems[3].Text = itemCode.IsAfterTax ? "Yes" : "No";
            row.SubItems[4].Text = itemCode.IsSuperGuarantee ? "Yes" : "No";
        }

        private void EnableEditor()
        {
            bool selected = Selected != null;
            code.ReadOnly = !canEditDescription;
            code.Enabled = selected;
            category.Enabled = selected && canEditCategory;
            deduction.Enabled = selected && canEditDeduction;
            afterTax.Enabled = selected && canEditAfterTax;
            superGuarantee.Enabled = selected && canEditSuperGuarantee;
            remove.Enabled = selected && isRemoveEnabled;
        }

        private void ShowSelected()
        {
            ItemCode selected = editing = Selected;
            updating++;
            try
            {
                code.Text = selected == null ? string.Empty : selected.Code;
                category.SelectedItem = selected == null ? null : category.Items.Cast<PayItemCategory>().FirstOrDefault(o => o.Id == selected.CategoryId);
                deduction.Checked = selected != null && selected.IsDeduction;
                afterTax.Checked = selected != null && selected.IsAfterTax;
                superGuarantee.Checked = selected != null && selected.IsSuperGuarantee;
            }
            finally
            {
                updating--;
            }

            EnableEditor();
        }

        /// <summary>
        /// Hands a change of the item code being edited to the presenter and shows it in the list.
        /// </summary>
        private void Edit(Action<ItemCode> change)
        {
            if (updating != 0 || editing == null || presenter == null)
            {
                return;
            }

            change(editing);
            Fill(editing);
        }

        private void CommitCode()
        {
            Edit(o => presenter.SetItemCode(o, code.Text.Trim()));
        }
    }
}

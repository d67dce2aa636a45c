using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.NonStaticCodesEditor
{
    /// <summary>
    /// The lookup code lists that users keep (salutations, states, duties, adjustment reasons,
    /// super funds...): the codes of the chosen list in their order; add, rename, delete and move
    /// up or down.
    /// </summary>
    public class NonStaticCodesView : Form, INonStaticCodesView
    {
        private readonly ListBox masters = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false };
        private readonly ListBox codes = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox description = new TextBox { Width = 260 };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button rename = new Button { Text = "Rename" };
        private readonly Button delete = new Button { Text = "Delete" };
        private readonly Button up = new Button { Text = "Up" };
        private readonly Button down = new Button { Text = "Down" };
        private NonStaticCodesPresenter presenter;

        public NonStaticCodesView()
        {
            Text = "Lookup Codes";
            ClientSize = new Size(620, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var edit = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            edit.Controls.Add(new Label { Text = "Description", AutoSize = true, Margin = new Padding(3, 8, 3, 0) });
            edit.Controls.Add(description);
            var order = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 90, FlowDirection = FlowDirection.TopDown };
            order.Controls.AddRange(new Control[] { add, rename, delete, up, down });
            var right = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6, 0, 0, 0) };
            right.Controls.Add(codes);
            right.Controls.Add(order);
            right.Controls.Add(edit);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(right);
            Controls.Add(masters);
            Controls.Add(buttons);
            CancelButton = close;

            masters.SelectedIndexChanged += (s, e) =>
            {
                ClearGrid();
                if (SelectedMasterCode != null)
                {
                    presenter.RetrieveCodes(SelectedMasterCode.Id);
                }
            };
            codes.SelectedIndexChanged += (s, e) =>
            {
                description.Text = SelectedChildCode == null ? string.Empty : SelectedChildCode.Description;
            };
            add.Click += OnAdd;
            rename.Click += OnRename;
            delete.Click += OnDelete;
            up.Click += (s, e) => Move(-1);
            down.Click += (s, e) => Move(1);
        }

        public void AttachPresenter(NonStaticCodesPresenter presenter)
        {
            this.presenter = presenter;
        }

        public bool IsEditEnabled
        {
            get { return rename.Enabled; }
            set { rename.Enabled = up.Enabled = down.Enabled = value; }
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

        public Collection<ICode> MasterCodes
        {
            set
            {
                masters.Items.Clear();
                foreach (var master in value)
                {
                    masters.Items.Add(master);
                }

                if (masters.Items.Count != 0)
                {
                    masters.SelectedIndex = 0;
                }
            }
        }

        public IEnumerable<ICode> ChildCodes
        {
            get { return codes.Items.Cast<ICode>().ToList(); }
        }

        public ICode SelectedChildCode
        {
            get { return codes.SelectedItem as ICode; }
        }

        public ICode SelectedMasterCode
        {
            get { return masters.SelectedItem as ICode; }
        }

        public void BeginUpdate()
        {
            codes.BeginUpdate();
        }

        public void EndUpdate()
        {
            codes.EndUpdate();
        }

        public void AddCodes(BaseCode code)
        {
            codes.Items.Add(code);
        }

        public void ClearGrid()
        {
            codes.Items.Clear();
            description.Text = string.Empty;
        }

        public void RemoveSelectedRow()
        {
            if (codes.SelectedIndex >= 0)
            {
                codes.Items.RemoveAt(codes.SelectedIndex);
            }
        }

        public void Display()
        {
            ShowDialog();
        }

        public void DisplayErrorDelete()
        {
            MessageBox.Show(this, "This code comes with the program and cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void DisplayIntegrityError()
        {
            MessageBox.Show(this, "This code is in use and cannot be deleted.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void DisplayInvalidEntry()
        {
            MessageBox.Show(this, "A description is required, of at most 100 characters.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shows a changed code again (a ListBox shows an item's text as it was added).
        /// </summary>
        private void ShowAgain(int index)
        {
            object code = codes.Items[index];
            codes.Items.RemoveAt(index);
            codes.Items.Insert(index, code);
            codes.SelectedIndex = index;
        }

        private void OnAdd(object sender, EventArgs e)
        {
            var master = SelectedMasterCode;
            if (master == null)
            {
                return;
            }

            var code = new BaseCode();
            if (presenter.Edit(master, code, codes.Items.Count, description.Text.Trim()))
            {
                codes.SelectedIndex = codes.Items.Add(code);
            }
        }

        private void OnRename(object sender, EventArgs e)
        {
            var master = SelectedMasterCode;
            var code = SelectedChildCode;
            if (master == null || code == null)
            {
                return;
            }

            int index = codes.SelectedIndex;
            if (presenter.Edit(master, code, index, description.Text.Trim()))
            {
                ShowAgain(index);
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var code = SelectedChildCode;
            if (code != null &&
                MessageBox.Show(this, "Delete the code '" + code.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.Delete(code);
            }
        }

        private void Move(int offset)
        {
            int index = codes.SelectedIndex;
            int target = index + offset;
            if (index < 0 || target < 0 || target >= codes.Items.Count)
            {
                return;
            }

            object code = codes.Items[index];
            codes.Items.RemoveAt(index);
            codes.Items.Insert(target, code);
            codes.SelectedIndex = target;
            presenter.UpdateSequence();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.RecurringAllowancesDeductions
{
    /// <summary>
    /// The allowances and deductions paid to employees every week or fortnight: the list (of all
    /// employees or of the one chosen), a new one for the chosen employee, the allowance, amount and
    /// conditions of the selected one, removal and saving.
    /// </summary>
    public class RecurringAllowancesDeductionsView : Form, IRecurringAllowancesDeductionsView
    {
        private const string AllEmployees = "<All employees>";

        private readonly ComboBox employee = new ComboBox { Left = 80, Top = 10, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListView recurring = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly ComboBox penalty = new ComboBox { Left = 80, Top = 10, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Description" };
        private readonly NumericUpDown amount = new NumberBox { Left = 370, Top = 10, Width = 90, DecimalPlaces = 2, Minimum = -1000000, Maximum = 1000000 };
        private readonly CheckBox paidIfExceedsGross = new CheckBox { Text = "Paid if it exceeds the gross", Left = 80, Top = 40, Width = 200 };
        private readonly CheckBox paidIfNotRostered = new CheckBox { Text = "Paid if not rostered", Left = 290, Top = 40, Width = 170 };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button delete = new Button { Text = "Delete" };
        private readonly Button save = new Button { Text = "Save" };
        private readonly HashSet<RecurringPenalty> handed = new HashSet<RecurringPenalty>();
        private RecurringAllowancesDeductionsPresenter presenter;
        private bool isEditEnabled = true;
        private bool isDeleteEnabled = true;
        private bool requiresSave;
        private int updating;

        public RecurringAllowancesDeductionsView()
        {
            Text = "Recurring Allowances and Deductions";
            ClientSize = new Size(720, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            SetupGrid();
            var top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.AddRange(new Control[] { new Label { Text = "Employee", Left = 12, Top = 13, Width = 65 }, employee });
            var editor = new Panel { Dock = DockStyle.Bottom, Height = 70 };
            editor.Controls.AddRange(new Control[]
            {
                new Label { Text = "Allowance", Left = 12, Top = 13, Width = 65 }, penalty,
                new Label { Text = "Amount", Left = 315, Top = 13, Width = 52 }, amount, paidIfExceedsGross, paidIfNotRostered
            });
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, delete, add });
            Controls.Add(recurring);
            Controls.Add(top);
            Controls.Add(editor);
            Controls.Add(buttons);
            CancelButton = close;

            employee.SelectedIndexChanged += (s, e) => OnEmployeeChanged();
            recurring.SelectedIndexChanged += (s, e) => ShowSelected();
            penalty.SelectedIndexChanged += (s, e) => Edit(rp =>
            {
                rp.Penalty = (Penalty)penalty.SelectedItem;
                rp.Amount = rp.Penalty.Field2;
                Hand(rp, true);
            });
            amount.ValueChanged += (s, e) => Edit(rp => { rp.Amount = (double)amount.Value; Hand(rp, false); });
            paidIfExceedsGross.CheckedChanged += (s, e) => Edit(rp => { rp.PaidIfExceedsGross = paidIfExceedsGross.Checked; Hand(rp, false); });
            paidIfNotRostered.CheckedChanged += (s, e) => Edit(rp => { rp.PaidIfNotRostered = paidIfNotRostered.Checked; Hand(rp, false); });
            add.Click += (s, e) => OnAdd();
            delete.Click += (s, e) => OnDelete();
            save.Click += (s, e) => OnSave();
            RequiresSave = false;
            EnableEditor();
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set { isEditEnabled = value; EnableEditor(); }
        }

        public bool IsDeleteEnabled
        {
            get { return isDeleteEnabled; }
            set { isDeleteEnabled = value; EnableEditor(); }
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

        public Guid EmployeeId
        {
            set
            {
                updating++;
                try
                {
                    employee.SelectedItem = employee.Items.OfType<Employee>().FirstOrDefault(o => o.Id == value);
                }
                finally
                {
                    updating--;
                }
            }
        }

        public void AttachPresenter(RecurringAllowancesDeductionsPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void SetupGrid()
        {
            recurring.Columns.Clear();
            recurring.Columns.Add("Employee", 170);
            recurring.Columns.Add("Allowance or deduction", 200);
            recurring.Columns.Add("Amount", 80, HorizontalAlignment.Right);
            recurring.Columns.Add("If exceeds gross", 100);
            recurring.Columns.Add("If not rostered", 100);
        }

        public void Clear()
        {
            recurring.Items.Clear();
            EnableEditor();
        }

        public void AddRecurringPenalty(RecurringPenalty p)
        {
            recurring.Items.Add(Row(p));
        }

        public void ClearPenalties()
        {
            penalty.Items.Clear();
        }

        public void AddPenalty(Penalty p)
        {
            penalty.Items.Add(p);
        }

        public void ClearEmployees()
        {
            updating++;
            try
            {
                employee.Items.Clear();
                employee.Items.Add(AllEmployees);
                employee.SelectedIndex = 0;
            }
            finally
            {
                updating--;
            }
        }

        public void AddEmployee(Employee e, bool isSelected)
        {
            updating++;
            try
            {
                employee.Items.Add(e);
                if (isSelected)
                {
                    employee.SelectedItem = e;
                }
            }
            finally
            {
                updating--;
            }
        }

        private RecurringPenalty Selected
        {
            get { return recurring.SelectedItems.Count == 0 ? null : (RecurringPenalty)recurring.SelectedItems[0].Tag; }
        }

        private static ListViewItem Row(RecurringPenalty p)
        {
            var row = new ListViewItem(p.Employee == null ? string.Empty : p.Employee.ToString()) { Tag = p };
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            row.SubItems.Add(string.Empty);
            Fill(row, p);
            return row;
        }

        private static void Fill(ListViewItem row, RecurringPenalty p)
        {
            row.SubItems[1].Text = p.Penalty == null ? string.Empty : p.Penalty.Description;
            row.SubItems[2].Text = p.Amount.ToString("0.00", CultureInfo.CurrentCulture);
            row.SubItems[3].Text = p.PaidIfExceedsGross ? "Yes" : "No";
            row.SubItems[4].Text = p.PaidIfNotRostered ? "Yes" : "No";
        }

        private void EnableEditor()
        {
            RecurringPenalty selected = Selected;
            penalty.Enabled = amount.Enabled = paidIfExceedsGross.Enabled = paidIfNotRostered.Enabled = isEditEnabled && selected != null;
            delete.Enabled = isDeleteEnabled && selected != null && selected.Id != Guid.Empty;
        }

        private void ShowSelected()
        {
            RecurringPenalty selected = Selected;
            updating++;
            try
            {
                penalty.SelectedItem = selected == null || selected.Penalty == null ? null : penalty.Items.Cast<Penalty>().FirstOrDefault(o => o.Id == selected.Penalty.Id);
                amount.Value = selected == null ? 0 : (decimal)selected.Amount;
                paidIfExceedsGross.Checked = selected != null && selected.PaidIfExceedsGross;
                paidIfNotRostered.Checked = selected != null && selected.PaidIfNotRostered;
            }
            finally
            {
                updating--;
            }

            EnableEditor();
        }

        /// <summary>
        /// Changes the selected allowance as the editor below the list says.
        /// </summary>
        private void Edit(Action<RecurringPenalty> change)
        {
            RecurringPenalty selected = Selected;
            if (updating != 0 || selected == null)
            {
                return;
            }

            try
            {
                change(selected);
            }
            catch (AccessDeniedException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            Fill(recurring.SelectedItems[0], selected);
            updating++;
            try
            {
                amount.Value = (decimal)selected.Amount;
            }
            finally
            {
                updating--;
            }
        }

        /// <summary>
        /// Hands the changed allowance to the presenter to save: once for a change of its amount or
        /// conditions, and again for a new allowance or deduction chosen, which takes its amount.
        /// </summary>
        private void Hand(RecurringPenalty rp, bool isPenaltyChanged)
        {
            if (isPenaltyChanged || !handed.Contains(rp))
            {
                presenter.RecurringPenalty = rp;
                handed.Add(rp);
            }
        }

        private void OnEmployeeChanged()
        {
            if (updating != 0 || presenter == null)
            {
                return;
            }

            var chosen = employee.SelectedItem as Employee;
            presenter.CurrentEmployee = chosen == null ? Guid.Empty : chosen.Id;
            Clear();
            presenter.LoadPenalties();
        }

        private void OnAdd()
        {
            var chosen = penalty.SelectedItem as Penalty ?? penalty.Items.Cast<Penalty>().FirstOrDefault();
            var rp = new RecurringPenalty { Employee = employee.SelectedItem as Employee, Penalty = chosen, Amount = chosen == null ? 0 : chosen.Field2 };
            try
            {
                presenter.RecurringPenalty = rp;
            }
            catch (AccessDeniedException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            handed.Add(rp);
            ListViewItem row = Row(rp);
            recurring.Items.Add(row);
            row.Selected = true;
        }

        private void OnDelete()
        {
            RecurringPenalty selected = Selected;
            if (selected == null || MessageBox.Show(this, "Remove the " + (selected.Penalty == null ? "allowance" : selected.Penalty.Description) + " of " + selected.Employee + "?",
                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            try
            {
                presenter.Delete(selected.Id);
                recurring.Items.Remove(recurring.SelectedItems[0]);
            }
            catch (AccessDeniedException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void OnSave()
        {
            bool saved = presenter.Save();
            handed.Clear();
            if (!saved)
            {
                MessageBox.Show(this, "An allowance or deduction without an employee or without an allowance was not saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            OnEmployeeChanged();
        }
    }
}

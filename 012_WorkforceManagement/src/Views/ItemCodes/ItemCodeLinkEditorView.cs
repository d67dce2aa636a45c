using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.ItemCodes
{
    /// <summary>
    /// The links of the payroll product's item codes to what is paid: a wage category (and one of
    /// its classifications), a penalty (and one of its parts) and a day type; the item code chosen
    /// for them is linked at once. New item codes are made in the item code editor.
    /// </summary>
    public class ItemCodeLinkEditorView : Form, IItemCodeLinkEditorView
    {
        private readonly ComboBox wageRate = new ComboBox { Left = 140, Top = 15, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox classification = new ComboBox { Left = 140, Top = 45, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox penalty = new ComboBox { Left = 140, Top = 75, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Description" };
        private readonly ComboBox subTarget = new ComboBox { Left = 140, Top = 105, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox dayType = new ComboBox { Left = 140, Top = 135, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox itemCode = new ComboBox { Left = 140, Top = 180, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox displayAll = new CheckBox { Text = "Show all wage categories and penalties", Left = 140, Top = 215, Width = 280 };
        private readonly Button newCode = new Button { Text = "New Code...", Width = 90 };
        private readonly Button resetLinks = new Button { Text = "Reset Links", Width = 90 };
        private readonly Button save = new Button { Text = "Save" };
        private readonly List<WageRate> wageRates = new List<WageRate>();
        private readonly List<Penalty> penalties = new List<Penalty>();
        private ItemCodeLinkEditorPresenter presenter;
        private bool requiresSave;
        private int updating;

        public ItemCodeLinkEditorView()
        {
            Text = "Item Code Links";
            ClientSize = new Size(430, 290);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save, resetLinks, newCode });
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Wage category", Left = 15, Top = 18, Width = 120 }, wageRate,
                new Label { Text = "Classification", Left = 15, Top = 48, Width = 120 }, classification,
                new Label { Text = "Penalty", Left = 15, Top = 78, Width = 120 }, penalty,
                new Label { Text = "Penalty part", Left = 15, Top = 108, Width = 120 }, subTarget,
                new Label { Text = "Day type", Left = 15, Top = 138, Width = 120 }, dayType,
                new Label { Text = "Item code", Left = 15, Top = 183, Width = 120 }, itemCode,
                displayAll, buttons
            });
            CancelButton = close;

            wageRate.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SelectWageRate(wageRate.SelectedItem as WageRate); };
            classification.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SelectClassification(classification.SelectedItem as WageClassification); };
            penalty.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SelectPenalty(penalty.SelectedItem as Penalty); };
            subTarget.SelectedIndexChanged += (s, e) =>
            {
                if (updating == 0 && presenter != null && subTarget.SelectedIndex >= 0)
                {
                    presenter.SelectSubTargetId(IsSubTargetEnabled ? subTarget.SelectedIndex + 1 : 0);
                }
            };
            dayType.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null) presenter.SelectDayType(dayType.SelectedItem as DayType); };
            itemCode.SelectedIndexChanged += (s, e) => { if (updating == 0 && presenter != null && itemCode.SelectedItem != null) presenter.SelectItemCode((ItemCode)itemCode.SelectedItem); };
            displayAll.CheckedChanged += (s, e) =>
            {
                presenter.DisplayAll = displayAll.Checked;
                ShowWageRates();
                ShowPenalties();
            };
            newCode.Click += (s, e) => NewCode();
            resetLinks.Click += (s, e) => presenter.ResetLinks();
            save.Click += (s, e) => presenter.Save();
            RequiresSave = false;
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = save.Enabled = value; }
        }

        public bool IsAddEnabled
        {
            get { return newCode.Enabled; }
            set { newCode.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return itemCode.Enabled; }
            set { itemCode.Enabled = value; }
        }

        public bool IsResetLinksVisible
        {
            get { return resetLinks.Visible; }
            set { resetLinks.Visible = value; }
        }

        public bool IsSubTargetEnabled
        {
            get { return subTarget.Enabled; }
            set { subTarget.Enabled = value; }
        }

        public void AttachPresenter(ItemCodeLinkEditorPresenter presenter)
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

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void Clear()
        {
            ClearWageRate();
            ClearClassifications();
            ClearPenalties();
            ClearDayTypes();
            ClearItemCodes();
            subTarget.Items.Clear();
        }

        /// <summary>
        /// Opens the item code editor for a new code and then offers the codes afresh.
        /// </summary>
        public void NewCode()
        {
            using (var editor = IoC.Resolve<ItemCodeItemEditorPresenter>())
            {
                editor.Display();
            }

            presenter.RefreshItemCodes();
        }

        public void SetSubTargets(IEnumerable<string> targets)
        {
            updating++;
            try
            {
                subTarget.Items.Clear();
                subTarget.Items.AddRange(targets.Cast<object>().ToArray());
                if (subTarget.Items.Count != 0)
                {
                    subTarget.SelectedIndex = 0;
                }
            }
            finally
            {
                updating--;
            }

            if (IsSubTargetEnabled && presenter != null)
            {
                presenter.SelectSubTargetId(1);
            }
        }

        public void ClearClassifications()
        {
            classification.Items.Clear();
        }

        public void AddClassification(WageClassification wageClassification, bool isSelected)
        {
            Add(classification, wageClassification, isSelected);
        }

        public void ClearWageRate()
        {
            wageRates.Clear();
            wageRate.Items.Clear();
        }

        public void AddWageRate(WageRate wageRate, bool isSelected)
        {
            wageRates.Add(wageRate);
            if (wageRate.Id == Guid.Empty || presenter.IsVisible(wageRate))
            {
                Add(this.wageRate, wageRate, isSelected);
            }
        }

        public void ClearPenalties()
        {
            penalties.Clear();
            penalty.Items.Clear();
        }

        public void AddPenalty(Penalty penalty, bool isSelected)
        {
            penalties.Add(penalty);
            if (penalty.Id == Guid.Empty || presenter.IsVisible(penalty))
            {
                Add(this.penalty, penalty, isSelected);
            }
        }

        public void SelectItemCode(string code)
        {
            updating++;
            try
            {
                itemCode.SelectedItem = itemCode.Items.Cast<ItemCode>().FirstOrDefault(o => !string.IsNullOrEmpty(code) && o.Code == code)
                    ?? itemCode.Items.Cast<ItemCode>().FirstOrDefault(o => o.Id == Guid.Empty);
            }
            finally
            {
                updating--;
            }
        }

        public void ClearDayTypes()
        {
            dayType.Items.Clear();
        }

        public void AddDayType(DayType dayType, bool isSelected)
        {
            Add(this.dayType, dayType, isSelected);
        }

        public void SelectPenalty(Penalty penalty)
        {
            this.penalty.SelectedItem = this.penalty.Items.Cast<Penalty>().FirstOrDefault(o => o.Id == penalty.Id);
        }

        public void SelectDayType(DayType dayType)
        {
            this.dayType.SelectedItem = this.dayType.Items.Cast<DayType>().FirstOrDefault(o => o.Id == dayType.Id);
        }

        public void ClearItemCodes()
        {
            itemCode.Items.Clear();
        }

        public void AddItemCode(ItemCode itemCode, bool isSelected)
        {
            Add(this.itemCode, itemCode, isSelected);
        }

        private void Add(ComboBox combo, object item, bool isSelected)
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

        private void ShowWageRates()
        {
            object selected = wageRate.SelectedItem;
            updating++;
            try
            {
                wageRate.Items.Clear();
                wageRate.Items.AddRange(wageRates.Where(o => o.Id == Guid.Empty || presenter.IsVisible(o)).Cast<object>().ToArray());
                wageRate.SelectedItem = wageRate.Items.Contains(selected) ? selected : wageRate.Items[0];
            }
            finally
            {
                updating--;
            }
        }

        private void ShowPenalties()
        {
            object selected = penalty.SelectedItem;
            updating++;
            try
            {
                penalty.Items.Clear();
                penalty.Items.AddRange(penalties.Where(o => o.Id == Guid.Empty || presenter.IsVisible(o)).Cast<object>().ToArray());
                penalty.SelectedItem = penalty.Items.Contains(selected) ? selected : penalty.Items[0];
            }
            finally
            {
                updating--;
            }
        }
    }
}

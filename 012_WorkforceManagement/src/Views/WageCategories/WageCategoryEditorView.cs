using System;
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
    /// One wage category: its description, award, open age or base rate loading, and its
    /// classifications with their rates and payroll codes; a classification is added and edited
    /// through the classification editor, its payroll code below the list.
    /// </summary>
    public class WageCategoryEditorView : Form, IWageCategoryEditorView
    {
        private readonly TextBox description = new TextBox { Left = 130, Top = 12, Width = 300 };
        private readonly Label longDescription = new Label { Left = 130, Top = 38, Width = 480 };
        private readonly Label derivationMethod = new Label { Left = 130, Top = 58, Width = 300 };
        private readonly ComboBox wageAward = new ComboBox { Left = 130, Top = 80, Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label openAgeLabel = new Label { Text = "Open age", Left = 15, Top = 113, Width = 110 };
        private readonly NumericUpDown openAge = new NumberBox { Left = 130, Top = 110, Width = 70, Maximum = 99 };
        private readonly Label loadingLabel = new Label { Text = "Base rate loading %", Left = 15, Top = 113, Width = 110 };
        private readonly TextBox loading = new TextBox { Left = 130, Top = 110, Width = 70 };
        private readonly ListView classifications = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Left = 15, Top = 145, Width = 610, Height = 220, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
        private readonly Label payrollCodeLabel = new Label { Text = "Payroll code", Left = 15, Top = 378, Width = 110, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly TextBox payrollCode = new TextBox { Left = 130, Top = 375, Width = 120, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly Button add = new Button { Text = "Add", Left = 390, Top = 373, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button edit = new Button { Text = "Edit", Left = 470, Top = 373, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button remove = new Button { Text = "Remove", Left = 550, Top = 373, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button ok = new Button { Text = "OK", Left = 470, Top = 415, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private WageCategoryEditorPresenter presenter;
        private WageRateDerivationMethod derivation;
        private bool isAddEnabled = true;
        private bool isEditEnabled = true;
        private bool isRemoveEnabled = true;
        private bool isClassificationEditingEnabled = true;
        private bool isRatePercentageBased;
        private bool requiresSave;
        private WageClassification codeOwner;
        private int updating;

        public WageCategoryEditorView()
        {
            Text = "Wage Category";
            ClientSize = new Size(640, 450);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            classifications.Columns.Add("Classification", 90);
            classifications.Columns.Add("Description", 200);
            classifications.Columns.Add("Rate", 90, HorizontalAlignment.Right);
            classifications.Columns.Add("Payroll code", 100);
            classifications.Columns.Add("Employees", 80, HorizontalAlignment.Right);

            var cancel = new Button { Text = "Cancel", Left = 550, Top = 415, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, CausesValidation = false };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Description", Left = 15, Top = 15, Width = 110 }, description, longDescription,
                new Label { Text = "Derivation", Left = 15, Top = 58, Width = 110 }, derivationMethod,
                new Label { Text = "Award", Left = 15, Top = 83, Width = 110 }, wageAward,
                openAgeLabel, openAge, loadingLabel, loading,
                classifications, payrollCodeLabel, payrollCode, add, edit, remove,
                ok, cancel
            });
            CancelButton = cancel;

            description.Validating += (s, e) => CommitDescription();
            wageAward.SelectedIndexChanged += (s, e) =>
            {
                if (updating == 0 && presenter != null)
                {
                    presenter.SetWageAward(WageAward);
                }
            };
            openAge.ValueChanged += (s, e) =>
            {
                if (updating == 0 && presenter != null)
                {
                    presenter.SetOpenAge((int)openAge.Value);
                }
            };
            loading.Validating += (s, e) => CommitLoading();
            payrollCode.Validating += (s, e) => CommitPayrollCode();
            classifications.SelectedIndexChanged += (s, e) =>
            {
                CommitPayrollCode();
                codeOwner = Selected;
                payrollCode.Text = codeOwner == null ? string.Empty : codeOwner.PayrollCode ?? string.Empty;
                EnableButtons();
            };
            add.Click += OnAdd;
            edit.Click += (s, e) => EditSelected();
            remove.Click += OnRemove;
            classifications.DoubleClick += (s, e) => { if (edit.Enabled) EditSelected(); };
            ok.Click += (s, e) =>
            {
                if (!CommitDescription() || !CommitLoading() || !CommitPayrollCode())
                {
                    return;
                }

                if (requiresSave)
                {
                    presenter.Save();
                }

                DialogResult = DialogResult.OK;
            };
            cancel.Click += (s, e) =>
            {
                presenter.Cancel();
                DialogResult = DialogResult.Cancel;
            };
            EnableButtons();
        }

        public bool IsAddEnabled
        {
            get { return isAddEnabled; }
            set { isAddEnabled = value; EnableButtons(); }
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set { isEditEnabled = value; EnableButtons(); }
        }

        public bool IsRemoveEnabled
        {
            get { return isRemoveEnabled; }
            set { isRemoveEnabled = value; EnableButtons(); }
        }

        public bool IsClassificationEditingEnabled
        {
            get { return isClassificationEditingEnabled; }
            set { isClassificationEditingEnabled = value; EnableButtons(); }
        }

        public bool IsEmployeeCountVisible
        {
            get { return classifications.Columns[4].Width != 0; }
            set { classifications.Columns[4].Width = value ? 80 : 0; }
        }

        public bool IsOpenAgeVisible
        {
            get { return openAge.Visible; }
            set { openAge.Visible = openAgeLabel.Visible = value; }
        }

        public bool IsRateLoadingPercentageVisible
        {
            get { return loading.Visible; }
            set { loading.Visible = loadingLabel.Visible = value; }
        }

        public bool IsRatePercentageBased
        {
            get { return isRatePercentageBased; }
            set
            {
                isRatePercentageBased = value;
                classifications.Columns[2].Text = value ? "Rate %" : "Rate";
            }
        }

        public bool IsWageAwardEditingEnabled
        {
            get { return wageAward.Enabled; }
            set { wageAward.Enabled = value; }
        }

        public WageRateDerivationMethod DerivationMethod
        {
            get { return derivation; }
            set
            {
                derivation = value;
                derivationMethod.Text = Describe(value);
            }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; description.Tag = value; }
        }

        public string LongDescription
        {
            get { return longDescription.Text; }
            set { longDescription.Text = value; }
        }

        public int OpenAge
        {
            get { return (int)openAge.Value; }
            set
            {
                updating++;
                try
                {
                    openAge.Value = Math.Max(openAge.Minimum, Math.Min(openAge.Maximum, value));
                }
                finally
                {
                    updating--;
                }
            }
        }

        public decimal RateLoadingPercentage
        {
            get
            {
                decimal value;
                return decimal.TryParse(loading.Text, out value) ? value : 0m;
            }
            set { loading.Text = value.ToString("0.00", CultureInfo.CurrentCulture); loading.Tag = loading.Text; }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = value; }
        }

        public WageAward WageAward
        {
            get { return wageAward.SelectedItem as WageAward ?? new WageAward(); }
        }

        public void AttachPresenter(WageCategoryEditorPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void AddWageAward(WageAward wageAward, bool isSelected)
        {
            updating++;
            try
            {
                this.wageAward.Items.Add(wageAward);
                if (isSelected)
                {
                    this.wageAward.SelectedItem = wageAward;
                }
            }
            finally
            {
                updating--;
            }
        }

        public void AddClassification(WageClassification classification, int employeeCount, decimal rate)
        {
            var row = new ListViewItem { Tag = classification };
            row.SubItems.AddRange(new[] { string.Empty, string.Empty, string.Empty, string.Empty });
            Show(row, classification, employeeCount, rate);
            classifications.Items.Add(row);
        }

        public void UpdateClassification(WageClassification classification, int employeeCount, decimal rate)
        {
            var row = Row(classification);
            if (row != null)
            {
                Show(row, classification, employeeCount, rate);
            }
        }

        public void RemoveClassification(WageClassification classification)
        {
            var row = Row(classification);
            if (row != null)
            {
                classifications.Items.Remove(row);
            }
        }

        public void ClearClassifications()
        {
            classifications.Items.Clear();
            codeOwner = null;
            payrollCode.Text = string.Empty;
        }

        public void HideClassifications()
        {
            classifications.Visible = false;
            payrollCodeLabel.Visible = payrollCode.Visible = false;
            add.Visible = edit.Visible = remove.Visible = false;
        }

        public void Clear()
        {
            updating++;
            try
            {
                Description = string.Empty;
                LongDescription = string.Empty;
                DerivationMethod = WageRateDerivationMethod.None;
                wageAward.Items.Clear();
                openAge.Value = 0;
                loading.Text = string.Empty;
                ClearClassifications();
            }
            finally
            {
                updating--;
            }
        }

        public void BeginUpdate()
        {
            updating++;
            classifications.BeginUpdate();
        }

        public void EndUpdate()
        {
            if (updating > 0)
            {
                updating--;
                classifications.EndUpdate();
            }
        }

        public void EditSelected()
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var editor = IoC.Resolve<WageClassificationEditPresenter>())
            {
                Prepare(editor);
                if (editor.Edit(selected, Classifications))
                {
                    presenter.UpdateWageClassification(selected);
                }
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        /// <summary>
        /// The name of a way of deriving rates, as the wage category list shows it.
        /// </summary>
        internal static string Describe(WageRateDerivationMethod method)
        {
            switch (method)
            {
                case WageRateDerivationMethod.Classification: return "Classification";
                case WageRateDerivationMethod.Age: return "Age";
                case WageRateDerivationMethod.Derived: return "Derived Rates";
                default: return string.Empty;
            }
        }

        private WageClassification Selected
        {
            get { return classifications.SelectedItems.Count == 0 ? null : (WageClassification)classifications.SelectedItems[0].Tag; }
        }

        private WageClassification[] Classifications
        {
            get { return classifications.Items.Cast<ListViewItem>().Select(o => (WageClassification)o.Tag).ToArray(); }
        }

        private ListViewItem Row(WageClassification classification)
        {
            return classifications.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == classification);
        }

        private void Show(ListViewItem row, WageClassification classification, int employeeCount, decimal rate)
        {
            row.Text = classification.Category.ToString(CultureInfo.CurrentCulture);
            row.SubItems[1].Text = classification.Description;
            row.SubItems[2].Text = rate.ToString(isRatePercentageBased ? "0.00" : "0.00##", CultureInfo.CurrentCulture);
            row.SubItems[3].Text = classification.PayrollCode;
            row.SubItems[4].Text = IsEmployeeCountVisible ? employeeCount.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        private void EnableButtons()
        {
            bool selected = classifications.SelectedItems.Count != 0;
            add.Enabled = isClassificationEditingEnabled && isAddEnabled;
            edit.Enabled = isClassificationEditingEnabled && isEditEnabled && selected;
            remove.Enabled = isClassificationEditingEnabled && isRemoveEnabled && selected;
            payrollCode.Enabled = isEditEnabled && selected;
            ok.Enabled = isEditEnabled;
        }

        /// <summary>
        /// The classification editor, set for this category: ages from the site's youngest for
        /// age rates, percentages for junior rates.
        /// </summary>
        private void Prepare(WageClassificationEditPresenter editor)
        {
            editor.IsRatePercentBased = presenter.IsRatePercentageBased;
            editor.IsAgedBasedClassification = IsOpenAgeVisible;
        }

        private void OnAdd(object sender, EventArgs e)
        {
            var current = Classifications;
            var classification = new WageClassification
            {
                Category = current.Length == 0 ? (IsOpenAgeVisible ? presenter.MinimumAgeClassification() : 1) : current.Max(o => o.Category) + 1
            };

            using (var editor = IoC.Resolve<WageClassificationEditPresenter>())
            {
                Prepare(editor);
                if (editor.Edit(classification, current))
                {
                    presenter.AddWageClassification(classification);
                }
            }
        }

        private void OnRemove(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            if (presenter.GetClassificationEmployeeCount(selected) != 0)
            {
                MessageBox.Show(this, "Employees have this classification, so it cannot be removed.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (MessageBox.Show(this, "Remove the classification '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                presenter.RemoveWageClassification(selected);
            }
        }

        /// <summary>
        /// Hands a changed description to the presenter; one it refuses is shown with the reason
        /// and put back.
        /// </summary>
        private bool CommitDescription()
        {
            if (presenter == null || description.Text == (string)description.Tag)
            {
                return true;
            }

            string error = presenter.ValidateDescription(description.Text);
            if (error.Length != 0)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                description.Text = (string)description.Tag;
                return false;
            }

            presenter.SetDescription(description.Text);
            return true;
        }

        private bool CommitLoading()
        {
            if (presenter == null || !loading.Visible || loading.Text == (string)loading.Tag)
            {
                return true;
            }

            string error = presenter.ValidateLoadingPercentage(loading.Text);
            if (error.Length != 0)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                loading.Text = (string)loading.Tag;
                return false;
            }

            loading.Tag = loading.Text;
            presenter.SetRateLoadingPercentage(decimal.Parse(loading.Text, CultureInfo.CurrentCulture));
            return true;
        }

        /// <summary>
        /// Gives the classification shown below the list the payroll code typed, when the payroll
        /// product's validator takes it; otherwise shows why and puts the code back.
        /// </summary>
        private bool CommitPayrollCode()
        {
            if (presenter == null || codeOwner == null || payrollCode.Text == (codeOwner.PayrollCode ?? string.Empty))
            {
                return true;
            }

            string error = presenter.ValidatePayrollCode(payrollCode.Text);
            if (error.Length != 0)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                payrollCode.Text = codeOwner.PayrollCode ?? string.Empty;
                return false;
            }

            codeOwner.PayrollCode = payrollCode.Text;
            presenter.UpdateWageClassification(codeOwner);
            return true;
        }
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WageEasy
{
    /// <summary>
    /// WageEasy's pay rates, read from its database, and their import as the classifications of the
    /// WageEasy base wage rate.
    /// </summary>
    public class WageEasyPayRateImportView : Form, IWageEasyPayRateImportView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button import = new Button { Text = "Import", AutoSize = true };
        private WageEasyPayRateImportPresenter presenter;

        public WageEasyPayRateImportView()
        {
            Text = "WageEasy Pay Rates";
            ClientSize = new Size(560, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Key", 100);
            list.Columns.Add("Description", 240);
            list.Columns.Add("Amount", 90, HorizontalAlignment.Right);
            list.Columns.Add("Effective", 100);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, import });
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = close;

            import.Click += OnImport;
        }

        public bool IsResetLinksVisible { get; set; }

        public bool IsEditEnabled
        {
            get { return import.Enabled; }
            set { import.Enabled = value; }
        }

        public void AttachPresenter(WageEasyPayRateImportPresenter presenter)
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

        public void Clear()
        {
            list.Items.Clear();
        }

        public bool DisplayPrompt(string text, string title)
        {
            return MessageBox.Show(this, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void ClearWageEasyPayRates()
        {
            list.Items.Clear();
        }

        public void AddWageEasyPayRate(WageEasyPayRate wageEasyPayRate, bool isSelected)
        {
            var row = new ListViewItem(new[] { wageEasyPayRate.PayRateKey, wageEasyPayRate.Description, wageEasyPayRate.Amount.ToString("N4"), wageEasyPayRate.EffectiveDate.ToShortDateString() })
            {
                Tag = wageEasyPayRate,
                Selected = isSelected,
            };
            list.Items.Add(row);
        }

        public void SelectWageEasyPayRate(string payRateKey)
        {
            foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Where(o => ((WageEasyPayRate)o.Tag).PayRateKey == payRateKey))
            {
                row.Selected = true;
                row.EnsureVisible();
            }
        }

        private void OnImport(object sender, EventArgs e)
        {
            if (presenter.ImportPayRates())
            {
                MessageBox.Show(this, "The pay rates are imported as the classifications of the WageEasy base rates.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, "The WageEasy base wage rate could not be made.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}

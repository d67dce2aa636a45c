using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeEntitlements
{
    /// <summary>
    /// The payroll product's pay entitlement codes that an employee's entitlement may be overridden
    /// with: the list, and a code added, changed or removed; the product checks each code.
    /// </summary>
    public class EmployeeEntitlementView : Form, IEmployeeEntitlementView
    {
        private readonly ListBox entitlements = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox code = new TextBox { Left = 60, Top = 8, Width = 150 };
        private readonly Button add = new Button { Text = "Add" };
        private readonly Button edit = new Button { Text = "Change" };
        private readonly Button delete = new Button { Text = "Delete" };
        private EmployeeEntitlementPresenter presenter;
        private bool isEditEnabled = true;
        private bool isDeleteEnabled = true;

        public EmployeeEntitlementView()
        {
            Text = "Pay Entitlements";
            ClientSize = new Size(420, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var codePanel = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            codePanel.Controls.AddRange(new Control[] { new Label { Text = "Code", Left = 12, Top = 11, Width = 45 }, code });
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, edit, add });
            Controls.Add(entitlements);
            Controls.Add(codePanel);
            Controls.Add(buttons);
            CancelButton = close;

            entitlements.SelectedIndexChanged += (s, e) =>
            {
                if (Selected != null)
                {
                    code.Text = Selected.EntitlementCode;
                }

                EnableButtons();
            };
            add.Click += (s, e) => Run(() =>
            {
                if (IsValid())
                {
                    presenter.AddPayEntitlement(code.Text);
                }
            });
            edit.Click += (s, e) => Run(() =>
            {
                if (Selected != null && IsValid())
                {
                    presenter.UpdatePayEntitlement(Selected, code.Text);
                }
            });
            delete.Click += (s, e) => Run(() =>
            {
                if (Selected != null && MessageBox.Show(this, "Delete the pay entitlement '" + Selected.EntitlementCode + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    presenter.Delete(Selected);
                }
            });
            EnableButtons();
        }

        public bool IsDeleteEnabled
        {
            get { return isDeleteEnabled; }
            set { isDeleteEnabled = value; EnableButtons(); }
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set { isEditEnabled = value; EnableButtons(); }
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public void AttachPresenter(EmployeeEntitlementPresenter presenter)
        {
            this.presenter = presenter;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void Clear()
        {
            entitlements.Items.Clear();
        }

        public void AddEntitlement(PayEntitlement entitlement)
        {
            entitlements.Items.Add(entitlement);
        }

        public void UpdateEntitlement(PayEntitlement entitlement)
        {
            int index = entitlements.Items.IndexOf(entitlement);
            if (index >= 0)
            {
                entitlements.Items[index] = entitlement;
            }
        }

        public void Remove(PayEntitlement entitlement)
        {
            entitlements.Items.Remove(entitlement);
            code.Text = string.Empty;
        }

        private PayEntitlement Selected
        {
            get { return entitlements.SelectedItem as PayEntitlement; }
        }

        private void EnableButtons()
        {
            edit.Enabled = isEditEnabled && Selected != null;
            delete.Enabled = isDeleteEnabled && Selected != null;
        }

        /// <summary>
        /// Whether the payroll product takes the code typed; its reason shown when not.
        /// </summary>
        private bool IsValid()
        {
            string error = presenter.ValidateEntitlementCode(code.Text);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (AccessDeniedException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}

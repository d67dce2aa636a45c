using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.MyobPowerPay
{
    /// <summary>
    /// The import of a MYOB PowerPay pay file as the pay of its weeks; a department code or item
    /// code that the file names and the program does not know yet is asked for as it comes.
    /// </summary>
    public class MyobPowerPayImportView : Form, IMyobPowerPayImportView
    {
        private readonly TextBox fileName = new TextBox { Width = 300 };
        private MyobPowerPayImportPresenter presenter;

        public MyobPowerPayImportView()
        {
            Text = "MYOB PowerPay Import";
            ClientSize = new Size(460, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var browse = new Button { Text = "Browse...", AutoSize = true };
            var fields = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            fields.Controls.AddRange(new Control[] { new Label { Text = "Pay file", AutoSize = true, Anchor = AnchorStyles.Left }, fileName, browse });

            var import = new Button { Text = "Import" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, import });
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = close;

            browse.Click += OnBrowse;
            import.Click += (s, e) => presenter.Import(fileName.Text);
        }

        public void AttachPresenter(MyobPowerPayImportPresenter presenter)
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

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// The area that the department code stands for, chosen among the group's areas; none when
        /// the choice is cancelled.
        /// </summary>
        public Area PromptForDepartment(string importCode)
        {
            using (var select = IoC.Resolve<AreaTreeSelectPresenter>())
            {
                select.Title = "Department of the PowerPay code " + importCode;
                return select.Search(Guid.Empty, AreaType.Department);
            }
        }

        /// <summary>
        /// The item codes editor with a new item code of the code, to be completed and saved.
        /// </summary>
        public void NewItemCode(string importCode)
        {
            using (var editor = IoC.Resolve<ItemCodeItemEditorPresenter>())
            {
                editor.Display(importCode);
            }
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "PowerPay pay files (*.txt)|*.txt|All files (*.*)|*.*", FileName = fileName.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    fileName.Text = dialog.FileName;
                }
            }
        }
    }
}

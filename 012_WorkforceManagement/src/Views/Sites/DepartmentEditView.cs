using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Sites
{
    /// <summary>
    /// The name of one department, new or existing; a name that another area of the site has is
    /// refused.
    /// </summary>
    public class DepartmentEditView : Form, IDepartmentEditView
    {
        private readonly TextBox description = new TextBox { Left = 100, Top = 15, Width = 260, MaxLength = 50 };
        private readonly Button ok = new Button { Text = "OK", Left = 205, Top = 52, Width = 75 };
        private DepartmentEditPresenter presenter;

        public DepartmentEditView()
        {
            Text = "Department";
            ClientSize = new Size(380, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var cancel = new Button { Text = "Cancel", Left = 285, Top = 52, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Description", Left = 15, Top = 18, Width = 80 }, description,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += OnOk;
        }

        public bool IsEditEnabled
        {
            get { return ok.Enabled; }
            set { ok.Enabled = value; description.ReadOnly = !value; }
        }

        public void AttachPresenter(DepartmentEditPresenter presenter)
        {
            this.presenter = presenter;
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (presenter != null && presenter.IsExistingArea())
            {
                MessageBox.Show(this, "An area named '" + description.Text + "' already exists in this site.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult = DialogResult.OK;
        }
    }
}

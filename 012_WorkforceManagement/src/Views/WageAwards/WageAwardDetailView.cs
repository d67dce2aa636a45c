using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.WageAwards
{
    /// <summary>
    /// The description of one wage award, new or existing.
    /// </summary>
    public class WageAwardDetailView : Form, IWageAwardDetailView
    {
        private readonly TextBox description = new TextBox { Left = 100, Top = 15, Width = 260 };

        public WageAwardDetailView()
        {
            Text = "Wage Award";
            ClientSize = new Size(380, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var ok = new Button { Text = "OK", Left = 205, Top = 52, Width = 75, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Left = 285, Top = 52, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Description", Left = 15, Top = 18, Width = 80 }, description,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public Guid Id { get; set; }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.Visas
{
    /// <summary>
    /// One work visa: its description, the months after starting that it runs out (0 for never)
    /// and the most hours a week its holder may work (0 for no limit).
    /// </summary>
    public class VisaEditorItemView : Form, IVisaEditorItemView
    {
        private readonly TextBox description = new TextBox { Left = 170, Top = 15, Width = 220 };
        private readonly NumericUpDown expiryMonths = new NumberBox { Left = 170, Top = 50, Width = 80, Maximum = 1200 };
        private readonly NumericUpDown maximumHours = new NumberBox { Left = 170, Top = 85, Width = 80, Maximum = 168 };
        private EmployeeVisa visa;

        public VisaEditorItemView()
        {
            Text = "Visa";
            ClientSize = new Size(410, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var ok = new Button { Text = "OK", Left = 235, Top = 122, Width = 75, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Left = 315, Top = 122, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Description", Left = 15, Top = 18, Width = 150 }, description,
                new Label { Text = "Expires after (months)", Left = 15, Top = 53, Width = 150 }, expiryMonths,
                new Label { Text = "Most hours a week", Left = 15, Top = 88, Width = 150 }, maximumHours,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public EmployeeVisa Visa
        {
            get { return visa; }
        }

        public bool Edit(EmployeeVisa visa)
        {
            this.visa = visa;
            description.Text = visa.Description;
            expiryMonths.Value = visa.ExpiryMonths;
            maximumHours.Value = visa.MaximumHoursPerWeek;

            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            visa.Description = description.Text;
            visa.ExpiryMonths = (int)expiryMonths.Value;
            visa.MaximumHoursPerWeek = (int)maximumHours.Value;
            return true;
        }
    }
}

using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.Reports
{
    /// <summary>
    /// A report's title and its comments.
    /// </summary>
    public class ReportInfoView : Form, IReportInfoView
    {
        private readonly Label label = new Label { Dock = DockStyle.Top, Height = 30, Padding = new Padding(8), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly TextBox description = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public ReportInfoView()
        {
            Text = "Report Information";
            ClientSize = new Size(420, 260);
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(close);
            Controls.Add(description);
            Controls.Add(label);
            Controls.Add(buttons);
            CancelButton = close;
        }

        public void SetLabel(string label)
        {
            this.label.Text = label;
        }

        public void SetDescription(string description)
        {
            this.description.Text = description;
        }

        public void Display()
        {
            ShowDialog();
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.Rosters
{
    /// <summary>
    /// The warnings of a roster run (activating, completing or costing rosters): whom and which
    /// date each concerns, and what it says.
    /// </summary>
    public class RosterWarningsView : Form, IRosterWarningsView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };

        public RosterWarningsView()
        {
            Text = "Roster Warnings";
            ClientSize = new Size(760, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Employee", 160);
            list.Columns.Add("Date", 90);
            list.Columns.Add("Warning", 490);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(ok);
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = ok;
        }

        public void AddWarning(PayrollWarning warning)
        {
            var row = new ListViewItem(warning.Employee) { Tag = warning };
            row.SubItems.Add(warning.Date == DateTime.MinValue ? string.Empty : warning.Date.ToShortDateString());
            row.SubItems.Add(warning.Message);
            list.Items.Add(row);
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }
    }
}

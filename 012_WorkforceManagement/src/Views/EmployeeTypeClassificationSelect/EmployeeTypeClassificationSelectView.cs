using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeTypeClassificationSelect
{
    /// <summary>
    /// Picks one of an employee's classifications (employee type and wage classification); the
    /// row chosen becomes the presenter's selected classification.
    /// </summary>
    public class EmployeeTypeClassificationSelectView : Form, IEmployeeTypeClassificationSelectView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private EmployeeTypeClassificationSelectPresenter presenter;

        public EmployeeTypeClassificationSelectView()
        {
            Text = "Select Employee Type Classification";
            ClientSize = new Size(460, 300);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Employee type", 200);
            list.Columns.Add("Wage classification", 160);
            list.Columns.Add("Default", 60);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            list.SelectedIndexChanged += (s, e) =>
            {
                if (presenter != null && list.SelectedItems.Count != 0)
                {
                    presenter.SelectedClassification = (EmployeeTypeClassification)list.SelectedItems[0].Tag;
                }
            };
            list.DoubleClick += (s, e) => { if (list.SelectedItems.Count != 0) DialogResult = DialogResult.OK; };
        }

        public void AddClassification(EmployeeTypeClassification classification)
        {
            var row = new ListViewItem(classification.EmployeeType.Description) { Tag = classification };
            row.SubItems.Add(classification.WageClassification.Description);
            row.SubItems.Add(classification.IsFirst ? "Yes" : string.Empty);
            list.Items.Add(row);
        }

        public void AttachPresenter(EmployeeTypeClassificationSelectPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            ListViewItem selected = list.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == presenter.SelectedClassification);
            if (selected != null)
            {
                selected.Selected = true;
            }

            return ShowDialog() == DialogResult.OK;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.PayrollSundries
{
    /// <summary>
    /// The sundries of a roster: the sundry allowances of its shifts and the pay of its leave, of
    /// the day shown or of the whole roster; a sundry is removed from its shift.
    /// </summary>
    public class PayrollSundriesView : Form, IPayrollSundriesView
    {
        private readonly ListView sundries = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly CheckBox displayAll = new CheckBox { Text = "Whole roster", Width = 110 };
        private readonly Button remove = new Button { Text = "Remove", Enabled = false };
        private readonly List<PayrollActivity> activities = new List<PayrollActivity>();
        private PayrollSundriesPresenter presenter;

        public PayrollSundriesView()
        {
            Text = "Roster Sundries";
            ClientSize = new Size(640, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            sundries.Columns.Add("Employee", 160);
            sundries.Columns.Add("Date", 90);
            sundries.Columns.Add("Sundry", 190);
            sundries.Columns.Add("Units", 60, HorizontalAlignment.Right);
            sundries.Columns.Add("Rate", 60, HorizontalAlignment.Right);
            sundries.Columns.Add("Amount", 70, HorizontalAlignment.Right);

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, remove, displayAll });
            Controls.Add(sundries);
            Controls.Add(buttons);
            CancelButton = close;

            sundries.SelectedIndexChanged += (s, e) => remove.Enabled = presenter != null && presenter.CanDelete(Selected);
            displayAll.CheckedChanged += (s, e) => presenter.DisplayAll = displayAll.Checked;
            remove.Click += (s, e) => presenter.Delete(Selected);
        }

        private PayrollActivity Selected
        {
            get { return sundries.SelectedItems.Count == 0 ? null : (PayrollActivity)sundries.SelectedItems[0].Tag; }
        }

        public void AttachPresenter(PayrollSundriesPresenter presenter)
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

        public void SetTitle(string description)
        {
            Text = description;
        }

        public void BeginUpdate()
        {
            sundries.BeginUpdate();
        }

        public void EndUpdate()
        {
            sundries.EndUpdate();
        }

        public void Clear()
        {
            activities.Clear();
            sundries.Items.Clear();
        }

        public void AddPayrollSundry(PayrollActivity sundry)
        {
            activities.Add(sundry);
            if (presenter == null || presenter.IsVisible(sundry))
            {
                sundries.Items.Add(Row(sundry));
            }
        }

        public void Filter()
        {
            sundries.BeginUpdate();
            try
            {
                sundries.Items.Clear();
                foreach (PayrollActivity activity in activities.Where(o => presenter == null || presenter.IsVisible(o)))
                {
                    sundries.Items.Add(Row(activity));
                }
            }
            finally
            {
                sundries.EndUpdate();
            }
        }

        public void Remove(PayrollActivity activity)
        {
            activities.Remove(activity);
            ListViewItem row = sundries.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == activity);
            if (row != null)
            {
                sundries.Items.Remove(row);
            }
        }

        public bool DisplayPrompt(string caption, string title)
        {
            return MessageBox.Show(this, caption, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private static ListViewItem Row(PayrollActivity activity)
        {
            var row = new ListViewItem(string.Format("{0}, {1}", activity.Employee.LastName, activity.Employee.FirstName)) { Tag = activity };
            row.SubItems.Add(activity.ApplicableFrom.ToString("ddd dd/MM/yy", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.Description);
            row.SubItems.Add(activity.PayItemUnits.ToString("0.00", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.PayItemRate.ToString("0.00", CultureInfo.CurrentCulture));
            row.SubItems.Add(activity.PayItemAmount.ToString("0.00", CultureInfo.CurrentCulture));
            return row;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeMessages
{
    /// <summary>
    /// The messages sent to employees (or the drafts), of the logged-in user or, for an
    /// administrator, of the user chosen; the selected message's recipients with what each made of it.
    /// New, Edit and Forward open the message editor; Retract takes a sent message back.
    /// </summary>
    public class SentMessageListView : Form, ISentMessageListView
    {
        private readonly ComboBox user = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private readonly Label userLabel = new Label { Text = "User", AutoSize = true, Margin = new Padding(0, 6, 4, 0) };
        private readonly RadioButton sent = new RadioButton { Text = "Sent", AutoSize = true, Checked = true, Margin = new Padding(12, 4, 0, 0) };
        private readonly RadioButton drafts = new RadioButton { Text = "Drafts", AutoSize = true, Margin = new Padding(6, 4, 0, 0) };
        private readonly ListView messageList = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly ListView recipientList = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Bottom, Height = 140 };
        private readonly Button add = new Button { Text = "New..." };
        private readonly Button edit = new Button { Text = "Edit..." };
        private readonly Button forward = new Button { Text = "Forward..." };
        private readonly Button retract = new Button { Text = "Retract" };
        private readonly Button delete = new Button { Text = "Delete" };
        private readonly List<EmployeeMessage> messages = new List<EmployeeMessage>();
        private SentMessageListPresenter presenter;

        public SentMessageListView()
        {
            Text = "Employee Messages";
            ClientSize = new Size(820, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            messageList.Columns.Add("Subject", 220);
            messageList.Columns.Add("Show from", 120);
            messageList.Columns.Add("Expires", 120);
            messageList.Columns.Add("Kind", 90);
            messageList.Columns.Add("Importance", 80);
            messageList.Columns.Add("Status", 80);
            messageList.Columns.Add("From", 90);
            recipientList.Columns.Add("Recipient", 220);
            recipientList.Columns.Add("Answer", 100);
            recipientList.Columns.Add("Last action", 130);

            var filters = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(6, 6, 6, 0) };
            filters.Controls.AddRange(new Control[] { userLabel, user, sent, drafts });

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, delete, retract, forward, edit, add });
            Controls.Add(messageList);
            Controls.Add(recipientList);
            Controls.Add(filters);
            Controls.Add(buttons);
            CancelButton = close;

            user.SelectionChangeCommitted += (s, e) => Filter();
            sent.CheckedChanged += (s, e) => { if (presenter != null) Filter(); };
            messageList.SelectedIndexChanged += (s, e) =>
            {
                recipientList.Items.Clear();
                if (Selected != null)
                {
                    presenter.SelectMessage(Selected);
                }
            };
            add.Click += (s, e) => presenter.NewMessage();
            edit.Click += (s, e) => { if (Selected != null) presenter.EditMessage(Selected); };
            messageList.DoubleClick += (s, e) => { if (Selected != null && edit.Enabled) presenter.EditMessage(Selected); };
            forward.Click += (s, e) => { if (Selected != null) presenter.ForwardMessage(Selected); };
            retract.Click += (s, e) =>
            {
                if (Selected != null && MessageBox.Show(this, "Retract the message '" + Selected.Subject + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    presenter.RetractMessage(Selected);
                }
            };
            delete.Click += (s, e) =>
            {
                if (Selected != null && MessageBox.Show(this, "Delete the message '" + Selected.Subject + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    presenter.DeleteMessage(Selected);
                }
            };
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool IsEditEnabled
        {
            get { return edit.Enabled; }
            set
            {
                edit.Enabled = value;
                forward.Enabled = value;
                delete.Enabled = value;
            }
        }

        public bool IsRetractEnabled
        {
            get { return retract.Enabled; }
            set { retract.Enabled = value; }
        }

        public bool Administrator { get; set; }

        public bool IsDisplayingSentMessages
        {
            get { return sent.Checked; }
            set
            {
                sent.Checked = value;
                drafts.Checked = !value;
            }
        }

        public bool IsUserSelectionVisible
        {
            get { return user.Visible; }
            set
            {
                user.Visible = value;
                userLabel.Visible = value;
            }
        }

        /// <summary>
        /// The user whose messages are shown; none where the user is not in the list.
        /// </summary>
        public SecurityUser CurrentUser
        {
            get { return user.SelectedItem as SecurityUser; }
            set { user.SelectedItem = value == null ? null : user.Items.Cast<SecurityUser>().FirstOrDefault(o => o.Id == value.Id); }
        }

        public void AttachPresenter(SentMessageListPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void BeginUpdate()
        {
            messageList.BeginUpdate();
        }

        public void EndUpdate()
        {
            messageList.EndUpdate();
        }

        public void AddSecurityUser(SecurityUser user)
        {
            this.user.Items.Add(user);
        }

        public void AddMessage(EmployeeMessage message)
        {
            messages.Add(message);
        }

        public void ClearMessageList()
        {
            messages.Clear();
            messageList.Items.Clear();
            recipientList.Items.Clear();
        }

        /// <summary>
        /// Lists the messages that the user, sent or drafts, calls for.
        /// </summary>
        public void Filter()
        {
            messageList.Items.Clear();
            recipientList.Items.Clear();
            foreach (EmployeeMessage message in messages.Where(o => presenter.IsVisible(o)))
            {
                var row = new ListViewItem(message.Subject) { Tag = message };
                row.SubItems.Add(Date(message.MessageDate));
                row.SubItems.Add(Date(message.MessageExpiry));
                row.SubItems.Add(message.MessageType.ToString());
                row.SubItems.Add(message.Importance.ToString());
                row.SubItems.Add(message.SentStatus.ToString());
                row.SubItems.Add(message.Sender.UserName);
                messageList.Items.Add(row);
            }
        }

        public void SetRecipientList(IEnumerable<EmployeeMessageRecipient> recipients)
        {
            recipientList.Items.Clear();
            foreach (EmployeeMessageRecipient recipient in recipients.Where(o => o != null))
            {
                var row = new ListViewItem(recipient.Description);
                row.SubItems.Add(recipient.Status.ToString());
                row.SubItems.Add(Date(recipient.LastActionDate));
                recipientList.Items.Add(row);
            }
        }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private EmployeeMessage Selected
        {
            get { return messageList.SelectedItems.Count == 0 ? null : (EmployeeMessage)messageList.SelectedItems[0].Tag; }
        }

        private static string Date(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString("g", CultureInfo.CurrentCulture);
        }
    }
}

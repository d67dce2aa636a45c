using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeMessages
{
    /// <summary>
    /// A message to employees (on the point of sale's screens): its subject, text, kind, importance,
    /// when it is shown and until when, and its recipients (employees, or the employees of an
    /// employee type or area, picked with Add...); Send sends it, Save Draft keeps it unsent.
    /// </summary>
    public class EmployeeMessageView : Form, IEmployeeMessageView
    {
        private readonly TextBox subject = new TextBox { Width = 420 };
        private readonly TextBox message = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, Width = 420, Height = 120 };
        private readonly ComboBox messageType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private readonly ComboBox importance = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private readonly DateTimePicker messageDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm", Width = 150 };
        private readonly DateTimePicker messageExpiry = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm", Width = 150, ShowCheckBox = true, Checked = false };
        private readonly ListView recipients = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = true, Width = 420, Height = 120 };
        private EmployeeMessagePresenter presenter;
        private DateTime date;
        private bool updating;

        public EmployeeMessageView()
        {
            Text = "Employee Message";
            ClientSize = new Size(640, 470);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            foreach (EmployeeMessageType type in new[] { EmployeeMessageType.Standard, EmployeeMessageType.YesNo, EmployeeMessageType.YesNoMaybe, EmployeeMessageType.AcceptReject })
            {
                messageType.Items.Add(type);
            }

            foreach (EmployeeMessageImportance level in new[] { EmployeeMessageImportance.Low, EmployeeMessageImportance.Medium, EmployeeMessageImportance.High, EmployeeMessageImportance.Critical })
            {
                importance.Items.Add(level);
            }

            recipients.Columns.Add("Recipient", 260);
            recipients.Columns.Add("Type", 130);

            var add = new Button { Text = "Add...", Width = 75 };
            var remove = new Button { Text = "Remove", Width = 75 };
            var recipientButtons = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Margin = new Padding(0) };
            recipientButtons.Controls.AddRange(new Control[] { add, remove });

            var fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(6) };
            AddRow(fields, "Subject", subject);
            AddRow(fields, "Message", message);
            AddRow(fields, "Kind", messageType);
            AddRow(fields, "Importance", importance);
            AddRow(fields, "Show from", messageDate);
            AddRow(fields, "Expires", messageExpiry);
            AddRow(fields, "Recipients", recipients);
            fields.Controls.Add(recipientButtons, 2, fields.RowCount - 1);

            var send = new Button { Text = "Send" };
            var draft = new Button { Text = "Save Draft", Width = 85 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, send, draft });
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = cancel;

            messageType.SelectionChangeCommitted += (s, e) => presenter.ChangeMessageType((EmployeeMessageType)messageType.SelectedItem);
            importance.SelectionChangeCommitted += (s, e) => presenter.ChangeImportance((EmployeeMessageImportance)importance.SelectedItem);
            messageDate.ValueChanged += (s, e) => { if (!updating) presenter.ChangeMessageDate(messageDate.Value); };
            messageExpiry.ValueChanged += (s, e) => { if (!updating) presenter.ChangeMessageExpiry(MessageExpiry); };
            add.Click += (s, e) => presenter.AddRecipients();
            remove.Click += (s, e) =>
            {
                foreach (ListViewItem item in recipients.SelectedItems.Cast<ListViewItem>().ToList())
                {
                    recipients.Items.Remove(item);
                }
            };
            send.Click += (s, e) => { if (presenter.SendMessage()) DialogResult = DialogResult.OK; };
            draft.Click += (s, e) => { if (presenter.SaveDraft()) DialogResult = DialogResult.OK; };
        }

        private static void AddRow(TableLayoutPanel table, string caption, Control control)
        {
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Margin = new Padding(3, 6, 3, 0) }, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount);
            table.RowCount++;
        }

        public string Subject
        {
            get { return subject.Text; }
            set { subject.Text = value; }
        }

        public string Message
        {
            get { return message.Text; }
            set { message.Text = value; }
        }

        public EmployeeMessageType MessageType
        {
            get { return messageType.SelectedItem == null ? EmployeeMessageType.Standard : (EmployeeMessageType)messageType.SelectedItem; }
            set { messageType.SelectedItem = value; }
        }

        public EmployeeMessageImportance Importance
        {
            get { return importance.SelectedItem == null ? EmployeeMessageImportance.Low : (EmployeeMessageImportance)importance.SelectedItem; }
            set { importance.SelectedItem = value; }
        }

        /// <summary>
        /// When the message is shown; one not yet set shows as now.
        /// </summary>
        public DateTime MessageDate
        {
            get { return date; }
            set
            {
                date = value;
                updating = true;
                try
                {
                    messageDate.Value = value < messageDate.MinDate ? DateTime.Now : value;
                }
                finally
                {
                    updating = false;
                }
            }
        }

        /// <summary>
        /// Until when the message is shown; none (DateTime.MinValue) while Expires is not ticked.
        /// </summary>
        public DateTime MessageExpiry
        {
            get { return messageExpiry.Checked ? messageExpiry.Value : DateTime.MinValue; }
            set
            {
                updating = true;
                try
                {
                    messageExpiry.Checked = value >= messageExpiry.MinDate;
                    if (messageExpiry.Checked)
                    {
                        messageExpiry.Value = value;
                    }
                }
                finally
                {
                    updating = false;
                }
            }
        }

        public ReadOnlyCollection<EmployeeMessageRecipient> Recipients
        {
            get { return new ReadOnlyCollection<EmployeeMessageRecipient>(recipients.Items.Cast<ListViewItem>().Select(o => (EmployeeMessageRecipient)o.Tag).ToList()); }
        }

        public void AttachPresenter(EmployeeMessagePresenter presenter)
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

        public void Clear()
        {
            Subject = string.Empty;
            Message = string.Empty;
            MessageExpiry = DateTime.MinValue;
            recipients.Items.Clear();
        }

        /// <summary>
        /// Adds a recipient, unless it is listed already.
        /// </summary>
        public void AddRecipient(EmployeeMessageRecipient recipient)
        {
            if (!Recipients.Any(o => o.Id == recipient.Id))
            {
                recipients.Items.Add(new ListViewItem(new[] { recipient.Description, Describe(recipient.RecipientType) }) { Tag = recipient });
            }
        }

        public void InitialiseRecipientList(IEnumerable<EmployeeMessageRecipient> recipients)
        {
            this.recipients.Items.Clear();
            foreach (EmployeeMessageRecipient recipient in recipients)
            {
                AddRecipient(recipient);
            }
        }

        public void DisplayError(string message)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string Describe(RecipientMessageType type)
        {
            switch (type)
            {
                case RecipientMessageType.EmployeeType:
                    return "Employee type";
                case RecipientMessageType.Area:
                    return "Area";
                default:
                    return "Employee";
            }
        }
    }
}

/*
 * Edits and sends an employee message through a view. Display binds the message, stamps it with
 * the configured group id, copies its fields into the view and shows it, while the Change methods
 * keep message and view in step. SaveDraft and SendMessage first run ValidateMessage, which copies
 * subject, body and recipients from the view into the message and normalises its dates. They then
 * mark the message with the current security user and call Commit, which expands employee-type and
 * area recipients into individual employees the user reports on before saving. AddRecipients opens
 * a database-backed picker whose choices are added to the view.
 */
using System;
using System.Linq;
using RENDALOR.Configuration;
using RENDALOR.Select;
using RENDALOR.Security;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class EmployeeMessagePresenter : IDisposable
    {
		private static readonly ILog log = LogManager.GetLogger(typeof(EmployeeMessagePresenter));

		private IEmployeeMessageManager m_messagesManager;
		private IEmployeeMessageView m_view;
		private EmployeeMessage m_message;
		private SecurityUser m_user;
		private Guid m_groupId;
		private SecurityManager m_securityManager;
		
		public EmployeeMessagePresenter(IEmployeeMessageView view, IEmployeeMessageManager messagesManager, SecurityManager securityManager)
		{
			if (view == null) throw new ArgumentNullException("view");
			if (messagesManager == null) throw new ArgumentNullException("messagesManager");

			m_view = view;
			m_messagesManager = messagesManager;
			// The current security user and the group id are captured once here and used later for
			// drafting, sending, the picker query and recipient filtering.
			m_user = IoC.Resolve<SecurityUser>();
			IConfiguration configuration = IoC.Resolve<IConfiguration>();
			m_groupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
			m_securityManager = securityManager;
			// When this setting is on, AddRecipients restricts the picker to rows with a RemoteId
			// or a non-zero RecipientType; it defaults to false when unset.
			mIsSolvevioIntegrated = configuration.GetValue<bool>(SiteSettingConfigSwitches.GarlaZaMessageIntegration, false);
        }

		#region Properties
		public EmployeeMessage Message
		{
			get { return m_message; }
		}
		#endregion

		/// <summary>
		/// The Change methods need Display to have bound a message first, since m_message is null
		/// until then; ChangeImportance updates only the message, the others also push the value
		/// back to the view.
		/// </summary>
		public void ChangeImportance(EmployeeMessageImportance importance)
		{
			m_message.Importance = importance;
		}
		public void ChangeMessageType(EmployeeMessageType type)
		{
			m_message.MessageType = type;
			m_view.MessageType = type;
		}

		public void ChangeMessageDate(DateTime messageDate)
		{
			m_message.MessageDate = messageDate;
			m_view.MessageDate = messageDate;
		}

		public void ChangeMessageExpiry(DateTime messageExpiry)
		{
			m_message.MessageExpiry = messageExpiry;
			m_view.MessageExpiry = messageExpiry;
		}
		/// <summary>
		/// Drafts need only a subject and body; unlike SendMessage they may be saved with no
		/// recipients.
		/// </summary>
		public bool SaveDraft()
		{
			if (ValidateMessage())
			{
				m_message.Draft(m_user);

				Commit();

				return true;
			}
			return false;
		}

		private bool mIsSolvevioIntegrated;

		public bool SendMessage()
		{
			if (ValidateMessage())
			{
				// These are the recipients ValidateMessage just copied from the view, so an empty
				// list in the view blocks sending with an error.
				if (m_message.Recipients.Any())
				{
					m_message.Send(m_user);

					Commit();

					return true;
				}
				else m_view.DisplayError("Please select some employee(s) to receive the message before attempting to send it.");
			}

			return false;
		}

		public bool Display(EmployeeMessage message)
		{
			m_view.AttachPresenter(this);
			try
			{
				this.m_message = message;
				// The group id is overwritten on every display, so the message is saved under the
				// configured group.
				m_message.GroupId = m_groupId;

				InitialiseView();

				return m_view.Display();
			}
			finally
			{
				// Detaches even if InitialiseView or the view throws.
				m_view.DetachPresenter();
			}
		}

		public void AddRecipients()
		{
			RENDALOR.Database.Core.BaseDBManager manager = new RENDALOR.Database.Core.BaseDBManager();

            // Builds a multi-select picker over vSelectUserMessageRecipients with four fields: Id
            // and RecipientType are hidden, Description and TypeDescription are shown, and every
            // field is searched.
            RENDALORSelect hsmEmployee = new RENDALORSelect();
            hsmEmployee.Connection = manager.GetConnection();
            hsmEmployee.Caption = "Select Recipient to Receive the Message";
            hsmEmployee.Description = "Recipients";
            hsmEmployee.AllowMultiSelect = true;
            hsmEmployee.PrimaryTable = "vSelectUserMessageRecipients";
            hsmEmployee.SearchAllFields = true;

            SQLFilterField ID = new SQLFilterField();
            ID.Id = 0;
            ID.Description = "ID";
            ID.IsDefaultField = true;
            ID.FieldType = System.Data.DbType.Guid;
            ID.DbField = "Id";
            ID.DbTable = "vSelectUserMessageRecipients";
            ID.Visible = false;

            hsmEmployee.Fields.Add(ID);

            SQLFilterField DESCRIPTION = new SQLFilterField();
            DESCRIPTION.Id = 1;
            DESCRIPTION.Description = "Description";
            DESCRIPTION.MinimumFixedLength = 10;
            DESCRIPTION.FixedLength = 30;
            DESCRIPTION.FieldType = System.Data.DbType.String;
            DESCRIPTION.DbField = "Description";
            DESCRIPTION.DbTable = "vSelectUserMessageRecipients";
            DESCRIPTION.Visible = true;

            hsmEmployee.Fields.Add(DESCRIPTION);

            SQLFilterField TYPE = new SQLFilterField();
            TYPE.Id = 2;
            TYPE.Description = "Type";
            TYPE.MinimumFixedLength = 10;
            TYPE.FixedLength = 30;
            TYPE.FieldType = System.Data.DbType.Int32;
            TYPE.DbField = "RecipientType";
            TYPE.DbTable = "vSelectUserMessageRecipients";
            TYPE.Visible = false;

            hsmEmployee.Fields.Add(TYPE);

            SQLFilterField TYPEDESCRIPTION = new SQLFilterField();
            TYPEDESCRIPTION.Id = 3;
            TYPEDESCRIPTION.Description = "TypeDescription";
            TYPEDESCRIPTION.MinimumFixedLength = 10;
            TYPEDESCRIPTION.FixedLength = 30;
            TYPEDESCRIPTION.FieldType = System.Data.DbType.String;
            TYPEDESCRIPTION.DbField = "TypeDescription";
            TYPEDESCRIPTION.DbTable = "vSelectUserMessageRecipients";
            TYPEDESCRIPTION.Visible = true;

            hsmEmployee.Fields.Add(TYPEDESCRIPTION);

            // Each clause below admits any row whose RecipientType is non-zero; rows with
            // RecipientType 0 are admitted only when in the configured group and listed by
            // ReportEmployeeList for the current user token.
            if(mIsSolvevioIntegrated)
                    hsmEmployee.WhereClause.Add("(RemoteId IS NOT NULL OR RecipientType <> 0)");
            
            hsmEmployee.WhereClause.Add("(RecipientType <> 0) OR (RecipientType = 0 AND GroupID='" + m_groupId + "')");
            hsmEmployee.WhereClause.Add("(RecipientType <> 0) OR (RecipientType = 0 AND Id IN (SELECT EmployeeId FROM dbo.ReportEmployeeList('" + m_securityManager.UserToken.Id.ToString() + "')))");

            hsmEmployee.SortDescending = false;
            hsmEmployee.Sort(2);

            RENDALORSelectPresenter presenter = IoC.Resolve<RENDALORSelectPresenter>();
            presenter.AttachModel(hsmEmployee);

            // Nothing is added when the picker is cancelled or closed with no selection.
            if (presenter.Display())
            {
                if (hsmEmployee.SelectedRecords.Count > 0)
                {
					IEmployeeManager employeeManager = IoC.Resolve<IEmployeeManager>();

                    foreach (SQLFilterResult filterResult in hsmEmployee.SelectedRecords)
                    {
                        var o = new EmployeeMessageRecipient();
                        // Each chosen row becomes a recipient carrying its Id, Description and
                        // numeric RecipientType cast to RecipientMessageType; recipients already
                        // in the view are not filtered out here.
                        o.Id = new Guid(filterResult.FieldByName("Id").ToString());
                        o.Description = filterResult.FieldByName("Description").Value.ToString();
                        o.RecipientType = (RecipientMessageType)Convert.ToInt32(filterResult.FieldByName("RecipientType").Value);

                        m_view.AddRecipient(o);
                    }
                }
            }
        }

		/// <summary>
		/// Besides checking, this writes into the message: it replaces the recipients with the
		/// view's list, stores the trimmed subject and body and adjusts the dates, so it needs a
		/// bound message and must run before Commit.
		/// </summary>
		public bool ValidateMessage()
		{
			if (m_view.Subject.Trim().Length == 0)
			{
				m_view.DisplayError("Please enter a subject for the message.");
				log.Debug("Missing message subject");
				return false;
			}

			if (m_view.Message.Trim().Length == 0)
			{
				m_view.DisplayError("Please enter some text for the message.");
				log.Debug("Missing message body");
				return false;
			}

			// Clearing first means recipients removed in the view also disappear from the message.
			m_message.ClearRecipients();
			foreach (EmployeeMessageRecipient c in m_view.Recipients)
			{
				m_message.AddRecipient(c);
			}

			log.DebugFormat("{0} Recipients", m_message.Recipients.Count());

			m_message.Body = m_view.Message.Trim();
			m_message.Subject = m_view.Subject.Trim();

			// A past date is moved forward to now, and an expiry earlier than the resulting date
			// is reset to DateTime.MinValue; e.g. a message dated yesterday with an expiry an hour
			// ago becomes dated now, and its expiry, now earlier than that, becomes MinValue.
			if (m_message.MessageDate < DateTime.Now)
			{
				m_message.MessageDate = DateTime.Now;
			}

			if (m_message.MessageExpiry < m_message.MessageDate)
			{
				m_message.MessageExpiry = DateTime.MinValue;
			}

			log.DebugFormat("Message Date: {0}; Message Expiry: {1}", 
				m_message.MessageDate.ToString("dd/MM/yyyy HH:mm:ss"),
				m_message.MessageExpiry.ToString("dd/MM/yyyy HH:mm:ss"));
				
			return true;
		}

		/// <summary>
		/// Rewrites the recipients into individual employees before saving: IndividualEmployee
		/// entries are kept as they are, EmployeeType and Area entries are replaced by the
		/// employees they cover that appear among the current user's report users, and any other
		/// type is left out. Nothing is de-duplicated, so an employee reached through two
		/// selections appears twice.
		/// </summary>
		private void Commit()
		{
			IEmployeeManager employeeManager = IoC.Resolve<IEmployeeManager>();

            IEmployeeManager em = IoC.Resolve<IEmployeeManager>();
            var tempMessageRecipients = new System.Collections.Generic.List<EmployeeMessageRecipient>();
            // Report users and the area lookup are fetched once per commit and reused for every
            // recipient.
            var reportUsers = IoC.Resolve<ISecurityUserManager>().RetrieveReportUsers(m_user.Id);
            var employeeAreaLookup = em.RetrieveEmployeeAreaLookup(m_groupId, false);
            foreach (var employeeMessageRecipient in m_message.Recipients)
            {
                if (employeeMessageRecipient.RecipientType == RecipientMessageType.IndividualEmployee)
                {
                    tempMessageRecipients.Add(employeeMessageRecipient);
                }
                else if (employeeMessageRecipient.RecipientType == RecipientMessageType.EmployeeType)
                {
                    // Employees of the chosen type within the configured group.
                    var employeeIds = employeeManager.RetrieveListByEmployeeType(m_groupId, employeeMessageRecipient.Id);
                    foreach (var employeeId in employeeIds)
                    {
                        var tempEmployeeId = employeeId;
                        if (reportUsers.Contains(tempEmployeeId))
                        {
                            // Expanded recipients get only an Id and type; no Description is set.
                            var recipient = new EmployeeMessageRecipient
                                {
                                    Id = tempEmployeeId,
                                    RecipientType = RecipientMessageType.IndividualEmployee
                                };

                            tempMessageRecipients.Add(recipient);
                        }
                    }
                }
                else if (employeeMessageRecipient.RecipientType == RecipientMessageType.Area)
                {
                    var employeeIds = employeeAreaLookup.ByArea(employeeMessageRecipient.Id);
                    foreach (var employeeId in employeeIds)
                    {
                        var tempEmployeeId = employeeId;
                        if (reportUsers.Contains(tempEmployeeId))
                        {
                            var recipient = new EmployeeMessageRecipient
                                {
                                    Id = tempEmployeeId,
                                    RecipientType = RecipientMessageType.IndividualEmployee
                                };

                            tempMessageRecipients.Add(recipient);
                        }
                    }
                }
            }

            // The original group recipients are replaced, so the saved message holds only the
            // expanded list.
            m_message.ClearRecipients();

            foreach (var recipient in tempMessageRecipients)
                m_message.AddRecipient(recipient);

            m_messagesManager.SaveMessage(m_message);
		}

		private void InitialiseView()
		{
			// SaveDraft and SendMessage later read subject, body and recipients back from the view
			// through ValidateMessage.
			m_view.Subject = m_message.Subject;
			m_view.Message = m_message.Body;

			m_view.MessageType = m_message.MessageType;
			m_view.Importance = m_message.Importance;
			m_view.MessageDate = m_message.MessageDate;
			m_view.MessageExpiry = m_message.MessageExpiry;

			m_view.InitialiseRecipientList(m_message.Recipients);
		}
		
		public void Dispose()
		{
			// The presenter owns the view and disposes it.
			m_view.Dispose();
		}
    }
}

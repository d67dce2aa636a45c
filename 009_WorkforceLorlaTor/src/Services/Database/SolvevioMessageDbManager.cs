/*
 * Stores and reads employee messages in a message database whose users are point-of-sale users,
 * translating between workforce employee and security-user ids and that database's integer user
 * ids through the injected managers. The constructor reads the database version and site id once,
 * and SaveMessage later sends that site id to the SaveUserMessage stored procedure. Writes convert
 * local times to UTC, and reads shift the stored UTC columns back to server local time inside SQL,
 * using the column expressions built in the static constructor. Each database call opens and
 * closes its own connection, logs a warning on failure and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
	/// <summary>
	/// Implements IEmployeeMessageManager against the message tables, with retraction rather than
	/// deletion as the way to withdraw a message.
	/// </summary>
	public class SolvevioMessageDbManager : BaseDBManager, IEmployeeMessageManager
	{
		private static readonly ILog log;

		/// <summary>
		/// Both lists go through StringUtilities.ColumnSelectList with a prefix, and the readers
		/// look columns up as prefix plus name, e.g. "UMMessageId" or "UMRStatus". Any column added
		/// here must be read back under that prefixed name.
		/// </summary>
		private static readonly string[] UserMessagesColumns;
		private static readonly string[] UserMessagesRecipientsColumns;

		#region Private fields
		/// <summary>
		/// Set only by RetrieveSolvevioVersion during construction, and left at 0 if the Company
		/// query returns no row.
		/// </summary>
		private int m_solvevioVersion;
		private int m_siteId;
		private IPointOfSaleUserManager m_posManager;
		private IEmployeeManager m_employeeManager;
		/// <summary>
		/// Used by ReadCurrentMessageRecord to map FromUserId and RetractedUserId back to security
		/// users, so every message read depends on it.
		/// </summary>
		private ISecurityUserManager mSecurityUserManager;
		#endregion

		#region Constructor
		public SolvevioMessageDbManager(string connectionString, IPointOfSaleUserManager posManager,
			IEmployeeManager employeeManager, ISecurityUserManager securityUserManager) :
			base(connectionString)
		{
			if (posManager == null)	throw new ArgumentNullException("posManager");
			if (employeeManager == null) throw new ArgumentNullException("employeeManager");

			m_posManager = posManager;
			m_employeeManager = employeeManager;
            mSecurityUserManager = securityUserManager;

			// Runs a query during construction, so a database failure here is logged, rethrown and
			// makes the constructor throw.
			RetrieveSolvevioVersion();
		}
		#endregion

		#region Public methods
		public int SolvevioVersion
		{
			get { return m_solvevioVersion; }
		}

		public void SaveMessage(EmployeeMessage message)
		{
			// Must have a sender
			var sender = m_posManager.Retrieve(message.Sender.PointOfSaleUser.Id);
			// The sender is resolved through the security user's linked point-of-sale id, and a
			// missing link throws before any connection is opened.
			if (sender == null)
			{
				throw new Exception("Workforce user must be linked to a solvevio point of sale user.");
			}

			// Work out the expiry date
			var messageExpiry = DateTime.MinValue;

			// DateTime.MinValue means no expiry. An expiry already in the past, or earlier than
			// MessageDate, is also reset on the caller's object, and messageExpiry then stays
			// MinValue when passed through DBUtilities.NullIfDefault.
			if (message.MessageExpiry != DateTime.MinValue)
			{
				// Existing expiry date actually means no expiry. :)
				if (message.MessageExpiry < DateTime.Now || message.MessageExpiry < message.MessageDate)
					message.MessageExpiry = DateTime.MinValue;
				else
					messageExpiry = message.MessageExpiry.ToUniversalTime();
			}

			// Work out the sent
			var messageDate = DateTime.Now.ToUniversalTime();
			// Only a future date is kept, for scheduled sending; any past or current date is
			// replaced by now. For example, a MessageDate of yesterday is stored as the current
			// UTC time.
			if (message.MessageDate > DateTime.Now)
			{
				messageDate = message.MessageDate.ToUniversalTime();
			}

			// Populate the recipient list into a string
			var recipientList = string.Empty;
			// Counts only the recipients that were mapped, and is used solely to decide when a
			// comma is needed.
			var recipientCount = 0;

			// Recipients without a point-of-sale user are skipped silently. Three recipients
			// mapping to users 12, none and 40 give "12,40", and an empty recipient list sends an
			// empty string.
			foreach (var recipient in message.Recipients)
			{
				var posUser = m_posManager.RetrieveFromEmployeeId(recipient.Id);
				if (posUser != null)
				{
					if (recipientCount > 0)
						recipientList += ",";

					recipientList += posUser.UserId.ToString(CultureInfo.InvariantCulture);
					recipientCount++;
				}
			}

			// Call stored procedure
			using (var conn = GetConnection())
			{
				conn.Open();
				try
				{
					using (var comm = DBUtilities.CreateDefaultCommand(conn))
					{
						comm.CommandType = CommandType.StoredProcedure;
						comm.CommandText = "SaveUserMessage";

						// The procedure's return value is read after execution, and 0 is treated
						// as an error by logging only.
						DBUtilities.CreateParameter(comm, "@RETURN_VALUE", DbType.Int32, DBNull.Value).Direction = ParameterDirection.ReturnValue;
						// Must stay InputOutput, because the Guid is read back from this parameter
						// once ExecuteNonQuery returns.
						DBUtilities.CreateParameter(comm, "@MessageId", DbType.Guid, message.Id).Direction = ParameterDirection.InputOutput;
						DBUtilities.CreateParameter(comm, "@SiteId", DbType.Int32, m_siteId);
						DBUtilities.CreateParameter(comm, "@MessageType", DbType.Int32, message.MessageType);
						DBUtilities.CreateParameter(comm, "@Subject", DbType.String, message.Subject);
						DBUtilities.CreateParameter(comm, "@Message", DbType.String, message.Body);
						DBUtilities.CreateParameter(comm, "@Importance", DbType.Int32, message.Importance);
						DBUtilities.CreateParameter(comm, "@FromUserId", DbType.Int32, sender.UserId);
						DBUtilities.CreateParameter(comm, "@MessageExpiry", DbType.DateTime, DBUtilities.NullIfDefault(messageExpiry));
						DBUtilities.CreateParameter(comm, "@MessageDate", DbType.DateTime, messageDate);
						DBUtilities.CreateParameter(comm, "@SentStatus", DbType.Int32, message.SentStatus);
						DBUtilities.CreateParameter(comm, "@RecipientList", DbType.String, recipientList);
						comm.ExecuteNonQuery();
						
						// Update values - if saving new - that have come back from the stored proc
						message.Id = new Guid(comm.Parameters["@MessageId"].Value.ToString());

						// A zero return is logged but not thrown, so the caller still sees success
						// and the updated Id.
						int returnValue = Convert.ToInt32(comm.Parameters["@RETURN_VALUE"].Value, CultureInfo.InvariantCulture);
						if (returnValue == 0)
							log.Warn("Error occurred in stored procedure when saving message");
					}
				}
				catch (Exception ex)
				{
					log.WarnFormat("Error in SaveMessage({0}): {1}", message.Id, ex.Message);
					// A bare throw rethrows the original exception with its stack after the
					// warning is logged.
					throw;
				}
				finally
				{
					// Closes explicitly before the using block disposes the connection; the same
					// pattern repeats in every method that queries.
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Updates status, ignored count and last-action time of one recipient row. Nothing happens
		/// when the employee has no point-of-sale user, and an update that matches no row raises no
		/// error.
		/// </summary>
		public void SaveRecipient(EmployeeMessage message, EmployeeMessageRecipient recipient)
		{
			// Get solvevio userid
			var user = m_posManager.RetrieveFromEmployeeId(recipient.Id);
			if (user != null)
			{
				var dateLastAction = DateTime.Now.ToUniversalTime();

				using (var conn = GetConnection())
				{
					conn.Open();
					try
					{
						using (var comm = DBUtilities.CreateDefaultCommand(conn))
						{
							// LastActionSiteId comes from the database function dbo.getThisSiteID
							// rather than from m_siteId.
							comm.CommandText =
								@"UPDATE UserMessagesRecipients 
                                                SET Status = @Status, LastActionDate = @LastActionDate, 
                                                LastActionSiteId = dbo.getThisSiteID(), IgnoredCount = @IgnoredCount 
                                                WHERE MessageId = @MessageId AND UserId = @UserId";

							DBUtilities.CreateParameter(comm, "@Status", DbType.Int32, recipient.Status);
							DBUtilities.CreateParameter(comm, "@LastActionDate", DbType.DateTime, dateLastAction);
							// IgnoredCount is sent as a 16-bit value, although
							// ReadCurrentRecipientRecord reads it back as an int.
							DBUtilities.CreateParameter(comm, "@IgnoredCount", DbType.Int16, recipient.IgnoredCount);
							DBUtilities.CreateParameter(comm, "@MessageId", DbType.Guid, message.Id);
							DBUtilities.CreateParameter(comm, "@UserId", DbType.Int32, user.UserId);
							comm.ExecuteNonQuery();
						}
					}
					catch (Exception ex)
					{
						log.WarnFormat("Error in SaveRecipient({0}): {1}", recipient.Id, ex.Message);
						throw;
					}
					finally
					{
						conn.Close();
					}
				}
			}
		}

		public void RetractMessage(SecurityUser user, EmployeeMessage message)
		{
			// The in-memory message is retracted first, so it changes even when the user has no
			// point-of-sale link and nothing is written.
			message.Retract(user);

			// Do not integrate this deletion into core - only workforce will do this sort of deletion normally
			var retractedUser = m_posManager.Retrieve(user.PointOfSaleUser.Id);

			if (retractedUser != null)
			{
				var RetractedDate = message.RetractedDate.ToUniversalTime();

				using (var conn = GetConnection())
				{
					conn.Open();
					try
					{
						using (var comm = DBUtilities.CreateDefaultCommand(conn))
						{
							// SentStatus 2 marks the retraction; the recipient list and the unread
							// count select only SentStatus 1, so retracted messages drop out of
							// both.
							comm.CommandText =
								@"UPDATE UserMessages SET SentStatus = 2, 
                                                RetractedUserId = @UserId, RetractedDate = @RetractedDate
                                                WHERE MessageId = @MessageId";

							DBUtilities.CreateParameter(comm, "@UserId", DbType.Int32, retractedUser.UserId);
							DBUtilities.CreateParameter(comm, "@RetractedDate", DbType.DateTime, RetractedDate);
							DBUtilities.CreateParameter(comm, "@MessageId", DbType.Guid, message.Id);
							comm.ExecuteNonQuery();
						}
					}
					catch (Exception ex)
					{
						log.WarnFormat("Error in RetractMessage({0}): {1}", message.Id, ex.Message);
						throw;
					}
					finally
					{
						conn.Close();
					}
				}
			}
		}

		/// <summary>
		/// Only logs a warning: nothing is removed and callers get no exception.
		/// </summary>
		public void DeleteMessage(EmployeeMessage message)
		{
			// This is a potentially dangerous thing as a workforce user
			// don't really have the authority to really delete things.
			log.Warn("Cannot delete messages from the Solvevio database - retract the message instead");
		}

		/// <summary>
		/// groupId is not used, and an employee with no point-of-sale user is reported as having no
		/// unread messages.
		/// </summary>
		public bool EmployeeHasUnreadMessages(Guid employeeId, Guid groupId)
		{
			var posUser = m_posManager.RetrieveFromEmployeeId(employeeId);
			if (posUser != null)
				return UserHasUnreadMessages(posUser.UserId);

			return false;
		}

		/// <summary>
		/// The LEFT JOIN returns the message even with no recipient rows. Each row repeats the
		/// message columns, so the first row builds the message and all rows supply recipients.
		/// Returns null when no row matches or the sender can't be resolved.
		/// </summary>
		public EmployeeMessage RetrieveMessage(Guid messageId)
		{
			EmployeeMessage message = null;

			using (var conn = GetConnection())
			{
				conn.Open();
				try
				{
					// The where statement will limit it to one recipient
					// but pulls out the message regardless of the recipient options
					using (var comm = DBUtilities.CreateDefaultCommand(conn))
					{
						comm.CommandText =
							@"SELECT " + StringUtilities.ColumnSelectList("UM", UserMessagesColumns) + ", " +
							StringUtilities.ColumnSelectList("UMR", UserMessagesRecipientsColumns) + @"  FROM UserMessages UM
                                LEFT JOIN UserMessagesRecipients UMR ON UM.MessageId = UMR.MessageID AND UM.SiteID = UMR.SiteID
                                WHERE UM.MessageId = @MessageId";

						DBUtilities.CreateParameter(comm, "@MessageId", DbType.Guid, messageId);
						using (var reader = comm.ExecuteReader())
						{
							if (reader.Read())
							{
								message = ReadCurrentMessageRecord("UM", reader);
								if (message != null)
								{
									// With no recipient rows the joined key is DBNull, and the
									// message is returned with an empty recipient list.
									if (!reader["UMRMessageId"].Equals(DBNull.Value))
									{
										message.AddRecipient(ReadCurrentRecipientRecord("UMR", reader));

										while (reader.Read())
											message.AddRecipient(ReadCurrentRecipientRecord("UMR", reader));
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					log.WarnFormat("Error in RetrieveMessage({0}): {1}", messageId, ex.Message);
					throw;
				}
				finally
				{
					conn.Close();
				}
			}

			return message;
		}

		/// <summary>
		/// groupId appears only in the log text. Every message in the table is returned, newest
		/// first, with no recipients loaded.
		/// </summary>
		public Collection<EmployeeMessage> RetrieveMessageList(Guid groupId)
		{
			var collection = new Collection<EmployeeMessage>();

			using (var conn = GetConnection())
			{
				conn.Open();
				try
				{
					using (var comm = DBUtilities.CreateDefaultCommand(conn))
					{
						comm.CommandText =
							@"SELECT " + StringUtilities.ColumnSelectList("UM", UserMessagesColumns) +
							@" FROM UserMessages UM ORDER BY MessageDate DESC";

						using (var reader = comm.ExecuteReader())
						{
							while (reader.Read())
							{
								var message = ReadCurrentMessageRecord("UM", reader);
								if (message != null)
								{
									collection.Add(message);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					log.WarnFormat("Error in RetrieveMessageList({0}): {1}", groupId, ex.Message);
					throw;
				}
				finally
				{
					conn.Close();
				}
			}

			return collection;
		}

		/// <summary>
		/// Only messages that are sent (status 1), already due and not expired are returned; a null
		/// expiry counts as far in the future through COALESCE. Each message carries just this
		/// employee's recipient record, and the collection is empty when the employee has no
		/// point-of-sale user.
		/// </summary>
		public Collection<EmployeeMessage> RetrieveMessageList(Guid employeeId, Guid groupId)
		{
			var collection = new Collection<EmployeeMessage>();

			// Get mapped solvevio userid from employeeId
			var user = m_posManager.RetrieveFromEmployeeId(employeeId);
			if (user != null)
			{
				using (var conn = GetConnection())
				{
					conn.Open();
					try
					{
						using (var comm = DBUtilities.CreateDefaultCommand(conn))
						{
							comm.CommandText =
								@"SELECT " + StringUtilities.ColumnSelectList("UM", UserMessagesColumns) + ", " +
								StringUtilities.ColumnSelectList("UMR", UserMessagesRecipientsColumns) + @"  FROM UserMessages UM
                                    INNER JOIN UserMessagesRecipients UMR
                                    ON UM.MessageId = UMR.MessageId AND UM.SiteId = UMR.SiteId
                                    WHERE UM.SentStatus = 1
                                    AND UM.MessageDate <= GETUTCDATE()
                                    AND COALESCE(UM.MessageExpiry, '2060-12-31') >= GETUTCDATE()
                                    AND UMR.UserId = @UserId
                                    ORDER BY UM.MessageDate DESC";

							DBUtilities.CreateParameter(comm, "@UserId", DbType.Int32, user.UserId);
							using (var reader = comm.ExecuteReader())
							{
								while (reader.Read())
								{
									var message = ReadCurrentMessageRecord("UM", reader);
									if (message != null)
									{
										message.AddRecipient(ReadCurrentRecipientRecord("UMR", reader));
										collection.Add(message);
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						log.WarnFormat("Error in RetrieveMessageList({0}, {1}): {2}", employeeId, groupId, ex.Message);
						throw;
					}
					finally
					{
						conn.Close();
					}
				}
			}

			return collection;
		}

		/// <summary>
		/// Each message from RetrieveMessageList holds one recipient, the one for this employee,
		/// and First picks it by id. Messages with status Ignored are dropped; First throws if no
		/// recipient's Id matches employeeId.
		/// </summary>
		public Collection<EmployeeMessage> RetrieveMessageListWithoutIgnored(Guid employeeId, Guid groupId)
		{
			IEnumerable<EmployeeMessage> messages = (from o
				in RetrieveMessageList(employeeId, groupId)
													 where o.Recipients.First(e => e.Id == employeeId).Status != EmployeeMessageReadStatus.Ignored
													 select o);

			return new Collection<EmployeeMessage>(messages.ToList());
		}

		/// <summary>
		/// Returns every recipient row of the message, across sites. An entry is null when
		/// ReadCurrentRecipientRecord can't map its user to an employee.
		/// </summary>
		public IEnumerable<EmployeeMessageRecipient> RetrieveRecipients(Guid messageId)
		{
			var collection = new List<EmployeeMessageRecipient>();

			using (var conn = GetConnection())
			{
				conn.Open();
				try
				{
					using (var comm = DBUtilities.CreateDefaultCommand(conn))
					{
						comm.CommandText =
							@"SELECT " +
							StringUtilities.ColumnSelectList("UMR", UserMessagesRecipientsColumns) +
							@" FROM UserMessagesRecipients UMR WHERE MessageId = @MessageId";

						DBUtilities.CreateParameter(comm, "@MessageId", DbType.Guid, messageId);
						using (var reader = comm.ExecuteReader())
						{
							while (reader.Read())
							{
								collection.Add(ReadCurrentRecipientRecord("UMR", reader));
							}
						}
					}
				}
				catch (Exception ex)
				{
					log.WarnFormat("Error in RetrieveMessageRecipientList({0}): {1}", messageId, ex.Message);
					throw;
				}
				finally
				{
					conn.Close();
				}
			}

			return collection;
		}

		/// <summary>
		/// Returns null when the employee has no point-of-sale user or no matching row. Returning
		/// from inside the try still runs the finally that closes the connection.
		/// </summary>
		public EmployeeMessageRecipient RetrieveRecipientRecord(Guid messageId, Guid employeeId)
		{
			// Get mapped solvevio userid from employeeId
			var user = m_posManager.RetrieveFromEmployeeId(employeeId);
			if (user != null)
			{
				using (var conn = GetConnection())
				{
					conn.Open();
					try
					{
						using (var comm = DBUtilities.CreateDefaultCommand(conn))
						{
							comm.CommandText =
								@"SELECT " + StringUtilities.ColumnSelectList("UM", UserMessagesColumns) + ", " +
								StringUtilities.ColumnSelectList("UMR", UserMessagesRecipientsColumns) + @"  FROM UserMessages UM
                                INNER JOIN UserMessagesRecipients UMR ON UM.MessageId = UMR.MessageID AND UM.SiteID = UMR.SiteID
                                WHERE UM.MessageId = @MessageId AND UMR.UserId=@UserId";

							DBUtilities.CreateParameter(comm, "@UserId", DbType.Int32, user.UserId);
							DBUtilities.CreateParameter(comm, "@MessageId", DbType.Guid, messageId);
							using (var reader = comm.ExecuteReader())
							{
								if (reader.Read())
								{
									return ReadCurrentRecipientRecord("UMR", reader);
								}
							}
						}
					}
					catch (Exception ex)
					{
						log.WarnFormat("Error in RetrieveRecipientRecord({0}): {1}", messageId, ex.Message);
						throw;
					}
					finally
					{
						conn.Close();
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same filtering as RetrieveMessageListWithoutIgnored, keeping only messages whose
		/// recipient status is Unread.
		/// </summary>
		public Collection<EmployeeMessage> RetrieveUnreadMessageList(Guid employeeId, Guid groupId)
		{
			IEnumerable<EmployeeMessage> messages = (from o
				in RetrieveMessageList(employeeId, groupId)
													 where o.Recipients.First(e => e.Id == employeeId).Status == EmployeeMessageReadStatus.Unread
													 select o);

			return new Collection<EmployeeMessage>(messages.ToList());
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Maps the row's user id to a point-of-sale user, then to its linked employee id, then to
		/// an employee, and returns null if either lookup fails. This is three lookups per row
		/// read.
		/// </summary>
		private EmployeeMessageRecipient ReadCurrentRecipientRecord(string tablePrefix, DbDataReader reader)
		{
			EmployeeMessageRecipient recipient = null;

			// With prefix "UMR" this reads column "UMRUserId".
			var posUser = m_posManager.Retrieve(DBUtilities.ValueAsInt(reader, tablePrefix + "UserId"));

			if (posUser != null)
			{
				var employee = m_employeeManager.Retrieve(m_posManager.RetrieveLinkedEmployeeIdFromPOSId(posUser.Id));
				if (employee != null)
				{
					recipient = new EmployeeMessageRecipient();
					recipient.Id = employee.Id;
					var simpleEmployee = new SimpleEmployee(employee);
					recipient.Description = simpleEmployee.ToString();
					recipient.RecipientType = RecipientMessageType.Employee;
					recipient.IgnoredCount = DBUtilities.ValueAsInt(reader, tablePrefix + "IgnoredCount");
					recipient.LastActionDate = DBUtilities.ValueAsDateTime(reader, tablePrefix + "LastActionDate");
					// The stored int is cast straight to the enum, with no range check.
					recipient.Status = (EmployeeMessageReadStatus)DBUtilities.ValueAsInt(reader, tablePrefix + "Status");
				}
			}

			return recipient;
		}

		/// <summary>
		/// The time columns arrive already shifted to server local time by the select expressions,
		/// and the group id is derived from the stored site id.
		/// </summary>
		private EmployeeMessage ReadCurrentMessageRecord(string tablePrefix, DbDataReader reader)
		{
			var message = new EmployeeMessage
			{
				Id = DBUtilities.ValueAsUniqueIdentifier(reader, tablePrefix + "MessageId"),
				GroupId = m_posManager.SolvevioSiteIdToWorkforceGroupId(DBUtilities.ValueAsInt(reader, tablePrefix + "SiteId")),
				MessageType = (EmployeeMessageType)DBUtilities.ValueAsInt(reader, tablePrefix + "MessageType"),
				Importance = (EmployeeMessageImportance)DBUtilities.ValueAsInt(reader, tablePrefix + "Importance"),
				SentStatus = (EmployeeMessageSentStatus)DBUtilities.ValueAsInt(reader, tablePrefix + "SentStatus"),
				Subject = DBUtilities.ValueAsString(reader, tablePrefix + "Subject"),
				Body = DBUtilities.ValueAsString(reader, tablePrefix + "Message"),
				MessageDate = DBUtilities.ValueAsDateTime(reader, tablePrefix + "MessageDate"),
				MessageExpiry = DBUtilities.ValueAsDateTime(reader, tablePrefix + "MessageExpiry"),
				RetractedDate = DBUtilities.ValueAsDateTime(reader, tablePrefix + "RetractedDate")
			};

			// Retrieve the workforce users who sent and retracted the message
			message.Sender = mSecurityUserManager.RetrieveByPointOfSaleUserId(
				DBUtilities.ValueAsInt(reader, tablePrefix + "FromUserId"));
			// A retractor that can't be found becomes an empty SecurityUser, so records returned
			// from here never have a null Retractor; a missing sender makes the whole record null
			// instead.
			message.Retractor = mSecurityUserManager.RetrieveByPointOfSaleUserId(
				DBUtilities.ValueAsInt(reader, tablePrefix + "RetractedUserId"));

			if (message.Retractor == null)
				message.Retractor = new SecurityUser();

			// If the message sender cannot be found, we probably don't want it.
			if (message.Sender == null)
				return null;

			return message;
		}

		// Only get version and site on construction...
		private void RetrieveSolvevioVersion()
		{
			using (var conn = GetConnection())
			{
				conn.Open();

				try
				{
					using (var comm = DBUtilities.CreateDefaultCommand(conn))
					{
						// Reads the fixed Company row with CompanyID 1.
						comm.CommandText = "SELECT DatabaseVersion, ThisSiteID FROM Company WHERE CompanyID = 1";

						// This should always only return one row... but
						using (var reader = comm.ExecuteReader())
						{
							// With no row, the version and site id keep their default of 0.
							if (reader.Read())
							{
								// Dots are stripped before parsing, so 1.2 becomes 12. Any other
								// non-digit makes Convert.ToInt32 throw, which is logged and
								// rethrown.
								m_solvevioVersion = Convert.ToInt32(DBUtilities.ValueAsString(reader, "DatabaseVersion").Replace(".", string.Empty), CultureInfo.InvariantCulture);
								m_siteId = DBUtilities.ValueAsInt(reader, "ThisSiteID");
							}
						}
					}
				}
				catch (Exception ex)
				{
					log.WarnFormat("Error in RetrieveSolvevioVersion(): {0}", ex.Message);
					throw;
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Counts the rows that pass the same visibility filters as RetrieveMessageList, with
		/// Status 0 as unread. NOLOCK reads without shared locks, so uncommitted rows may be
		/// counted.
		/// </summary>
		private bool UserHasUnreadMessages(int solvevioUserId)
		{
			bool hasUnreadMessages = false;

			using (var conn = GetConnection())
			{
				conn.Open();
				try
				{
					using (var comm = DBUtilities.CreateDefaultCommand(conn))
					{
						comm.CommandText =
							@"SELECT COUNT(*) AS UnreadMessages 
                                            FROM UserMessages UM WITH (NOLOCK)
                                            INNER JOIN UserMessagesRecipients UMR
                                            ON UM.MessageId = UMR.MessageId AND UM.SiteId = UMR.SiteId
                                            WHERE UM.SentStatus = 1
                                            AND COALESCE(UM.MessageExpiry, '2060-12-31') >= GETUTCDATE()
                                            AND UM.MessageDate <= GETUTCDATE()
                                            AND UMR.Status = 0
                                            AND UMR.UserId = @UserId";

						DBUtilities.CreateParameter(comm, "@UserId", DbType.Int32, solvevioUserId);
						// COUNT(*) always yields one value, and any count above zero is reported
						// as true.
						hasUnreadMessages = Convert.ToInt32(comm.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
					}
				}
				catch (Exception ex)
				{
					log.WarnFormat("Error in UserHasUnreadMessages({0}): {1}", solvevioUserId, ex.Message);
					throw;
				}
				finally
				{
					conn.Close();
				}
			}

			return hasUnreadMessages;
		}
		#endregion

		/// <summary>
		/// Runs once before first use. The DATEADD expressions add DATEDIFF(MINUTE, GETUTCDATE(),
		/// CURRENT_TIMESTAMP), the server's current offset from UTC. At an offset of 120, a stored
		/// 10:00 UTC is returned as 12:00.
		/// </summary>
		static SolvevioMessageDbManager()
		{
			log = log4net.LogManager.GetLogger(typeof(SolvevioMessageDbManager));

			// Specify the columns we want when pulling out a message record.
			UserMessagesColumns = new[] { 
				"MessageId", "SiteId", "SentStatus", "MessageDate = DATEADD(MINUTE, DATEDIFF(MINUTE, GETUTCDATE(), CURRENT_TIMESTAMP), MessageDate)",
				"MessageType", "Subject", "Message", "Importance", "FromUserId", "RetractedUserId",
				"MessageExpiry = DATEADD(MINUTE, DATEDIFF(MINUTE, GETUTCDATE(), CURRENT_TIMESTAMP), MessageExpiry)",
				"RetractedDate = DATEADD(MINUTE, DATEDIFF(MINUTE, GETUTCDATE(), CURRENT_TIMESTAMP), RetractedDate)"
			};

			// Specify the columns we want when pulling out a recipient record.
			UserMessagesRecipientsColumns = new[] { 
				"MessageId", "SiteId", "UserId", "Status", "LastActionDate = DATEADD(MINUTE, DATEDIFF(MINUTE, GETUTCDATE(), CURRENT_TIMESTAMP), LastActionDate)", "IgnoredCount"
			};
		}
	}
}

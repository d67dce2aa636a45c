/*
 * Stores and reads audit records of interface runs in the InterfaceRun, InterfaceAudit and
 * interfaceType tables. Create writes one InterfaceRun row, then one InterfaceAudit row per log
 * message, all inside a single transaction scope; each message row links to its run through IRId.
 * The RetrieveList overloads read run rows, attach each run's interface type and stored messages,
 * and can put a counts summary first. Every database method opens its own connection from
 * GetConnection, logs any exception at Warn level and rethrows it, and closes the connection in a
 * finally block. Purge deletes runs older than four weeks.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;
using System.Data.Common;

namespace Workforce.LorlaTor.Services.Database
{
	/// <summary>
	/// Access class to manage <seealso cref="InterfaceAudit"/>
	/// </summary>
	public class AuditDbManager : BaseDBManager, IAuditManager
	{
		/// <summary>
		/// Static, so the static reader helpers and the instance methods all write to one logger
		/// named after this type.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(AuditDbManager));
		#region Constructors

		/// <summary>
		/// Default Class Constructor, uses a default connection string
		/// </summary>
		public AuditDbManager()
		{
			// do nothing, the GetConnection() function will look after default connections
		}

		/// <summary>
		/// Overloaded Class Constructor
		/// </summary>
		/// <param name="connectionString">Database connection string to use rather than default option</param>
		public AuditDbManager(string connectionString) : base(connectionString)
		{
		}

		#endregion			

		#region Read Methods

		/// <summary>
		/// Static method that reads and converts a dataset row into a populated InterfaceAudit instance
		/// </summary>
		/// <param name="reader">Dataset object containing StoredProcedure row to read</param>
		/// <returns>Populated InterfaceAudit instance representing the stored procedure settings</returns>
		public static InterfaceAudit ReadCurrentAuditRunRecord(DbDataReader reader)
		{
            log.Debug("ReadCurrentAuditRunRecord");

			// A null reader is logged and turned into an ArgumentNullException before any column
			// is read.
			if (reader == null)
			{	// no object has been passed so throw 
                log.Debug("Need a valid reader object");
				throw new ArgumentNullException("reader", "Need a valid reader object");
			}
			else
			{	// all ok, populate the object and return it
				// Only Id, RunDateTime and the three counters are mapped here. The RetrieveList
				// callers fill in InterfaceType and the log lines from separate queries.
				InterfaceAudit audit = new InterfaceAudit
										   {
											   Id = DBUtilities.ValueAsUniqueIdentifier(reader, "Id"),
											   RunDateTime = DBUtilities.ValueAsDateTime(reader, "RunDateTime"),
											   RecordsProcessed = DBUtilities.ValueAsInt(reader, "RecordsProcessed"),
											   RecordsSuccess = DBUtilities.ValueAsInt(reader, "RecordsSuccess"),
											   RecordsFail = DBUtilities.ValueAsInt(reader, "RecordsFail")
										   };

				return audit;
			}
		}

        private static InterfaceType ReadCurrentInterfaceTypeRecord(DbDataReader reader)
        {
            log.Debug("ReadCurrentInterfaceTypeRecord");

            // This is the same null guard as the run reader. It maps the two columns that
            // RetrieveInterfaceType selects.
            if (reader == null)
            {	// no object has been passed so throw 
                log.Debug("Need a valid reader object");
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }
            else
            {	// all ok, populate the object and return it
                InterfaceType audit = new InterfaceType
                {
                    Id = DBUtilities.ValueAsInt(reader, "Id"),
                    Description = DBUtilities.ValueAsString(reader, "Description")
                    
                };

                return audit;
            }
        }

		#endregion

		#region Database Methods

		/// <summary>
		/// Create a new audit record for the interface
		/// </summary>
		/// <param name="audit">InterfaceAudit to create</param>
        public void Create(InterfaceAudit audit)
		{
			log.Debug("Creating new audit record");

		    // CreateRun must come first, because its returned Id becomes the IRId of every message
		    // row. Complete is reached only after every insert has returned. If any insert throws,
		    // the scope is disposed without completion, so the writes are not committed together.
		    using(var scope = TransactionScopeBuilder.CreateDefault())
            {
                var id = CreateRun(audit);

                // One InterfaceAudit row is written per entry in audit.Logs, in the collection's
                // order. An empty Logs collection produces a run row with no message rows.
                foreach (var logEntry in audit.Logs)
                {
                    CreateAudit(id, logEntry);
                }

                scope.Complete();
            }			
		}

        private Guid CreateRun(InterfaceAudit audit)
        {
            log.Debug("Creating new audit run");
            // This opens a connection separate from the one CreateAudit uses. The two inserts are
            // grouped only by the transaction scope that Create opens around them.
            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmdInsert = conn.CreateDefaultCommand())
                    {
                        // The new Id is assigned to the caller's audit object before the insert,
                        // so the caller can read it afterwards. The object keeps the new value
                        // even if the insert then fails.
                        audit.Id = Guid.NewGuid().ToComb();
                        cmdInsert.CommandText =
                            @"INSERT INTO InterfaceRun (Id, InterfaceTypeId, RunDateTime,RecordsProcessed,RecordsSuccess,RecordsFail) 
                                            Values (@Id, @InterfaceTypeId, @RunDateTime,@RecordsProcessed,@RecordsSuccess,@RecordsFail)";

                        //Add input parameters
                        cmdInsert.CreateParameter("@Id", DbType.Guid, audit.Id);
                        // audit.InterfaceType must be set, because its Id is the only part of the
                        // type stored with the run.
                        cmdInsert.CreateParameter("@InterfaceTypeId", DbType.Int32, audit.InterfaceType.Id);
                        cmdInsert.CreateParameter("@RunDateTime", DbType.DateTime, audit.RunDateTime);
                        cmdInsert.CreateParameter("@RecordsProcessed", DbType.Int32, audit.RecordsProcessed);
                        cmdInsert.CreateParameter("@RecordsSuccess", DbType.Int32, audit.RecordsSuccess);
                        cmdInsert.CreateParameter("@RecordsFail", DbType.Int32, audit.RecordsFail);

                        cmdInsert.ExecuteNonQuery();
                        return audit.Id;
                    }
                }
                catch (Exception exc)
                {
                    // throw; rethrows the original exception with its stack trace. Inside Create,
                    // this means scope.Complete is never reached.
                    log.Warn(exc.Message, exc);
                    throw;
                }
                finally
                {
                    //Connection is closed
                    conn.Close();
                }
            }
        }

        private void CreateAudit(Guid runID,string logMessage)
		{
            log.Debug("Writing audit log records");
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmdInsert = conn.CreateDefaultCommand())
					{
                        cmdInsert.CommandText =
							@"INSERT INTO InterfaceAudit (Id, IRId, Description) 
                                            Values (@Id, @IRId, @Description)";

						//Add input parameters
                        cmdInsert.CreateParameter("@Id", DbType.Guid, Guid.NewGuid().ToComb());
						// runID ties this message to its InterfaceRun row. RetrieveLog reads the
						// messages back using the same value.
						cmdInsert.CreateParameter("@IRId", DbType.Guid, runID);
						cmdInsert.CreateParameter("@Description", DbType.String, logMessage);

						cmdInsert.ExecuteNonQuery();
					}
				}
                catch (Exception exc)
                {
                    log.Warn(exc.Message, exc);
                    throw;
                }
				finally
				{
					//Connection is closed
					conn.Close();
				}
			}
		}

        /// <summary>
        /// Retrieves all audits records from the database
        /// </summary>
        /// <returns>A collection of matching InterfaceAudit instances</returns>
        public Collection<InterfaceAudit> RetrieveList(bool filtered)
		{
			log.Debug("Retrieving audit log list");
			Collection<InterfaceAudit> arRecords = new Collection<InterfaceAudit>();

			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmdSelect = conn.CreateDefaultCommand())
					{
						// create worker sql
						cmdSelect.CommandText = @"SELECT * FROM InterfaceRun";

						// While this reader is open, each row triggers two more queries,
						// RetrieveInterfaceType and RetrieveLog. Each of those gets its own
						// connection from GetConnection rather than sharing conn.
						using (DbDataReader reader = cmdSelect.ExecuteReader())
						{
							while (reader.Read())
							{
								var audit = ReadCurrentAuditRunRecord(reader);
                                // The type id comes from the row itself. The whole interfaceType
                                // list is reloaded for every row and searched for that id. If
                                // nothing matches, the audit keeps the InterfaceType it was
                                // constructed with.
                                var interfaceTypeId = DBUtilities.ValueAsInt(reader, "InterfaceTypeId");
                                var ar = RetrieveInterfaceType().FirstOrDefault(o => o.Id == interfaceTypeId);
                                if (ar != null)
                                    audit.InterfaceType = ar;

                                var  auditLogs=RetrieveLog(audit.Id);
                                // When filtered is false, a summary line goes in front of the
                                // stored messages. For 10 processed, 8 succeeded and 2 failed it
                                // reads "Processed 10, Successfull 8, Failed 2", formatted with
                                // the current culture.
                                if (!filtered)
                                {
                                    auditLogs.Insert(0, string.Format(CultureInfo.CurrentCulture, "Processed {0}, Successfull {1}, Failed {2}", audit.RecordsProcessed,audit.RecordsSuccess, audit.RecordsFail));
                                }
                                audit.AddLog(auditLogs);

								arRecords.Add(audit); // add it to the collection
							}
						}
					}
				}
				catch (Exception exc)
				{
					log.Warn(exc.Message, exc);
					throw;
				}
				finally
				{	// always close the connection
					conn.Close();
				}
			}

			// The result is an empty collection when InterfaceRun has no rows.
			return arRecords;
		}

        /// <summary>
        /// Retrieves a list of interface audit records by interface
        /// </summary>
        /// <param name="interfaceTypeId"></param>
        /// <returns>A collection of matching InterfaceAudit instances</returns>
        public Collection<InterfaceAudit> RetrieveList(int interfaceTypeId, bool filtered)
        {
            log.Debug("Retrieving audit log list");
            Collection<InterfaceAudit> arRecords = new Collection<InterfaceAudit>();

            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmdSelect = conn.CreateDefaultCommand())
                    {
                        // create worker sql
                        cmdSelect.CommandText = @"SELECT * FROM interfaceRun
                                            WHERE interfaceTypeId = @InterfaceTypeId";

                        // Only runs of the requested interface type are read.
                        cmdSelect.CreateParameter("@InterfaceTypeId", DbType.Int32, interfaceTypeId);

                        using (DbDataReader reader = cmdSelect.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var audit = ReadCurrentAuditRunRecord(reader);
                                // This lookup uses the method parameter instead of the row's
                                // column. The WHERE clause limits rows to that id, so both give
                                // the same type.
                                var ar = RetrieveInterfaceType().FirstOrDefault(o => o.Id == interfaceTypeId);
                                if (ar != null)
                                    audit.InterfaceType = ar;

                                var auditLogs = RetrieveLog(audit.Id);
                                // The summary rule is the same as in the other overload: the
                                // counts line is added only when filtered is false.
                                if (!filtered)
                                {
                                    auditLogs.Insert(0, string.Format(CultureInfo.CurrentCulture, "Processed {0}, Successfull {1}, Failed {2}", audit.RecordsProcessed, audit.RecordsSuccess, audit.RecordsFail));
                                }
                                audit.AddLog(auditLogs);

                                arRecords.Add(audit); // add it to the collection
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    log.Warn(exc.Message, exc);
                    throw;
                }
                finally
                {	// always close the connection
                    conn.Close();
                }
            }

            return arRecords;
        }

        /// <summary>
        /// Retrieves all interface audit log
        /// </summary>
        /// <param name="irid">interface audit id</param>
        private Collection<string> RetrieveLog(Guid irid)
        {
            log.Debug("Retrieving audit logs");
            Collection<string> arRecords = new Collection<string>();

            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmdSelect = conn.CreateDefaultCommand())
                    {
                        // create worker sql
                        cmdSelect.CommandText = @"SELECT * FROM InterfaceAudit 
                                            WHERE IRId = @IRId";


                        // The query has no ORDER BY, so messages come back in whatever order the
                        // database returns them.
                        cmdSelect.CreateParameter("@IRId", DbType.Guid, irid);

                        using (DbDataReader reader = cmdSelect.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Only the Description column is kept; the message row Ids are
                                // discarded.
                                arRecords.Add(reader.ValueAsString("Description"));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    log.Warn(exc.Message, exc);
                    throw;
                }
                finally
                {	// always close the connection
                    conn.Close();
                }
            }

            return arRecords;
        }

        /// <summary>
        /// Returns every interfaceType row as an Id and Description pair, with no filter. Both
        /// RetrieveList overloads call this once per run row to resolve that run's type.
        /// </summary>
        public Collection<InterfaceType> RetrieveInterfaceType()
        {
            log.Debug("Retrieve Interface Type");

            Collection<InterfaceType> arRecords = new Collection<InterfaceType>();

            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmdSelect = conn.CreateDefaultCommand())
                    {
                        // create worker sql
                        cmdSelect.CommandText = @"SELECT i.Id,i.Description
                                            FROM interfaceType i";

                        using (DbDataReader reader = cmdSelect.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var record = ReadCurrentInterfaceTypeRecord(reader);
                                arRecords.Add(record);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    log.Warn(exc.Message, exc);
                    throw;
                }
                finally
                {	// always close the connection
                    conn.Close();
                }
            }

            return arRecords;
        }

        /// <summary>
        /// Deletes every InterfaceRun row whose RunDateTime is more than four weeks before the
        /// database server's current time, as computed by SQL Server's DATEADD and GETDATE. Nothing
        /// is returned and no rows are read first.
        /// </summary>
        public void Purge()
        {
            log.Debug("Retrieve Interface Type");

            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmdSelect = conn.CreateDefaultCommand())
                    {
                        // create worker sql
                        cmdSelect.CommandText = @"DELETE FROM InterfaceRun WHERE RunDateTime < DATEADD(WEEK,-4,GETDATE())";
                        // The cutoff is evaluated on the server, so the client machine's clock and
                        // time zone do not affect which runs are removed.
                        cmdSelect.ExecuteNonQuery();
                    }
                }
                catch (Exception exc)
                {
                    log.Warn(exc.Message, exc);
                    throw;
                }
                finally
                {	// always close the connection
                    conn.Close();
                }
            }
        }
		#endregion
	}
}

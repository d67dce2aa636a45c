/*
 * Stores and reads the mapping between award keys from the WageEasy source and this system's
 * employee type and working-hours ids, kept in a WageEasyAward table reached through the base
 * class's GetConnection. Every query opens and closes its own connection, and
 * ReadCurrentDBWageEasyAward turns each result row into a WageEasyAward. The public writers wrap
 * the private Db helpers in a default transaction scope that is completed only after the helper
 * returns. MapWageEasyAward replaces any row with the same key by deleting it and inserting a
 * fresh one with a new Id. LoadMappingDetails copies stored ids onto awards built elsewhere,
 * matching them by key.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

using RENDALOR.Common.Extensions;
using RENDALOR.Common;
using RENDALOR.Database.Core;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

using log4net;


namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Manages WageEasy award data to and from the database
    /// </summary>
    public class WageEasyAwardDbManager : BaseDBManager, IWageEasyAwardManager
    {
        #region Logging 
        /// <summary>
        /// Logger for this class instance
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(WageEasyAwardDbManager));
        #endregion

        #region Reader Function

        #region Columns and Reader Methods
        /// <summary>
        /// Names of the five WageEasyAward columns that ReadCurrentDBWageEasyAward maps, in the
        /// same order as the INSERT in DbCreate.
        /// </summary>
        public static readonly string[] Columns = new string[] { "Id", "EmployeeTypeId", "WorkingHoursId", "WageEasyAwardKey", "Description" };

        /// <summary>
        /// Reads the current row with no prefix, so the bare column names are used; this suits
        /// queries that select straight from WageEasyAward, as both Retrieve methods and
        /// RetrieveList do.
        /// </summary>
        public static WageEasyAward ReadCurrentDBWageEasyAward(DbDataReader reader)
        {
            return ReadCurrentDBWageEasyAward(string.Empty, reader);
        }

        /// <summary>
        /// Reads a the current WageEasyAward into a WageEasyAward class.
        /// </summary>
        /// <param name="tablePrefix">Possible table prefix.</param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static WageEasyAward ReadCurrentDBWageEasyAward(string tablePrefix, DbDataReader reader)
        {
            // A null reader fails fast with ArgumentNullException after a debug log. The reader
            // must already be positioned on a row by the caller's Read, since nothing here
            // advances it.
            if (reader == null)
            {
                log.Debug("Need a valid reader object");
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            WageEasyAward wageEasyAward = new WageEasyAward();

            // Each column name is the prefix plus the bare name, so a prefix of "wea_" reads
            // "wea_ID", "wea_EmployeeTypeId" and so on. How DBNull values come back is left to the
            // DBUtilities helpers.
            wageEasyAward.Id = DBUtilities.ValueAsUniqueIdentifier(reader, tablePrefix + "ID");
            wageEasyAward.EmployeeTypeId = DBUtilities.ValueAsUniqueIdentifier(reader, tablePrefix + "EmployeeTypeId");
            wageEasyAward.WorkingHoursId = DBUtilities.ValueAsUniqueIdentifier(reader, tablePrefix + "WorkingHoursId");
            wageEasyAward.WageEasyAwardKey = DBUtilities.ValueAsString(reader, tablePrefix + "WageEasyAwardKey");
            wageEasyAward.Description = DBUtilities.ValueAsString(reader, tablePrefix + "Description");

            return wageEasyAward;
        }
        #endregion
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WageEasyAwardDbManager"/> class.
        /// </summary>
        public WageEasyAwardDbManager() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WageEasyAwardDbManager"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string used to access the database.</param>
        public WageEasyAwardDbManager(string connectionString)
            : base(connectionString)
        {
        }

        #region Create/Delete functions
        /// <summary>
        /// Clears the employee type and working hours links on every row carrying the given key,
        /// leaving the rows and their keys in place. It matches by key, not by Id, so all rows
        /// sharing a key are cleared together. It has no catch, so a failure propagates without
        /// being logged here.
        /// </summary>
        private void ResetLink(string key)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                // The finally closes the connection even when the UPDATE throws; the using block
                // then disposes it.
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(conn))
                    {
                        command.CommandText = @"UPDATE WageEasyAward SET EmployeeTypeID=NULL,WorkingHoursID=NULL WHERE WageEasyAwardKey=@WageEasyAwardKey";

                        DBUtilities.CreateParameter(command, "@WageEasyAwardKey", DbType.String, key);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Deletes the row with the given Id without opening a transaction scope itself; Delete
        /// wraps it in one. An Id with no row deletes nothing and does not throw, because the
        /// affected-row count from ExecuteNonQuery is ignored.
        /// </summary>
        private void DbDelete(Guid wageEasyAwardId)
        {
            log.DebugFormat("Deleting WageEasy award record with WageEasy award id {0}", wageEasyAwardId);
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(conn))
                    {
                        command.CommandText = @"DELETE FROM WageEasyAward WHERE Id=@Id";

                        DBUtilities.CreateParameter(command, "@id", DbType.Guid, wageEasyAwardId);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged with its details and rethrown unchanged, so the
                    // caller sees the original error and stack.
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Deletes the WageEasyAward with the given Id.
        /// </summary>
        /// <param name="wageEasyAwardId"></param>
        public void Delete(Guid wageEasyAwardId)
        {
            log.DebugFormat( "Deleing WageEasy award ID {0}", wageEasyAwardId );
            // Complete runs only after DbDelete returns, so an exception skips it and the scope is
            // disposed uncompleted.
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                DbDelete(wageEasyAwardId);

                scope.Complete();
            }
            
        }

        // Create or update an award with the reference key provided
        public WageEasyAward MapWageEasyAward(string wageEasyAwardKey, Guid employeeTypeId, Guid workingHoursId, string description)
        {
            // Looks the key up first. A found award is reused as the object to return, and its
            // stored row is removed so that the insert below does not leave two rows for the same
            // key.
            WageEasyAward award = this.Retrieve(wageEasyAwardKey);

            if(award != null)
            {
                // The old row is deleted here, ahead of and outside the scope that wraps the
                // insert.
                this.DbDelete(award.Id);
            }
            else
            {
                award = new WageEasyAward();
            }

            // All four values are overwritten from the arguments. For example, remapping key "A1"
            // from type X to type Y leaves a single row for "A1" holding Y.
            award.WageEasyAwardKey = wageEasyAwardKey;
            award.EmployeeTypeId = employeeTypeId;
            award.WorkingHoursId = workingHoursId;
            award.Description = description;

            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                // DbCreate gives the award a new Id, so a remapped award comes back with a
                // different Id from the row it replaced.
                this.DbCreate(award);

                scope.Complete();
            }
            return award;
        }
        /// <summary>
        /// Inserts one row from the award's fields, first replacing its Id with a newly generated
        /// value; callers cannot keep an Id they set beforehand.
        /// </summary>
        private void DbCreate(WageEasyAward wageEasyAward)
        {
            log.DebugFormat( "Writing new WageEasy award record {0}", wageEasyAward.ToString() );
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The Id is assigned before the parameters are built. As a result, the
                        // caller's object carries the new Id even if the INSERT then fails.
                        wageEasyAward.Id = Guid.NewGuid().ToComb();

                        // Lists the same five columns as Columns; every value goes in through a
                        // typed parameter rather than into the SQL text.
                        command.CommandText = "INSERT INTO WageEasyAward ( Id,\r\n                                                                        EmployeeTypeId,\r\n                                                                        WorkingHoursId,\r\n                                                                        WageEasyAwardKey,\r\n                                                                        Description\r\n                                                                        ) VALUES (\r\n                                                                        @Id, \r\n                                                                        @EmployeeTypeId,\r\n                                                                        @WorkingHoursId,\r\n                                                                        @WageEasyAwardKey,\r\n                                                                        @Description)";

                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, wageEasyAward.Id);
                        DBUtilities.CreateParameter(command, "@EmployeeTypeId", DbType.Guid, wageEasyAward.EmployeeTypeId);
                        DBUtilities.CreateParameter(command, "@WorkingHoursId", DbType.Guid, wageEasyAward.WorkingHoursId);
                        DBUtilities.CreateParameter(command, "@WageEasyAwardKey", DbType.String, wageEasyAward.WageEasyAwardKey);
                        DBUtilities.CreateParameter(command, "@Description", DbType.String, wageEasyAward.Description);

                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Creates the given WageEasy award
        /// </summary>
        public void Create(WageEasyAward wageEasyAward)
        {
            // Runs the insert inside a default transaction scope that is completed only once
            // DbCreate returns. On success, the passed award holds its newly generated Id.
            log.DebugFormat( "Creating new WageEasy award {0}", wageEasyAward.ToString() );
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                DbCreate(wageEasyAward);

                scope.Complete();
            }
        }

        #endregion

        #region Retrieve functions

        /// <summary>
        /// Retrieves the WageEasyAward with the given id.
        /// </summary>
        /// <returns></returns>
        public WageEasyAward Retrieve(Guid id)
        {
            log.DebugFormat("Retrieving WageEasy award with Id {0}", id);

            // Stays null when no row matches, so an unknown Id gives null rather than an
            // exception. Only the first row read is mapped.
            WageEasyAward wageEasyAward = null;
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                // There is no catch here, so query errors reach the caller without being logged by
                // this class; the finally still closes the connection.
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(conn))
                    {
                        command.CommandText = @"SELECT WageEasyAward.* FROM WageEasyAward WHERE WageEasyAward.Id=@Id";

                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                wageEasyAward = ReadCurrentDBWageEasyAward(reader);
                            }
                            // Returning from inside the using blocks still disposes the reader and
                            // command and runs the finally before the value leaves the method.
                            return wageEasyAward;
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Searches for a WageEasy award based on the naming convention of that award in the WageEasy database
        /// </summary>
        public WageEasyAward Retrieve(string wageEasyAwardKey)
        {
            log.DebugFormat( "Retrieving WageEasy award with WageEasy award Id {0}", wageEasyAwardKey );

            // Null when the key is unknown. If several rows share a key, only the first one the
            // database returns is mapped, and the query sets no order.
            WageEasyAward wageEasyAward = null;
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(conn))
                    {
                        command.CommandText = @"SELECT WageEasyAward.* FROM WageEasyAward WHERE WageEasyAward.WageEasyAwardKey=@WageEasyAwardKey";

                        DBUtilities.CreateParameter(command, "@WageEasyAwardKey", DbType.String, wageEasyAwardKey);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                wageEasyAward = ReadCurrentDBWageEasyAward(reader);
                            }
                            return wageEasyAward;
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Checks the LorlaTorDB for existing mapped WageEasy records and adds any extra data to
        /// an incoming list of awards
        /// </summary>
        /// <param name="wageEasyAwards"></param>
        public void LoadMappingDetails(Collection<WageEasyAward> wageEasyAwards)
        {
            // A null collection does nothing. Otherwise each award costs one Retrieve by key,
            // which means one connection and one query per item.
            if(wageEasyAwards != null)
            {
                foreach (WageEasyAward wageEasyAward in wageEasyAwards)
                {
                    WageEasyAward existing = this.Retrieve(wageEasyAward.WageEasyAwardKey);
                    // Only awards that already have a stored row change: Id and the two link ids
                    // come from that row, while the incoming key and Description stay as supplied.
                    // For example, an award keyed "B2" with a stored row gets that row's Id; an
                    // award with no row keeps its own values.
                    if(existing != null)
                    {
                        wageEasyAward.Id = existing.Id;
                        wageEasyAward.EmployeeTypeId = existing.EmployeeTypeId;
                        wageEasyAward.WorkingHoursId = existing.WorkingHoursId;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves a list of all WageEasy awards currently recorded in the database
        /// </summary>
        /// <returns></returns>
        public IEnumerable<WageEasyAward> RetrieveList()
        {
            // The timing covers opening the connection, running the query and reading every row.
            // It is logged only on success, because an exception is rethrown before Stop.
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            log.Debug( "Retrieving WageEasy award list" );
            List<WageEasyAward> wageEasyAwardList = new List<WageEasyAward>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // There is no filter or ORDER BY, so every row comes back in whatever
                        // order the database chooses; an empty table yields an empty list.
                        command.CommandText = @"SELECT * FROM WageEasyAward";

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                WageEasyAward wageEasyAward = ReadCurrentDBWageEasyAward(reader);
                                wageEasyAwardList.Add(wageEasyAward);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown, so no partial list is ever returned.
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

            stopWatch.Stop();
            log.InfoFormat("WageEasy Award List Query took {0}ms", stopWatch.ElapsedMilliseconds);
            return wageEasyAwardList;
        }

        #endregion // Retrieve methods
    }
}

/*
 * Stores and queries weekly status rows in a WeeklyStatus table, each keyed by a week-ending date
 * and a group id and carrying an integer status code. Each public method opens its own connection
 * from the base GetConnection, runs one command, and closes the connection in a finally block, so
 * no connection or other state is shared between calls except the static logger. Every method that
 * reads full rows turns them into WeeklyStatus objects through ReadCurrentWeeklyStatus. Finalise
 * and Unfinalise check and change the code on the caller's object, then write it back through
 * Update.
 */
namespace Workforce.LorlaTor.Services.Database
{
    #region using...

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;

    using RENDALOR.Database.Core;

    using log4net;

    #endregion

    /// <summary>
    /// Apart from the logger, the class holds no fields of its own, so its instances keep no state
    /// between calls and differ only in the connection string passed to the base class.
    /// </summary>
    public class WeeklyStatusDbManager : BaseDBManager, Interfaces.IWeeklyStatusManager
    {
        #region Constants and Fields

        /// <summary>
        ///   The logger instance
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(WeeklyStatusDbManager));

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="WeeklyStatusDbManager"/> class.
        /// </summary>
        public WeeklyStatusDbManager()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyStatusDbManager"/> class.
        /// </summary>
        /// <param name="connectionString">The connectionstring used to connect to the db.</param>
        public WeeklyStatusDbManager(string connectionString)
            : base(connectionString)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Maps the reader's current row to a WeeklyStatus, so the caller must already have called
        /// Read and got true. The column names match the WeeklyStatus table queried elsewhere in
        /// this class. The integer code is cast straight to the enum, so a stored value with no
        /// matching member still produces an object, holding that raw number.
        /// </summary>
        public static Core.WeeklyStatus ReadCurrentWeeklyStatus(DbDataReader reader)
        {
            // Rejects a null reader before any column access.
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            return new Core.WeeklyStatus
            {
                Weekending = reader.ValueAsDateTime("WeekendingDate"),
                GroupId = reader.ValueAsUniqueIdentifier("GroupId"),
                WeeklyStatusCode = (Core.WeeklyStatusCode)reader.ValueAsInt("WeeklyStatusId")
            };
        }

        /// <summary>
        /// Delete WeeklyStatus from database
        /// </summary>
        /// <param name="weekending">the current weekending date</param>
        /// <param name="groupId">The group the status belongs to</param>
        public void Delete(DateTime weekending, Guid groupId)
        {
            // Removes every row matching both the date and the group; if none match, the call
            // completes without error.
            log.DebugFormat("Deleting WeeklyStatus record with weekending {0} with groupId {1}", weekending, groupId);
            using (var connection = this.GetConnection())
            {
                // Every method opens the connection explicitly before creating the command. The
                // finally below closes it even when the command throws, and the using statement
                // then disposes it.
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = "DELETE FROM WeeklyStatus WHERE WeekendingDate=@Weekending AND GroupId=@GroupId";

                        // Only the Date part is sent, so a time of day on the argument has no
                        // effect: 2010-09-12 14:30 is sent as 2010-09-12 00:00.
                        cmd.CreateParameter("@Weekending", DbType.DateTime, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged at warning level and rethrown unchanged, so callers
                    // still see the original exception.
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one row built from the given object. Nothing here checks for an existing row
        /// with the same date and group, and a null argument fails when its properties are read.
        /// </summary>
        public void Create(Core.WeeklyStatus weeklyStatus)
        {
            log.Debug("Writing new WeeklyStatusId record");

            using (var connection = this.GetConnection())
            {
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"INSERT INTO WeeklyStatus (
                                            WeekendingDate, WeeklyStatusId, GroupId 
                                            ) VALUES (
                                            @WeekendingDate,@WeeklyStatusId,@GroupId
                                            )";

                        // The date is typed as Date here but as DateTime in Delete and Update; in
                        // each case only the Date part of the value is sent.
                        cmd.CreateParameter("@WeekendingDate", DbType.Date, weeklyStatus.Weekending.Date);
                        // The enum value goes into an Int32 parameter, the same integer that
                        // ReadCurrentWeeklyStatus casts back.
                        cmd.CreateParameter("@WeeklyStatusId", DbType.Int32, weeklyStatus.WeeklyStatusCode);
                        cmd.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        ///   Get the weeklystatus using the weekending. Eg 12-09-2010
        /// </summary>
        /// <param name="weekending">
        /// The weekending.
        /// </param>
        /// <param name="groupId">Group that the rosters are made on.</param>
        /// <returns>The WeeklyStatus for the passed in values, or null if there is none.</returns>
        public Core.WeeklyStatus Retrieve(DateTime weekending, Guid groupId)
        {
            // Returns null for a row that doesn't exist. A DateTime.MinValue argument also returns
            // null, before any connection is opened.
            log.DebugFormat("Retrieving WeeklyStatus for week-ending {0} for group {1}", weekending, groupId);

            if (weekending == DateTime.MinValue)
                return null;

            using (var connection = this.GetConnection())
            {
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT * FROM WeeklyStatus WHERE weekendingDate=@weekendingDate AND GroupId=@GroupId";

                        cmd.CreateParameter("@weekendingDate", DbType.Date, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            // Only the first matching row is read. Returning inside the using
                            // blocks still runs the finally, so the connection is closed.
                            if (reader.Read())
                            {
                                return ReadCurrentWeeklyStatus(reader);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }

                // Reached only when the query returned no row.
                return null;
            }
        }

        /// <summary>
        /// Gives the latest week-ending date among this group's rows whose WeeklyStatusId is 11 or
        /// 12, or DateTime.MinValue when there is none. Retrieve treats that same MinValue as "no
        /// date" and returns null for it. Unlike the other methods, this one uses CreateCommand and
        /// has no catch, so errors reach the caller without being logged here.
        /// </summary>
        public DateTime RetrieveLastFinalised(Guid groupId)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateCommand())
                    {
                        // TOP 1 with a descending order keeps only the newest matching date, which
                        // is read as column 0.
                        cmd.CommandText =
                            @"SELECT TOP 1 WeekEndingDate FROM WeeklyStatus
                                            WHERE WeeklyStatusId IN (11,12) AND GroupId = @GroupId
                                            ORDER BY WeekEndingDate DESC";
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return reader.GetDateTime(0);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Lists the group's rows, newest week-ending first, limited to the given codes. None
        /// entries in the array are ignored, and an array that is empty or holds only None gives no
        /// code filter, so every row for the group is returned. A null array throws when its Length
        /// is read.
        /// </summary>
        public IEnumerable<Core.WeeklyStatus> RetrieveList(Guid groupId, Core.WeeklyStatusCode[] code)
        {
            log.DebugFormat("Retrieving WeeklyStatus list for group {0}", groupId);

            string CustomCodes = string.Empty;

            if (code.Length > 0)
            {
                // The array is sized to the count of non-None codes, so the index below fills it
                // exactly.
                var stringCode = new string[code.Count(o => o != Core.WeeklyStatusCode.None)];
                int index = 0;
                for (int i = 0; i < code.Length; i++)
                {
                    if (code[i] != Core.WeeklyStatusCode.None)
                    {
                        // Codes are written as invariant-culture integers so the SQL list does not
                        // depend on the current culture.
                        stringCode[index++] = ((int)code[i]).ToString(CultureInfo.InvariantCulture);
                    }
                }
                // For example, codes {None, 3, 5} give "3,5", and the query gains " AND
                // WeeklyStatusId IN ( 3,5)". These values are joined into the SQL text, while the
                // group id is sent as a parameter.
                CustomCodes = string.Join(",", stringCode.ToArray());
            }

            var weeklyStatusList = new Collection<Core.WeeklyStatus>();

            using (var connection = this.GetConnection())
            {
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT * FROM WeeklyStatus WHERE GroupId=@GroupId";

                        // An empty list leaves out the IN clause entirely; the query would be
                        // invalid SQL with "IN ( )".
                        if (!string.IsNullOrEmpty(CustomCodes))
                        {
                            cmd.CommandText += " AND WeeklyStatusId IN ( " + CustomCodes + ")";
                        }

                        cmd.CommandText += " ORDER BY WeekEndingDate DESC";
                        
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                weeklyStatusList.Add(ReadCurrentWeeklyStatus(reader));
                            }

                            // The whole list is built before the reader and connection close, so
                            // callers get a filled collection rather than a lazy sequence that
                            // needs an open reader.
                            return weeklyStatusList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Same as the filtered overload but with no code filter: every row for the group, newest
        /// week-ending first, fully read before returning.
        /// </summary>
        public IEnumerable<Core.WeeklyStatus> RetrieveList(Guid groupId)
        {
            log.DebugFormat("Retrieving WeeklyStatus list for group {0}", groupId);

            var weeklyStatusList = new Collection<Core.WeeklyStatus>();

            using (var connection = this.GetConnection())
            {
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT * FROM WeeklyStatus WHERE GroupId=@GroupId ORDER BY WeekEndingDate DESC";

                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                weeklyStatusList.Add(ReadCurrentWeeklyStatus(reader));
                            }

                            return weeklyStatusList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Moves any status other than Rostering back to Rostering and saves it, returning true.
        /// Null input or a status that is already Rostering returns false with no database call.
        /// The caller's object is changed before Update runs, so it keeps the new code even if
        /// Update throws.
        /// </summary>
        public bool Unfinalise(Core.WeeklyStatus weeklyStatus)
        {
            if (weeklyStatus != null)
            {
                log.DebugFormat("Unfinalising WeeklyStatus record {0} for group {1}", weeklyStatus.Weekending, weeklyStatus.GroupId);

                if (weeklyStatus.WeeklyStatusCode != Core.WeeklyStatusCode.Rostering)
                {
                    weeklyStatus.WeeklyStatusCode = Core.WeeklyStatusCode.Rostering;

                    this.Update(weeklyStatus.Weekending, weeklyStatus.GroupId, weeklyStatus);
                    return true;                    
                }
            }

            return false;
        }

        /// <summary>
        /// The only change allowed here is BeingProcessed to Finalised, saved through Update. Any
        /// other code, or null, returns false and writes nothing.
        /// </summary>
        public bool Finalise(Core.WeeklyStatus weeklyStatus)
        {
            if (weeklyStatus != null)
            {
                log.DebugFormat("Unfinalising WeeklyStatus record {0} for group {1}", weeklyStatus.Weekending, weeklyStatus.GroupId);

                if (weeklyStatus.WeeklyStatusCode == Core.WeeklyStatusCode.BeingProcessed)
                {
                    weeklyStatus.WeeklyStatusCode = Core.WeeklyStatusCode.Finalised;

                    this.Update(weeklyStatus.Weekending, weeklyStatus.GroupId, weeklyStatus);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Changes only the status code of the row matching the date and group. The affected-row
        /// count is not checked, so the call returns normally even when no row matches.
        /// </summary>
        public void Update(DateTime weekending, Guid groupId, Core.WeeklyStatus weeklyStatus)
        {
            log.Debug("Updating WeeklyStatus record");

            using (var connection = this.GetConnection())
            {
                connection.Open();
                try
                {
                    using (var cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"UPDATE WeeklyStatus SET
                                            WeeklyStatusId=@WeeklyStatusId
                                            WHERE WeekEndingDate=@Weekending AND GroupId=@GroupId";

                        cmd.CreateParameter("@Weekending", DbType.DateTime, weekending.Date);
                        // The code is taken from the object, while the row is chosen by the
                        // separate date and group arguments, so these may point to a different row
                        // than the object's own key.
                        cmd.CreateParameter("@WeeklyStatusId", DbType.Int32, weeklyStatus.WeeklyStatusCode);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        cmd.ExecuteNonQuery();

                        // Runs only after the command succeeds. The object then carries the key it
                        // was saved under, including the argument's full date and time rather than
                        // only the Date part used in the query.
                        weeklyStatus.Weekending = weekending;
                        weeklyStatus.GroupId = groupId;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        #endregion
    }
}

/*
 * Stores and reads time-and-attendance adjustment data in two tables: adjustment reasons, kept as
 * rows of the shared Code table under one fixed CodesMasterID, and adjustment audit records, kept
 * in AuditTAAdjustments. Every public method opens its own connection from GetConnection, runs one
 * parameterised command and closes the connection again, so no two calls share a connection or a
 * transaction. Create first calls NextSequenceNumber on a separate connection, then inserts the
 * reason with that sequence, which places it after the existing reasons in RetrieveReasons order.
 * ReadCurrentAdjustment maps one AuditTAAdjustments row and is used by both adjustment reads, over
 * the same columns that WriteAdjustment inserts.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using log4net;
using System.Data.Common;
using System.Data;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Services.Database
{
    public class TimeAttendanceAdjustmentDbManager : BaseDBManager, ITimeAttendanceAdjustmentManager
    {
        /// <summary>
        /// One logger per declaring type, found by reflection, so log output is tagged with this
        /// class name. It is static because ReadCurrentAdjustment, which is static, logs through it
        /// as well.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Partitions the Code table. Every reason query here filters or inserts on this value, so
        /// Create, Delete(string), RetrieveReasons and NextSequenceNumber all act only on
        /// adjustment reasons and not on other code lists stored in the same table.
        /// </summary>
        public static readonly Guid AdjustmentReasonsCodesMasterID = new Guid("051FEBB0-1FDC-4311-AA6D-9E4C00BFAE2E");

        /// <summary>
        /// Only logs construction. The connection that GetConnection returns is decided by
        /// BaseDBManager.
        /// </summary>
        public TimeAttendanceAdjustmentDbManager()
        {
            log.Debug("Constructing TimeAttendanceAdjustmentDBManager");
        }

        /// <summary>
        /// Passes the connection string to BaseDBManager, which then supplies it to every
        /// GetConnection call in this class.
        /// </summary>
        public TimeAttendanceAdjustmentDbManager(string connectionString)
            : base(connectionString)
        {
            log.Debug("Constructing TimeAttendanceAdjustmentDBManager");
        }

        /// <summary>
        /// Returns the next Sequence for the adjustment-reason list. It reads MAX over every row
        /// under the master ID, including rows marked IsNoLongerUsed, so a retired reason's
        /// sequence is never handed out again.
        /// </summary>
        private int NextSequenceNumber()
        {
            //Always ensure a new sequence is added to the end
            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // COALESCE turns the NULL that MAX gives on an empty set into -1. With no
                        // reasons, the result is -1 + 1 = 0. With existing sequences 0, 1 and 4,
                        // it is 4 + 1 = 5.
                        cmd.CommandText = @"SELECT COALESCE(MAX(Sequence), -1)+1 FROM Code WHERE CodesMasterID = @MasterId";

                        DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, AdjustmentReasonsCodesMasterID);

                        // ExecuteScalar returns the single computed value as an object. Converting
                        // with the invariant culture keeps the conversion independent of the
                        // thread's regional settings.
                        return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }				
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    // A bare throw rethrows the original exception with its stack trace intact
                    // after the warning is logged. The finally block still closes the connection.
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Adds a reason with the given description and returns its new Id. The sequence is fetched
        /// on its own connection before this insert opens a second one, so the two steps are not
        /// one atomic operation.
        /// </summary>
        public Guid Create(string description)
        {
            log.DebugFormat("Creating new adjustment reason in database with description: {0}", description);

            int sequence = NextSequenceNumber();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // New rows are written with IsStatic = 1, IsNoLongerUsed = 0 and
                        // UpdateNumber = 0. The IsNoLongerUsed value makes the reason visible to
                        // RetrieveReasons at once, and Update counts up from this UpdateNumber.
                        cmd.CommandText = @"INSERT INTO Code (Id, CodesMasterID, Description, Sequence, IsStatic, IsNoLongerUsed, UpdateNumber)
                                            VALUES (@Id, @MasterId, @Description, @Sequence, 1, 0, 0)";

                        // The Id is generated here rather than by the database, so the same value
                        // is bound to @Id and returned to the caller once ExecuteNonQuery
                        // succeeds.
                        Guid id = Guid.NewGuid().ToComb();

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, AdjustmentReasonsCodesMasterID);
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, description);
                        DBUtilities.CreateParameter(cmd, "@Sequence", DbType.Int32, sequence);

                        cmd.ExecuteNonQuery();

                        return id;
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }    
            }
        }

        /// <summary>
        /// Removes the Code row with this Id. Unlike the description overload, the filter does not
        /// include the master ID, so it matches by Id alone. If no row matches, nothing happens and
        /// no error is raised.
        /// </summary>
        public void Delete(Guid id)
        {
            log.DebugFormat("Deleting adjustments reason from the database with id {0}", id);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM Code WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }            
        }

        /// <summary>
        /// Removes every adjustment reason whose description equals the argument. If several
        /// reasons share that description, all of them go. If none matches, the statement affects
        /// no rows.
        /// </summary>
        public void Delete(string description)
        {
            log.DebugFormat("Deleting adjustments reasons from database with description: {0}", description);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM Code WHERE Description = @Description AND CodesMasterID = @MasterId";

                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, description);
                        DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, AdjustmentReasonsCodesMasterID);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }            
        }

        /// <summary>
        /// Replaces a code's description by Id while keeping the previous text. Like Delete(Guid),
        /// the update is not restricted to the adjustment-reason master ID.
        /// </summary>
        public void Update(Guid id, string description)
        {
            log.DebugFormat("Updating reason description with id {0} and description {1}", id, description);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // SQL evaluates every right-hand side against the row's values before the
                        // update, so OriginalDescription receives the old Description. For
                        // example, "Late" renamed to "Late arrival" leaves OriginalDescription
                        // "Late" and moves UpdateNumber from 0 to 1. A second rename then
                        // overwrites OriginalDescription with "Late arrival".
                        cmd.CommandText = "UPDATE Code SET OriginalDescription=Description, Description=@Description, UpdateNumber=UpdateNumber+1 WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, description);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Looks up a single description by Id. When no row matches, it returns string.Empty
        /// instead of null.
        /// </summary>
        public string RetrieveReason(Guid id)
        {
            log.DebugFormat("Retriving the adjustment reason for id {0}", id);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT Description FROM Code WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Returning from inside the using and try blocks still disposes the
                            // reader and command and runs the finally block, which closes the
                            // connection.
                            if (reader.Read())
                            {
                                return DBUtilities.ValueAsString(reader, "Description");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
            
            // This point is reached only when Read found no row, because a match returns from
            // inside the loop.
            log.Debug("Returned no records");

            return string.Empty;
        }

        /// <summary>
        /// Builds the active reason list for the master ID in Sequence order. Rows with
        /// IsNoLongerUsed set are left out. When nothing matches, an empty collection is returned
        /// rather than null.
        /// </summary>
        public Collection<ICode> RetrieveReasons()
        {
            log.Debug("Retrieving all adjustment reason from the database");

            Collection<ICode> reasonList = new Collection<ICode>();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT * FROM Code WHERE CodesMasterID = @MasterId AND IsNoLongerUsed = 0 ORDER BY Sequence";

                        DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, AdjustmentReasonsCodesMasterID);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Only Id, Description and IsStatic are copied into each BaseCode.
                                // Other Code columns, such as Sequence and UpdateNumber, are
                                // selected but not carried over.
                                BaseCode reason = new BaseCode { Id = DBUtilities.ValueAsUniqueIdentifier(reader, "Id"),
                                               Description = DBUtilities.ValueAsString(reader,"Description"),
                                               IsStatic = DBUtilities.ValueAsBoolean(reader, "IsStatic")};
                                reasonList.Add(reason);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

            return reasonList;
        }		
				
        /// <summary>
        /// Maps the row the reader is currently on. The caller must already have called Read and
        /// got true, because this method never advances the reader itself.
        /// </summary>
        public static TimeAttendanceAdjustment ReadCurrentAdjustment(DbDataReader reader)
        {
            log.Debug("Reading current adjustment reason from the recordset");

            if (reader == null)
            {
                log.Debug("Need a valid reader object");

                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            // The nested initialisers without new, such as AdjustmentReason = { Id = ... } and
            // Initial = { Clock = { ... } }, assign into objects that already exist. The
            // TimeAttendanceAdjustment instance must therefore come with AdjustmentReason,
            // Initial, Adjusted and their Clock, Break1 and Break2 members already created, or
            // these assignments throw NullReferenceException.
            var record = new TimeAttendanceAdjustment
                             {
                                 Id = DBUtilities.ValueAsUniqueIdentifier(reader, "Id"),
                                 UserId = DBUtilities.ValueAsUniqueIdentifier(reader, "UserId"),
                                 Source = (TimeAttendanceAdjustmentSource)DBUtilities.ValueAsInt(reader, "SourceId"),
                                 AdjustmentReason = { Id = DBUtilities.ValueAsUniqueIdentifier(reader, "AdjustReasonId") },
                                 AuditDateTime = DBUtilities.ValueAsDateTime(reader, "AuditDateTime"),
                                 Initial =
                                     {
                                         Clock =
                                             {
                                                 Start = DBUtilities.ValueAsDateTime(reader, "InitialStartTime"),
                                                 End =
                                                     DBUtilities.ValueAsDateTime(reader, "InitialEndTime")
                                             },
                                         Break1 =
                                             {
                                                 Start =
                                                     DBUtilities.ValueAsDateTime(reader, "InitialBreakStart1"),
                                                 End = DBUtilities.ValueAsDateTime(reader, "InitialBreakEnd1")
                                             },
                                         Break2 =
                                             {
                                                 Start =
                                                     DBUtilities.ValueAsDateTime(reader, "InitialBreakStart2"),
                                                 End = DBUtilities.ValueAsDateTime(reader, "InitialBreakEnd2")
                                             }
                                     },
                                 Adjusted =
                                     {
                                         Clock =
                                             {
                                                 Start = DBUtilities.ValueAsDateTime(reader, "AdjStartTime"),
                                                 End = DBUtilities.ValueAsDateTime(reader, "AdjEndTime")
                                             },
                                         Break1 =
                                             {
                                                 Start = DBUtilities.ValueAsDateTime(reader, "AdjBreakStart1"),
                                                 End = DBUtilities.ValueAsDateTime(reader, "AdjBreakEnd1")
                                             },
                                         Break2 =
                                             {
                                                 Start = DBUtilities.ValueAsDateTime(reader, "AdjBreakStart2"),
                                                 End = DBUtilities.ValueAsDateTime(reader, "AdjBreakEnd2")
                                             }
                                     },
                                 AreaId = DBUtilities.ValueAsUniqueIdentifier(reader, "AreaId"),
                                 EmployeeId = DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeId"),
                                 RosterDetailId = DBUtilities.ValueAsUniqueIdentifier(reader, "RosterDetailId"),
                                 AdjustmentType = (TimeAttendanceAdjustmentType)DBUtilities.ValueAsInt(reader, "AdjustmentType")
                             };

            // The SourceId and AdjustmentType integers are cast straight to their enums. A C# enum
            // cast does not check the value, so an unknown stored number yields an unnamed enum
            // value rather than an error.
            return record;
        }

        /// <summary>
        /// Returns every AuditTAAdjustments row in whatever order the database supplies, with no
        /// filter. There is no try/catch here, so failures propagate without the warning log the
        /// other methods write.
        /// </summary>
        public Collection<TimeAttendanceAdjustment> RetrieveAdjustments()
        {
            log.Debug("Retrieving list of adjustements");

            var adjustments = new Collection<TimeAttendanceAdjustment>();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                {
                    cmd.CommandText = "SELECT * FROM AuditTAAdjustments";

                    // CommandBehavior.CloseConnection makes disposing the reader close the
                    // connection as well. The surrounding using on the connection disposes it
                    // afterwards either way.
                    using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            adjustments.Add(ReadCurrentAdjustment(reader));
                        }
                    }
                }
            }

            return adjustments;
        }

        /// <summary>
        /// Returns the matching audit record, or null when no row has this Id. This differs from
        /// RetrieveReason, which returns an empty string on a miss.
        /// </summary>
        public TimeAttendanceAdjustment RetrieveAdjustment(Guid id)
        {
            log.DebugFormat("Retrieving adjustment record for id {0}", id);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                {
                    cmd.CommandText = "SELECT * FROM AuditTAAdjustments WHERE Id=@Id";

                    DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                    using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        if (reader.Read())
                        {
                            return ReadCurrentAdjustment(reader);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts a new audit row. The log call dereferences adjustment first, so a null argument
        /// fails with NullReferenceException before any connection is opened. ToShortDateString
        /// formats the date in the current culture.
        /// </summary>
        public void WriteAdjustment(TimeAttendanceAdjustment adjustment)
        {
            log.DebugFormat("Writing adjustment reasons for roster detail {0}: AuditDate {1}", 
                adjustment.RosterDetailId, adjustment.AuditDateTime.ToShortDateString());

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The caller's Id is overwritten with a fresh value before the insert
                        // runs. The passed-in object therefore carries the new Id afterwards, even
                        // if ExecuteNonQuery later throws.
                        adjustment.Id = Guid.NewGuid().ToComb();
                        cmd.CommandText = @"INSERT INTO AuditTAAdjustments
                               (Id, [UserId],[SourceId],[AdjustReasonId],[AuditDateTime],
                               [InitialStartTime],[InitialEndTime],[InitialBreakStart1] ,[InitialBreakEnd1],
                               [InitialBreakStart2],[InitialBreakEnd2],
                               [AdjStartTime],[AdjEndTime],[AdjBreakStart1],
                               [AdjBreakEnd1] ,[AdjBreakStart2],[AdjBreakEnd2],
                               [AreaId],[EmployeeId], [RosterDetailId], [AdjustmentType])
                         VALUES
                               (@Id, @UserId,@SourceId,@AdjustReasonId,@AuditDateTime,
                               @InitialStartTime,@InitialEndTime,@InitialBreakStart1,
                               @InitialBreakEnd1,@InitialBreakStart2,@InitialBreakEnd2,
                               @AdjStartTime,@AdjEndTime,@AdjBreakStart1,
                               @AdjBreakEnd1,@AdjBreakStart2,@AdjBreakEnd2,
                               @AreaId,@EmployeeId,@RosterDetailId,@AdjustmentType)";

                        // The reason Id, all date-time fields and RosterDetailId go through
                        // NullIfDefault, while Id, UserId, AreaId and EmployeeId are bound as they
                        // are. Keep this split in step with how ReadCurrentAdjustment reads the
                        // same columns.
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, adjustment.Id);
                        DBUtilities.CreateParameter(cmd, "@UserId", DbType.Guid, adjustment.UserId);
                        DBUtilities.CreateParameter(cmd, "@SourceId", DbType.Int32, (int)adjustment.Source);
                        DBUtilities.CreateParameter(cmd, "@AdjustReasonId", DbType.Guid, adjustment.AdjustmentReason.Id.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AuditDateTime", DbType.DateTime, adjustment.AuditDateTime.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@InitialStartTime", DbType.DateTime, adjustment.Initial.Clock.Start.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@InitialEndTime", DbType.DateTime, adjustment.Initial.Clock.End.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@InitialBreakStart1", DbType.DateTime, adjustment.Initial.Break1.Start.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@InitialBreakEnd1", DbType.DateTime, adjustment.Initial.Break1.End.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@InitialBreakStart2", DbType.DateTime, adjustment.Initial.Break2.Start.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@InitialBreakEnd2", DbType.DateTime, adjustment.Initial.Break2.End.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AdjStartTime", DbType.DateTime, adjustment.Adjusted.Clock.Start.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AdjEndTime", DbType.DateTime, adjustment.Adjusted.Clock.End.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AdjBreakStart1", DbType.DateTime, adjustment.Adjusted.Break1.Start.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AdjBreakEnd1", DbType.DateTime, adjustment.Adjusted.Break1.End.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AdjBreakStart2", DbType.DateTime, adjustment.Adjusted.Break2.Start.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AdjBreakEnd2", DbType.DateTime, adjustment.Adjusted.Break2.End.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, adjustment.AreaId);
                        DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, adjustment.EmployeeId);
                        DBUtilities.CreateParameter(cmd, "@RosterDetailId", DbType.Guid, adjustment.RosterDetailId.NullIfDefault());
                        // AdjustmentType is sent as the enum's integer value under DbType.Byte,
                        // and ReadCurrentAdjustment reads it back with ValueAsInt.
                        DBUtilities.CreateParameter(cmd, "@AdjustmentType", DbType.Byte, (int)adjustment.AdjustmentType);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message, e);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}

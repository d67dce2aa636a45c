/*
 * Stores and reads daily revenue rows, each keyed by revenue date and revenue stream id, for a
 * site's revenue streams, and folds hourly revenue into those daily rows. Public methods open
 * their own connection per call through the base manager's GetConnection, run one parameterised
 * SQL command, and close the connection in a finally block. Create, UpdateRevenueStreamForecast
 * and UpdateRevenueStreamActual are upserts: they fall back to an insert when no row exists, and
 * the last two do so by calling Create. CopyFromHourly runs an update and then an insert inside
 * one transaction scope so that each stream ends up with one daily total.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Transactions;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Implements IRevenueManager on top of BaseDBManager. It keeps no instance state beyond what
    /// the base class holds, so each call stands alone.
    /// </summary>
    public class RevenueDbManager : BaseDBManager, IRevenueManager
    {
        /// <summary>
        /// One logger shared by every instance. Failures are logged at Warn level and then
        /// rethrown, so callers still see the original exception.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RevenueDbManager));

        /// <summary>
        /// Relies on the base class's default connection setup.
        /// </summary>
        public RevenueDbManager() { }

        /// <summary>
        /// Passes the connection string to the base class, which GetConnection uses for every
        /// command below.
        /// </summary>
        public RevenueDbManager(string connectionString)
            : base(connectionString)
        { }


        /// <summary>
        /// Inserts one new row without checking for an existing one, so callers go through Create,
        /// which looks the key up first. Any database error is logged and rethrown, and the
        /// connection is closed in every case.
        /// </summary>
        private void DbCreate(Revenue revenue)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "INSERT INTO Revenue (RevStreamID, RevenueDate, EstimatedRevenueAmount, \r\n                                             ActualRevenueAmount, EstimatedInputTypeCodeID, ActualInputTypeCodeID, \r\n                                            SystemComments, LORLATORAdjustInd)\r\n                                            VALUES (@RevStreamID, @RevenueDate, @EstimatedRevenueAmount, \r\n                                            @ActualRevenueAmount, @EstimatedInputTypeCodeID, @ActualInputTypeCodeID, \r\n                                            @SystemComments, @LORLATORAdjustInd)";

                        // Only the parameters named in the INSERT text are used by the statement.
                        // The date is truncated with .Date so the stored key matches the
                        // DbType.Date lookups in Retrieve and Update.
                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenue.RevenueStream.Id);
                        DBUtilities.CreateParameter(cmd, "@RevenueDate", DbType.Date, revenue.RevenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@EstimatedRevenueAmount", DbType.Currency, revenue.EstimatedRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@ActualRevenueAmount", DbType.Currency, revenue.ActualRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@EstimatedInputTypeCodeID", DbType.Int32, revenue.EstimatedInputTypeCode);
                        DBUtilities.CreateParameter(cmd, "@ActualInputTypeCodeID", DbType.Int32, revenue.ActualInputTypeCode);
                        // SystemComments goes through DBUtilities.NullIfDefault before binding, as
                        // it does in Update.
                        DBUtilities.CreateParameter(cmd, "@SystemComments", DbType.String, DBUtilities.NullIfDefault(revenue.SystemComments));
                        DBUtilities.CreateParameter(cmd, "@LORLATORAdjustInd", DbType.Boolean, revenue.AdjustmentIndicator);
                        DBUtilities.CreateParameter(cmd, "@RevStreamSiteID", DbType.Guid, revenue.RevenueStream.Site.Id);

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
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Upsert by (RevenueDate, RevenueStream.Id). If Retrieve finds no row, the record is
        /// inserted. Otherwise Update overwrites the amounts and input codes and bumps UpdateNumber
        /// both in the database and on the passed object. The check and the write use separate
        /// connections, with no transaction around them.
        /// </summary>
        public void Create(Revenue revenue)
        {
            log.Debug("Creating revenue record");

            if (Retrieve(revenue.RevenueDate, revenue.RevenueStream.Id) == null)
            {
                DbCreate(revenue);
            }
            else
            {
                Update(revenue.RevenueDate, revenue.RevenueStream.Id, revenue);
            }
        }

        /// <summary>
        /// Maps the reader's current row into a new Revenue, so the caller must already have called
        /// Read and got true. It writes into rev.RevenueStream without creating it, so the Revenue
        /// constructor has to supply a non-null stream. The integer input codes are cast straight
        /// to their enums, and C# allows this for any integer value, including ones no enum member
        /// names.
        /// </summary>
        public static Revenue ReadCurrentRevenueRecord(DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            var rev = new Revenue();

            rev.RevenueStream.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "RevStreamID");
            rev.RevenueStream.Description = DBUtilities.ValueAsString(reader, "Description");
            rev.RevenueDate = DBUtilities.ValueAsDateTime(reader, "RevenueDate");
            rev.EstimatedRevenueAmount = DBUtilities.ValueAsDecimal(reader, "EstimatedRevenueAmount");
            rev.ActualRevenueAmount = DBUtilities.ValueAsDecimal(reader, "ActualRevenueAmount");
            rev.EstimatedInputTypeCode = (RevenueEstimatedInputMethod)DBUtilities.ValueAsInt(reader, "EstimatedInputTypeCodeId");
            rev.ActualInputTypeCode = (RevenueActualInputMethod)DBUtilities.ValueAsInt(reader, "ActualInputTypeCodeId");
            rev.SystemComments = DBUtilities.ValueAsString(reader, "SystemComments");
            rev.UpdateNumber = DBUtilities.ValueAsInt(reader, "UpdateNumber");
            rev.AdjustmentIndicator = DBUtilities.ValueAsBoolean(reader, "LORLATORAdjustInd");
            
            return rev;
        }

        /// <summary>
        /// Returns every revenue row for the site's streams whose date lies in the inclusive range
        /// from startDate to endDate. Dates are bound as DbType.Date, so times of day are dropped.
        /// An empty range gives an empty collection, not null. The whole result is read into memory
        /// before the connection closes, so the caller can enumerate it afterwards.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Revenue> RetrieveList(Guid siteId, DateTime startDate, DateTime endDate)
        {
            log.DebugFormat("Retrieving revenue list for dates from {0} to {1} for site {2}", startDate, endDate, siteId);

            var list = new Collection<Revenue>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // Revenue columns are joined to the stream columns listed in
                        // RevenueStreamDbManager.RevenueStreamColumns. ReadCurrentRevenueRecord
                        // can then read the stream's Description from the same row.
                        cmd.CommandText = "SELECT Revenue.*, " + RevenueStreamDbManager.RevenueStreamColumns +
                                          "  FROM Revenue \r\n                                            INNER JOIN RevenueStream ON RevenueStream.Id = Revenue.RevStreamID \r\n                                            \r\n                                            WHERE (RevenueDate >= @StartDate AND RevenueDate <= @EndDate) AND RevenueStream.SiteId=@SiteId";
                        DBUtilities.CreateParameter(cmd, "@StartDate", DbType.Date, startDate);
                        DBUtilities.CreateParameter(cmd, "@EndDate", DbType.Date, endDate);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(ReadCurrentRevenueRecord(reader));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Builds a seven-day window that ends on the weekending date. With a Sunday as weekending,
        /// AddDays(-6) gives the Monday before, and both ends are inclusive, so the window holds
        /// Monday through Sunday.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Revenue> RetrieveListForWeekending(Guid siteId, DateTime weekending)
        {
            log.DebugFormat("Retrieve current revenue for the weekending {0}", weekending.ToShortDateString());
        
            return RetrieveList(siteId, weekending.Date.AddDays(-6), weekending.Date);
        }

        /// <summary>
        /// Returns one aggregated Revenue per date in the roster's week, covering only the days the
        /// roster applies to. Only RevenueDate, EstimatedRevenueAmount and ActualRevenueAmount are
        /// filled in, with no stream or update number. The SiteId parameter comes from
        /// roster.Area.SiteId.
        /// </summary>
        public Collection<Revenue> RetrieveRosterRevenueList(Roster roster)
        {
            log.DebugFormat("Retrieving roster revenue list for roster: {0}", roster.Description);

            var list = new Collection<Revenue>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // Each revenue row of a stream tied to the roster's area counts toward its
                        // date, weighted by that area's RevenuePercent. For example, estimated
                        // revenue of 1000 with RevenuePercent 0.25 adds 250. A stream qualifies in
                        // one of three ways. If the area's stream is the site's top-level stream
                        // (RevGroupId IS NULL), every stream of the site counts. Streams grouped
                        // under the area's stream count. The area's stream itself counts. UNION
                        // removes duplicate ids, so a stream matching more than one branch is
                        // summed once per area stream.
                        cmd.CommandText = @"SELECT r.revenuedate,
                                        sum(r.estimatedrevenueamount * ARS.RevenuePercent) as estimatedrevenueamount,
                                        sum(r.actualrevenueamount * ARS.RevenuePercent) as actualrevenueamount
                                        FROM roster ros, AreaRevenueStreams ARS, revenue r
                                        WHERE 
                                        ros.id = @RosterId
                                        and ars.areaid = ros.areaid
                                        and r.revenuedate between ros.weekstartingdate and ros.weekendingdate
                                        AND r.revstreamid in
                                        (
                                            select rs1.id from revenuestream rs1 where ars.revenuestreamid  = (SELECT id FROM RevenueStream WHERE RevGroupId IS NULL AND SiteId=@SiteId) AND rs1.SiteId=@SiteId
                                            union
                                            select rs2.id from revenuestream rs2 where rs2.revgroupid = ars.revenuestreamid AND rs2.SiteId=@SiteId
                                            union
                                            select rs3.id from revenuestream rs3 where rs3.id = ars.revenuestreamid AND rs3.SiteId=@SiteId
                                        )
                                        GROUP BY RevenueDate";
                        DBUtilities.CreateParameter(cmd, "@RosterId", DbType.Guid, roster.Id);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, roster.Area.SiteId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Days are filtered here rather than in SQL. A date the roster
                                // does not cover is read and then dropped, so it adds nothing to
                                // the list.
                                var date = DBUtilities.ValueAsDateTime(reader, "RevenueDate");

                                if (roster.IsValidForDayOfWeek(date.DayOfWeek))
                                {
                                    var revenue = new Revenue();
                                    revenue.ActualRevenueAmount = DBUtilities.ValueAsDecimal(reader, "ActualRevenueAmount");
                                    revenue.EstimatedRevenueAmount = DBUtilities.ValueAsDecimal(reader, "EstimatedRevenueAmount");
                                    revenue.RevenueDate = date;
                                    list.Add(revenue);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Looks up the single row for a date and stream. The date is truncated to midnight first,
        /// so any time of day on revenueDate still matches. When a row is found, it is returned
        /// from inside the using blocks, and the finally block still closes the connection. Null
        /// means no row exists, and Create relies on that to choose between insert and update.
        /// </summary>
        public Revenue Retrieve(DateTime revenueDate, Guid revenueStreamId)
        {
            log.DebugFormat("Retrieving revenue record from database with date {0} and stream {1}", revenueDate, revenueStreamId);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT Revenue.*, " + RevenueStreamDbManager.RevenueStreamColumns +
                                          "  FROM Revenue \r\n                                            INNER JOIN RevenueStream ON RevenueStream.Id = Revenue.RevStreamID\r\n                                            WHERE Revenue.RevenueDate=@RevenueDate AND Revenue.RevStreamId=@RevStreamId";
                        DBUtilities.CreateParameter(cmd, "@RevenueDate", DbType.Date, revenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenueStreamId);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentRevenueRecord(reader);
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
                    conn.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites the amounts, input codes and comments of the row chosen by the revenueDate
        /// and revenueStreamId arguments. The key fields of the passed revenue are not used to find
        /// the row. A key that matches nothing updates zero rows without raising an error.
        /// </summary>
        public void Update(DateTime revenueDate, Guid revenueStreamId, Revenue revenue)
        {
            log.DebugFormat("Updating revenue record with date {0} streamId {1}", revenueDate, revenueStreamId);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // UpdateNumber is incremented inside SQL from its stored value, so
                        // concurrent updates each add one.
                        cmd.CommandText = "UPDATE Revenue SET\r\n                                                EstimatedRevenueAmount = @EstimatedRevenueAmount, \r\n                                                ActualRevenueAmount = @ActualRevenueAmount, \r\n                                                EstimatedInputTypeCodeID = @EstimatedInputTypeCodeID, \r\n                                                ActualInputTypeCodeID = @ActualInputTypeCodeID, \r\n                                                SystemComments = @SystemComments, \r\n                                               UpdateNumber = UpdateNumber + 1\r\n                                             WHERE RevenueDate=@RevenueDate AND RevStreamId=@RevStreamId";

                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenueStreamId);
                        DBUtilities.CreateParameter(cmd, "@RevenueDate", DbType.Date, revenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@EstimatedRevenueAmount", DbType.Currency, revenue.EstimatedRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@ActualRevenueAmount", DbType.Currency, revenue.ActualRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@EstimatedInputTypeCodeID", DbType.Int32, revenue.EstimatedInputTypeCode);
                        DBUtilities.CreateParameter(cmd, "@ActualInputTypeCodeID", DbType.Int32, revenue.ActualInputTypeCode);
                        DBUtilities.CreateParameter(cmd, "@SystemComments", DbType.String, DBUtilities.NullIfDefault(revenue.SystemComments));
                        DBUtilities.CreateParameter(cmd, "@LORLATORAdjustInd", DbType.Boolean, revenue.AdjustmentIndicator);
                        DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, revenue.UpdateNumber);

                        cmd.ExecuteNonQuery();
                        // Keeps the in-memory counter in step with the UpdateNumber + 1 done by
                        // the statement.
                        revenue.UpdateNumber++;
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
        /// Writes an estimated (forecast) amount for the revenue's stream and date. With
        /// overwriteExisting, the stored estimate is replaced. Without it, the new value is added
        /// to the old one: an existing 500 with an incoming 200 gives 200 when overwriting and 700
        /// when adding. When no row matches, a new one is created through Create holding only the
        /// estimate fields.
        /// </summary>
        public void UpdateRevenueStreamForecast(Revenue revenue, bool overwriteExisting)
        {
            log.DebugFormat("Upating revenue stream forecast record with revenue stream id {0} and overwrite exisiting being {1}", revenue.RevenueStream.Id, overwriteExisting);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    // These assignments change the caller's object before the SQL runs, so the
                    // caller sees PosImport and a cleared adjustment flag even if the command then
                    // fails.
                    revenue.ActualInputTypeCode = RevenueActualInputMethod.PosImport;
                    revenue.AdjustmentIndicator = false;
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        var sb = new System.Text.StringBuilder();
                        sb.Append("UPDATE Revenue SET ");

                        if (overwriteExisting)
                            sb.Append("EstimatedRevenueAmount = @EstimatedRevenueAmount,");
                        else
                            sb.Append("EstimatedRevenueAmount = EstimatedRevenueAmount + @EstimatedRevenueAmount,");

                        // RevenueDate is set to the same value the WHERE clause matches on, so the
                        // key is left unchanged. LORLATORAdjustInd is cleared in the database to
                        // match the flag cleared on the object above.
                        sb.Append(@"RevenueDate = @RevenueDate,
                                    EstimatedInputTypeCodeID = @EstimatedInputTypeCodeID,
                                    LORLATORAdjustInd = 0,
                                    UpdateNumber = UpdateNumber + 1
                                    WHERE RevStreamId = @RevStreamId AND RevenueDate = @RevenueDate");
                        
                        cmd.CommandText = sb.ToString();

                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenue.RevenueStream.Id);
                        DBUtilities.CreateParameter(cmd, "@RevenueDate", DbType.Date, revenue.RevenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@EstimatedRevenueAmount", DbType.Currency, revenue.EstimatedRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@EstimatedInputTypeCodeID", DbType.Int32, revenue.EstimatedInputTypeCode);

                        var updateResultCount = cmd.ExecuteNonQuery();

                        // Zero affected rows is taken to mean the row is missing. Create runs on
                        // its own connection while this one is still open. It checks again with
                        // Retrieve, so a row that appears in between is updated, not inserted
                        // twice.
                        if (updateResultCount == 0)  // There was no record found to update so create a new one
                        {
                            // The new record takes only the stream id, date, estimate and estimate
                            // input code. Its actual amount and input code are left at the Revenue
                            // defaults.
                            var newRevenue = new Revenue();
                            newRevenue.RevenueStream.Id = revenue.RevenueStream.Id;
                            newRevenue.RevenueDate = revenue.RevenueDate;
                            newRevenue.EstimatedRevenueAmount = revenue.EstimatedRevenueAmount;
                            newRevenue.EstimatedInputTypeCode = revenue.EstimatedInputTypeCode;
                            newRevenue.AdjustmentIndicator = revenue.AdjustmentIndicator;

                            Create(newRevenue);
                        }
                        else
                        {
                            // Mirrors the UpdateNumber + 1 done in SQL for the row that was
                            // changed.
                            revenue.UpdateNumber++;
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
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Writes an actual amount the same way UpdateRevenueStreamForecast writes an estimate: it
        /// replaces the stored value or adds to it depending on overwriteExisting. The result is
        /// kept in a local variable so the fallback can run after this connection has been closed.
        /// </summary>
        public void UpdateRevenueStreamActual(Revenue revenue, bool overwriteExisting)
        {
            log.DebugFormat("Updating revenue stream id {0} for date {1} to {2:c} and overwrite exisiting being {3}",
                revenue.RevenueStream.Id, revenue.RevenueDate, revenue.ActualRevenueAmount, overwriteExisting);

            var result = 0;
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    // As in the forecast path, the caller's object is changed before the update
                    // runs.
                    revenue.ActualInputTypeCode = RevenueActualInputMethod.PosImport;
                    revenue.AdjustmentIndicator = false;

                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        var sb = new System.Text.StringBuilder();
                        sb.Append("UPDATE Revenue SET ");

                        if (overwriteExisting)
                            sb.Append("ActualRevenueAmount = @ActualRevenueAmount,");
                        else
                            sb.Append("ActualRevenueAmount = ActualRevenueAmount + @ActualRevenueAmount,");

                        sb.Append(@"RevenueDate = @RevenueDate,
                                    ActualInputTypeCodeID = @ActualInputTypeCodeID,
                                    LORLATORAdjustInd = 0,
                                    UpdateNumber = UpdateNumber + 1
                                    WHERE RevStreamId = @RevStreamId AND RevenueDate = @RevenueDate");
                        
                        cmd.CommandText = sb.ToString();

                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenue.RevenueStream.Id);
                        DBUtilities.CreateParameter(cmd, "@RevenueDate", DbType.Date, revenue.RevenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@EstimatedRevenueAmount", DbType.Currency, revenue.EstimatedRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@ActualRevenueAmount", DbType.Currency, revenue.ActualRevenueAmount);
                        DBUtilities.CreateParameter(cmd, "@ActualInputTypeCodeID", DbType.Int32, revenue.ActualInputTypeCode);
                        
                        result = cmd.ExecuteNonQuery();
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

            // Zero rows updated leads to an insert only when RetrieveAdjustmentIndicator returns
            // 0. That covers the case where no row exists at all.
            if (result == 0)
            {
                // Need to check whether the record exists because the adjustment indicator trigger may have
                // prevented the revenue record from being updated (i.e. because this was an actual entry 
                // when a forecast already existed).
                if (RetrieveAdjustmentIndicator(revenue.RevenueStream.Id, revenue.RevenueDate) == 0)
                {
                    // Only the actual-side fields are copied into the new record, so its estimate
                    // stays at the Revenue default.
                    var record = new Revenue();
                    record.RevenueStream.Id = revenue.RevenueStream.Id;
                    record.RevenueDate = revenue.RevenueDate;
                    record.ActualRevenueAmount = revenue.ActualRevenueAmount;
                    record.ActualInputTypeCode = revenue.ActualInputTypeCode;
                    record.AdjustmentIndicator = revenue.AdjustmentIndicator;

                    Create(record);
                }
            }
            else
            {
                // Mirrors the UpdateNumber + 1 done in SQL.
                revenue.UpdateNumber++;
            }
        }

        /// <summary>
        /// Returns the stored adjustment flag for one date and stream as an integer. When no row
        /// matches, ExecuteScalar returns null, and Convert.ToInt32 turns null into 0. As a result,
        /// "no row" and "row with flag 0" both give 0 to the caller in UpdateRevenueStreamActual.
        /// </summary>
        private int RetrieveAdjustmentIndicator(Guid revenueStreamId, DateTime revenueDate)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT LorlaTorAdjustInd FROM Revenue WHERE RevenueDate=@Date AND RevStreamId=@RevStreamId";
                        DBUtilities.CreateParameter(cmd, "@Date", DbType.Date, revenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenueStreamId);

                        return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Sets ActualRevenueAmount to zero on every row, for every site and stream, whose date
        /// falls in the inclusive range from startTime.Date to endTime.Date. Rows whose adjustment
        /// indicator is set keep their actual amounts. Estimates, input codes and UpdateNumber are
        /// not changed.
        /// </summary>
        public void ResetActuals(DateTime startTime, DateTime endTime)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "UPDATE Revenue SET ActualRevenueAmount = 0 WHERE RevenueDate BETWEEN @StartDate AND @EndDate AND LorlaTorAdjustInd=0";
                        DBUtilities.CreateParameter(cmd, "@StartDate", DbType.DateTime, startTime.Date);
                        DBUtilities.CreateParameter(cmd, "@EndDate", DbType.DateTime, endTime.Date);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites the actual amount of each existing daily row for the site and date with the
        /// sum of that stream's hourly actuals (ActualsInd=1). The input code is set to a fixed
        /// value, the adjustment indicator is cleared and UpdateNumber is bumped. Streams with no
        /// hourly actuals for the day are left untouched because of the inner join.
        /// </summary>
        private void UpdateFromHourly(Guid siteId, DateTime date)
        {
            log.DebugFormat("Updating new hourly revenue to daily for site {0} and date {1}", siteId, date);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"UPDATE Revenue SET
                                                ActualRevenueAmount=ActualAmount,
                                                ActualInputTypeCodeID = 45,
                                                LorlaTorAdjustInd = 0,
                                                Revenue.UpdateNumber = Revenue.UpdateNumber + 1
                                            FROM Revenue 
                                            INNER JOIN RevenueStream ON RevenueStream.Id = Revenue.RevStreamId
                                            INNER JOIN 
                                            (
                                                SELECT RevStreamId, SUM(Amount) as ActualAmount FROM HourlyRevenue
                                                WHERE DateTime BETWEEN @StartDate AND @EndDate AND ActualsInd=1
                                                  AND SiteId=@SiteId
                                                GROUP BY RevStreamId
                                            ) RS ON Rs.RevStreamId = Revenue.RevStreamID
                                            WHERE 
                                            RevenueDate = @StartDate
                                            AND RevenueStream.SiteId=@SiteId";

                        // The hourly window runs from midnight (@StartDate) to 23:00 (@EndDate),
                        // and BETWEEN includes both ends. @StartDate also selects the daily row to
                        // update.
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        DBUtilities.CreateParameter(cmd, "@StartDate", DbType.Date, date.Date);
                        DBUtilities.CreateParameter(cmd, "@EndDate", DbType.DateTime, date.Date.AddHours(23));

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a daily row for each stream of the site that has hourly actuals in the same
        /// window but no daily row yet for that date. The LEFT JOIN with Revenue.RevenueDate IS
        /// NULL keeps only streams without a match. New rows get the summed amount, UpdateNumber 0
        /// and a cleared adjustment indicator, and their other columns are left to the table's
        /// defaults.
        /// </summary>
        private void InsertNewFromHourly(Guid siteId, DateTime date)
        {
            log.DebugFormat("Copying from hourly revenue to daily for site {0} and date {1}", siteId, date);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"INSERT INTO Revenue
                                                (
                                                    RevStreamId, 
                                                    RevenueDate,
                                                    ActualRevenueAmount,
                                                    UpdateNumber,
                                                    LorlaTorAdjustInd
                                                )
                                                SELECT 
                                                    HourlyRevenue.RevStreamId,
                                                    @StartDate,
                                                    SUM(Amount) as ActualAmount,
                                                    0,
                                                    0
                                                FROM HourlyRevenue
                                                LEFT JOIN Revenue ON Revenue.RevStreamId = HourlyRevenue.RevStreamId AND Revenue.RevenueDate=@StartDate
                                                WHERE DateTime BETWEEN @StartDate AND @EndDate AND ActualsInd=1
                                                AND SiteId=@SiteId
                                                AND Revenue.RevenueDate IS NULL
                                                GROUP BY HourlyRevenue.RevStreamId";

                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        DBUtilities.CreateParameter(cmd, "@StartDate", DbType.Date, date.Date);
                        DBUtilities.CreateParameter(cmd, "@EndDate", DbType.DateTime, date.Date.AddHours(23));

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Folds one day of hourly revenue into daily rows for a site. The update runs first, so
        /// rows this call inserts are not updated again and keep UpdateNumber 0. Both steps open
        /// their own connections inside the scope. With providers that support System.Transactions,
        /// those connections enlist in the ambient transaction, which may promote it to a
        /// distributed one. If either step throws, Complete is never reached and disposing the
        /// scope rolls back both. The scope's timeout is one hour.
        /// </summary>
        public void CopyFromHourly(Guid siteId, DateTime date)
        {
            using (var scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(1, 0, 0)))
            {
                UpdateFromHourly(siteId, date);
                InsertNewFromHourly(siteId, date);

                //Complete the transaction
                scope.Complete();
            }
        }

        /// <summary>
        /// Removes the row for a date and stream. The date is truncated to match how rows are
        /// stored. A key with no row deletes nothing and raises no error, while database errors are
        /// logged and rethrown.
        /// </summary>
        public void Delete(DateTime revenueDate, Guid revenueStreamId)
        {
            log.DebugFormat("Deleting revenue record with date {0} and streamId {1}", revenueDate, revenueStreamId);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM Revenue
                                             WHERE RevenueDate = @RevenueDate AND RevStreamId = @RevStreamId";

                        DBUtilities.CreateParameter(cmd, "@RevenueDate", DbType.Date, revenueDate.Date);
                        DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenueStreamId);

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
                    conn.Close();
                }
            }
        }
    }
}

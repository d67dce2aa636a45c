/*
 * Stores and maintains one revenue amount per area and pay period in the ifIPayRevenue table, each
 * row carrying an update number used for optimistic concurrency. Reads return PayRevenue objects
 * built by ReadCurrentPayRevenueRecord, and Update writes only when the stored update number still
 * matches the one read, reporting a lost race as false. AdjustRevenue and Insert build on that
 * check: AdjustRevenue re-reads and retries after a failed update, and Insert falls back to an
 * INSERT only when no matching row could be updated. ReloadPayRevenue rebuilds a site's rows for
 * one pay period inside a transaction scope by deleting them, summing weekly per-area figures from
 * a database function, and inserting the totals. Every database method opens its own connection
 * and closes it in a finally block.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using RENDALOR.Database.Core;
using log4net;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class PayRevenueDbManager : BaseDBManager, IPayRevenueManager
    {
        /// <summary>
        /// One logger shared by all instances; most database methods log a failure here as a
        /// warning and then rethrow it unchanged.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PayRevenueDbManager));

        public PayRevenueDbManager()
        {
        }

        public PayRevenueDbManager(string connectionString) : base(connectionString)
        {
        }


        /// <summary>
        /// Maps the reader's current row to a PayRevenue by column name, so the caller must already
        /// have called Read and selected the AreaId, PeriodEndingId, Revenue and UpdateNumber
        /// columns.
        /// </summary>
        public static PayRevenue ReadCurrentPayRevenueRecord(DbDataReader reader)
        {
            log.Debug("Reading current pay revenue record");

            return new PayRevenue
            {
                AreaId = DBUtilities.ValueAsUniqueIdentifier(reader, "AreaId"),
                PeriodEndingId = DBUtilities.ValueAsUniqueIdentifier(reader, "PeriodEndingId"),
                Revenue = DBUtilities.ValueAsDecimal(reader, "Revenue"),
                UpdateNumber = DBUtilities.ValueAsInt(reader, "UpdateNumber")
            };
        }

        /// <summary>
        /// Adds the adjustment to the area's revenue for the period, creating the row with the
        /// adjustment as its starting value when none exists.
        /// </summary>
        public void AdjustRevenue(Area area, PayPeriod payPeriod, decimal adjustment)
        {
            var revenue = RetrieveRevenueForArea(area, payPeriod.Id);

            if (revenue == null)
            {
                // A new object keeps its default update number; Insert checks again for a stored
                // row before adding one.
                revenue = new PayRevenue();
                revenue.AreaId = area.Id;
                revenue.PeriodEndingId = payPeriod.Id;
                revenue.Revenue = adjustment;
                Insert(revenue);
            }
            else
            {
                // The change is applied to the value just read, so a retry must read again rather
                // than reuse this object.
                revenue.Revenue += adjustment;
                // A false result means another writer changed the row's update number since it was
                // read, so the whole read-and-add is repeated on fresh data, for example stored
                // 110 with number 3 plus 5 becomes 115 with number 4.
                if (!Update(revenue))
                    AdjustRevenue(area, payPeriod, adjustment);
            }

        }

        /// <summary>
        /// Returns the stored row for the area and period, or null when none matches; if several
        /// rows match, only the first one read is returned.
        /// </summary>
        public PayRevenue RetrieveRevenueForArea(Area area, Guid periodEndingId)
        {
            if (area == null)
                throw new ArgumentNullException("area");

            log.DebugFormat("Retrieving revenue for area {0}", area.Description);

            // Same pattern as the other database methods: open, run the command, log and rethrow
            // any failure, and close in finally so the connection is released even when an
            // exception is thrown.
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT Revenue, AreaId, PeriodEndingId, UpdateNumber FROM ifIPayRevenue 
                                            WHERE AreaID = @AreaId
                                            AND PeriodEndingId = @PeriodEndingId";

                        DBUtilities.CreateParameter(cmd, "@PeriodEndingId", DbType.Guid, periodEndingId);
                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, area.Id);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Returning from inside the using blocks still runs the finally
                                // close before the value reaches the caller.
                                return ReadCurrentPayRevenueRecord(reader);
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
        /// Resolves the period id from the weekending date and group first, which is a separate
        /// query on its own connection, then looks up the area's row for that period.
        /// </summary>
        public PayRevenue RetrieveRevenueForArea(Guid groupId, DateTime weekending, Area area)
        {
            return RetrieveRevenueForArea(area, PeriodEndingId(weekending, groupId));
        }



        /// <summary>
        /// Returns true only when a row with the given area, period and update number existed and
        /// was changed; a missing row and a concurrent change both give false.
        /// </summary>
        public bool Update(PayRevenue revenue)
        {
            log.Debug("Updaing pay revenue ");
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The update number in the WHERE clause is the concurrency check: a row
                        // read with number 3 is written as 4, and a second writer still holding 3
                        // then matches no row.
                        cmd.CommandText =
                            @"UPDATE ifIPayRevenue SET
                                            UpdateNumber = @UpdateNumber + 1,
                                            Revenue = @Revenue
                                            WHERE PeriodEndingId = @PeriodEndingId AND AreaId=@AreaId AND UpdateNumber = @UpdateNumber";

                        DBUtilities.CreateParameter(cmd, "@PeriodEndingId", DbType.Guid, revenue.PeriodEndingId);
                        DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, revenue.UpdateNumber);
                        DBUtilities.CreateParameter(cmd, "@Revenue", DbType.Decimal, revenue.Revenue);
                        DBUtilities.CreateParameter(cmd, "@AreaID", DbType.Guid, revenue.AreaId);

                        // ExecuteNonQuery reports the number of affected rows, so zero maps to
                        // false.
                        return cmd.ExecuteNonQuery() > 0;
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

        public void Insert(PayRevenue revenue)
        {
            // Update matches the stored update number only, so the stored row's number is taken first.
            PayRevenue stored = RetrieveRevenueForArea(new Area(revenue.AreaId), revenue.PeriodEndingId);
            // Without a stored row the object's own update number is kept, and the following
            // update matches nothing and leads to the insert.
            if (stored != null)
                revenue.UpdateNumber = stored.UpdateNumber;

            // The insert runs only when the update changed no row; a successful update ends the
            // method with the existing row overwritten by this revenue value.
            if (!Update(revenue))
            {
                log.Debug("Inserting payroll revenue");

                using (var conn = GetConnection())
                {
                    conn.Open();
                    try
                    {
                        using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                        {
                            // A new row always starts with update number 0, whatever number the
                            // object carries.
                            cmd.CommandText =
                                @"INSERT INTO ifIPayRevenue(AreaId,PeriodEndingId,Revenue,UpdateNumber)
                                            VALUES(@AreaID,@PeriodEndingId,@Revenue,0)";

                            DBUtilities.CreateParameter(cmd, "@PeriodEndingId", DbType.Guid, revenue.PeriodEndingId);
                            DBUtilities.CreateParameter(cmd, "@Revenue", DbType.Decimal, revenue.Revenue);
                            DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, revenue.UpdateNumber);
                            DBUtilities.CreateParameter(cmd, "@AreaID", DbType.Guid, revenue.AreaId);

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

        /// <summary>
        /// Removes the revenue rows of every area belonging to the site for one period; used only
        /// by ReloadPayRevenue before it writes fresh totals.
        /// </summary>
        private void DeleteSiteRevenue(Guid siteId, Guid periodEndingId)
        {
            log.DebugFormat("Deleting site {0} payroll revenue for period {1}", siteId, periodEndingId);

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ifIPayRevenue 
                                            WHERE AreaId IN (
                                                SELECT Id FROM Area WHERE SiteId=@SiteId
                                                )
                                            AND PeriodEndingId=@PeriodEndingId";


                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        DBUtilities.CreateParameter(cmd, "@PeriodEndingId", DbType.Guid, periodEndingId);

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
        /// Removes the single area's row for the period; no error is raised when no row matches.
        /// </summary>
        public void Delete(Guid areaId, Guid periodEndingId)
        {
            log.Debug("Deleting payroll revenue");

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "DELETE FROM ifIPayRevenue WHERE AreaId = @AreaId AND PeriodEndingId=@PeriodEndingId";

                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, areaId);
                        DBUtilities.CreateParameter(cmd, "@PeriodEndingId", DbType.Guid, periodEndingId);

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
        /// Removes the rows of all areas for the given period.
        /// </summary>
        public void Delete(Guid periodEndingId)
        {
            log.Debug("Deleting payroll revenue");

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ifIPayRevenue WHERE PeriodEndingId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, periodEndingId);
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
        /// Removes rows for every pay period of the group whose period ending equals the date part
        /// of the weekending.
        /// </summary>
        public void Delete(DateTime weekending, Guid groupId)
        {
            log.DebugFormat("Deleting payroll revenue for weekending {0} and group {1}", weekending, groupId);

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ifIPayRevenue WHERE PeriodEndingId IN (SELECT Id FROM ifIPayPayPeriods WHERE PeriodEnding=@Weekending AND GroupId=@GroupId)";

                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);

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
        /// Looks up the id of the group's pay period ending on the weekending date, returning
        /// Guid.Empty when none matches and the first id read when several do.
        /// </summary>
        private Guid PeriodEndingId(DateTime weekending, Guid groupId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                // This method has no catch, so failures propagate without the warning log the
                // other methods write.
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT Id FROM ifIPayPayPeriods WHERE PeriodEnding=@Weekending AND GroupId=@GroupId";

                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                                return reader.GetGuid(0);
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// True when at least one revenue row exists for the period; only the first row is read to
        /// decide.
        /// </summary>
        public bool AnyRevenue(PayPeriod payPeriod)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT PeriodEndingId FROM ifIPayRevenue WHERE PeriodEndingId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, payPeriod.Id);

                        using (var reader = cmd.ExecuteReader())
                        {
                            return reader.Read();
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
        /// Asks the database function for each of the site's areas' revenue in the week ending on
        /// the given date, keyed by area id.
        /// </summary>
        private Dictionary<Guid, decimal> AreaRevenue(Guid siteId, DateTime weekending)
        {
            var areaRevenue = new Dictionary<Guid, decimal>();

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT Id, dbo.AreaRevenueForWeek(ID, @SiteId, @Weekending, 1) AS Revenue 
                                            FROM Area WHERE Area.SiteId=@SiteId";

                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var revenue = reader.GetDecimal(1);
                                // Areas whose revenue for the week is exactly zero are left out,
                                // so the dictionary holds only areas with non-zero revenue.
                                if (revenue != 0)
                                {
                                    areaRevenue.Add(reader.GetGuid(0), reader.GetDecimal(1));
                                }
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

                return areaRevenue;
            }
        }

        /// <summary>
        /// Adds a row with update number 0 without checking for an existing one; ReloadPayRevenue
        /// deletes the site's rows first.
        /// </summary>
        private void InsertAreaRevenue(Guid areaId, Guid payperiodId, decimal amount)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText =
                            @"INSERT INTO ifIPayRevenue (AreaId, PeriodEndingId,Revenue,UpdateNumber)
                                                VALUES (@AreaId, @PeriodEndingId,@Revenue,0)";

                        DBUtilities.CreateParameter(cmd, "@PeriodEndingId", DbType.Guid, payperiodId);
                        DBUtilities.CreateParameter(cmd, "@Revenue", DbType.Decimal, amount);
                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, areaId);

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
        /// Sums each area's weekly revenue over every weekending from firstWeekending to
        /// lastWeekending inclusive, stepping seven days at a time.
        /// </summary>
        public Dictionary<Guid, decimal> RetrievePayRevenue(Guid siteId, DateTime firstWeekending, DateTime lastWeekending)
        {
            var totalRevenue = new Dictionary<Guid, decimal>();

            // The loop advances its own copy of the start date; with first and last 14 days apart
            // it queries three weeks, and with first after last it queries none and returns an
            // empty dictionary.
            for (; firstWeekending <= lastWeekending; firstWeekending = firstWeekending.AddDays(7))
            {
                Dictionary<Guid, decimal> areaRevenue = AreaRevenue(siteId, firstWeekending);

                foreach (KeyValuePair<Guid, decimal> revenuePair in areaRevenue)
                {
                    // An area first seen in a later week is added then; an area that is zero in
                    // every week never appears in the result.
                    if (totalRevenue.ContainsKey(revenuePair.Key))
                    {
                        totalRevenue[revenuePair.Key] += revenuePair.Value;
                    }
                    else
                    {
                        totalRevenue.Add(revenuePair.Key, revenuePair.Value);
                    }
                }
            }

            return totalRevenue;
        }


        /// <summary>
        /// Replaces the site's stored revenue for the pay period with totals recalculated over the
        /// given weekending range.
        /// </summary>
        public void ReloadPayRevenue(Guid siteId, PayPeriod payPeriod, DateTime firstWeekending, DateTime lastWeekending)
        {
            log.Debug("Reloading Payroll Revenue");

            // The delete and inserts run inside one scope; connections opened within it enlist in
            // its ambient transaction where the provider supports that.
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                // Remove existing values
                DeleteSiteRevenue(siteId, payPeriod.Id);

                // Retrieve calculated values
                Dictionary<Guid, decimal> totalWorkingPeriodRevenue = RetrievePayRevenue(siteId, firstWeekending, lastWeekending);

                // Store the calculated values
                foreach (var pair in totalWorkingPeriodRevenue)
                {
                    // Every area in the totals gets a new row; areas with no non-zero weekly
                    // revenue get none, since their old rows were already deleted.
                    InsertAreaRevenue(pair.Key, payPeriod.Id, pair.Value);
                }

                // Complete is reached only when every step succeeded; if any step throws, the
                // scope is disposed without it and the transaction is rolled back.
                scope.Complete();
            }
        }
    }
}

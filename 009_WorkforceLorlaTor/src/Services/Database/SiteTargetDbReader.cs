/*
 * Loads and saves SiteTarget rows with hand-written SQL. Every query method opens its own
 * connection, binds its values as command parameters and hands each result row to
 * ReadCurrentSiteTargetRecord to build a SiteTarget. RetrieveBestSiteTarget picks between an
 * area's own target and its site's target. UpdateHireachy pushes a site's start of day,
 * operational minutes and days of operation down to the site's child areas and then prunes roster
 * detail rows, all within one transaction scope. Failures are logged as warnings and rethrown to
 * the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Implements ISiteTargetReader on top of BaseDBManager, which supplies GetConnection.
    /// Connections are opened and closed inside each call, so an instance keeps no open connection
    /// between calls.
    /// </summary>
    public class SiteTargetDbReader : BaseDBManager, ISiteTargetReader
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SiteTargetDbReader));

        /// <summary>
        /// Shared select list for every query that feeds ReadCurrentSiteTargetRecord. The mapper
        /// looks rows up by the aliases SiteTargetId and SiteTargetAreaId, so renaming an alias
        /// here breaks the mapping. The SiteTarget prefixes keep the columns unambiguous in queries
        /// that join Area.
        /// </summary>
        public static string Columns = "SiteTarget.ID as SiteTargetId, SiteTarget.AreaId as SiteTargetAreaId,SiteTarget.TargetWageCostPct,TargetWageAmount,SiteTarget.TargetApplyTypeId,SiteTarget.TargetAvgAge,SiteTarget.DaysOfOperation,SiteTarget.SpecificEmployeeTypesYN,SiteTarget.UpdateNumber as SiteTargetUpdateNumber,SiteTarget.OperationalMinutes,SiteTarget.AreaStartofDay";

        public SiteTargetDbReader() : base()
        {
        }

        /// <summary>
        /// Passes the connection string to BaseDBManager, so GetConnection uses it in place of the
        /// default.
        /// </summary>
        public SiteTargetDbReader(string connectionString) :base(connectionString)
        {
        }

        /// <summary>
        /// Maps the reader's current row to a new SiteTarget without advancing the reader, so the
        /// caller must already have called Read and must have selected Columns.
        /// </summary>
        public static SiteTarget ReadCurrentSiteTargetRecord(DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }
            
            // TargetApplyTypeId is cast straight from the stored int, so a number with no matching
            // TargetType member still becomes an unnamed enum value and is not rejected.
            var target = new SiteTarget
                            {
                                Id = DBUtilities.ValueAsUniqueIdentifier(reader, "SiteTargetId"),
                                AreaId = DBUtilities.ValueAsUniqueIdentifier(reader, "SiteTargetAreaId"),
                                TargetWageCostPercentage = DBUtilities.ValueAsDecimal(reader, "TargetWageCostPct"),
                                TargetWageAmount = DBUtilities.ValueAsDecimal(reader, "TargetWageAmount"),
                                TargetApplyTypeId = (TargetType)DBUtilities.ValueAsInt(reader, "TargetApplyTypeId"),
                                TargetAverageAge = DBUtilities.ValueAsInt(reader, "TargetAvgAge"),
                                DaysOfOperation = DBUtilities.ValueAsInt(reader, "DaysOfOperation"),
                                SpecificEmployeeTypes = DBUtilities.ValueAsBoolean(reader, "SpecificEmployeeTypesYN"),
                                OperationalMinutes = DBUtilities.ValueAsInt(reader, "OperationalMinutes"),
                                AreaStartOfDay = DBUtilities.ValueAsDateTime(reader, "AreaStartOfDay")
                            };

            // When the start-of-day column comes back as DateTime.MinValue, it is replaced with
            // midnight on 1 January 1950, so callers never see MinValue in AreaStartOfDay.
            if(target.AreaStartOfDay == DateTime.MinValue)
                target.AreaStartOfDay = new DateTime(1950, 01, 01);

            return target;
        }

        /// <summary>
        /// Returns the targets of site-level areas only. If none exist, the result is an empty
        /// collection and not null.
        /// </summary>
        public Collection<SiteTarget> RetrieveSiteTargets()
        {
            log.Debug("Retrieving all site targets");

            var siteTargets = new Collection<SiteTarget>();

            using (var cn = GetConnection())
            {
                cn.Open();
                // The connection is opened before the try block, so a failure to open is neither
                // logged nor caught here. The catch logs the message and uses a bare throw, which
                // keeps the original stack trace. The finally block closes the connection even
                // when the reader loop throws.
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // The condition Area.Id = Area.SiteId keeps only areas that are their own
                        // site, so the targets of departments and other child areas are left out.
                        cmd.CommandText = "SELECT " + Columns+ @" FROM SiteTarget
                                            INNER JOIN Area ON Area.Id=SiteTarget.AreaId WHERE Area.Id =Area.SiteId";

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                siteTargets.Add(ReadCurrentSiteTargetRecord(reader));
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
                    cn.Close();
                }
            }
            return siteTargets;            
        }

        /// <summary>
        /// Returns every target whose area belongs to the given group, whether site-level or child,
        /// or an empty collection if there are none.
        /// </summary>
        public Collection<SiteTarget> RetrieveList(Guid groupId)
        {
            log.DebugFormat("Retrieving all site targets for group {0}", groupId);

            var siteTargets = new Collection<SiteTarget>();

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        cmd.CommandText = "SELECT " + Columns + @" FROM SiteTarget
                                            INNER JOIN Area ON Area.Id=SiteTarget.AreaId 
                                            WHERE Area.GroupId=@GroupId";

                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);                        
                        
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                siteTargets.Add(ReadCurrentSiteTargetRecord(reader));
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
                    cn.Close();
                }
            }
            return siteTargets;  

        }


        /// <summary>
        /// Resolves the target that applies to an area. For a department it goes straight to the
        /// site's target. For any other area it prefers the area's own target and falls back to the
        /// site's. Null comes back when neither exists, and a null area throws
        /// NullReferenceException on its first property access.
        /// </summary>
        public SiteTarget RetrieveBestSiteTarget(Area area)
        {
            if(area.AreaType == AreaType.Department)
            {
                return RetrieveSiteTargetForArea(area.SiteId);
            }
            var siteTarget = RetrieveSiteTargetForArea(area.Id);
            // Fallback: when the area has no row of its own, a second query with a new connection
            // is made for the site's row.
            if(siteTarget == null) siteTarget = RetrieveSiteTargetForArea(area.SiteId);
            return siteTarget;
        }

        /// <summary>
        /// Finds the target of the site that the employee's default area belongs to. It never
        /// returns a target attached to the default area itself.
        /// </summary>
        public SiteTarget RetrieveSiteTargetForEmployee(Employee employee)
        {
            log.DebugFormat("Retrieving site target for employee id {0}", employee.Id);

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // The nested subqueries go from the employee to DefaultAreaId, then to
                        // that area's SiteId, then to the target whose AreaId is that site. If the
                        // employee, the default area or the site target is missing, the comparison
                        // matches nothing and no row is returned.
                        cmd.CommandText = "SELECT " + Columns +
                                          @" FROM SiteTarget WHERE AreaId=
                                            (SELECT SiteId FROM Area WHERE Id=(SELECT DefaultAreaId FROM Employee WHERE Id=@Id))";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, employee.Id);

                        using (var reader = cmd.ExecuteReader())
                        {
                            // Only the first row is mapped. Returning from inside the using blocks
                            // still runs the finally block, so the connection is closed.
                            if (reader.Read())
                            {
                                return ReadCurrentSiteTargetRecord(reader);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    cn.Close();
                }
            }
            // Reached when the query returned no rows, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Returns the first target stored directly against the given area id, or null if there is
        /// none. No site fallback happens here; RetrieveBestSiteTarget adds that.
        /// </summary>
        public SiteTarget RetrieveSiteTargetForArea(Guid areaId)
        {
            log.DebugFormat("Retrieving site target for areaid {0}", areaId);

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        cmd.CommandText = "SELECT " + Columns + " FROM SiteTarget WHERE AreaId=@AreaId";

                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, areaId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentSiteTargetRecord(reader);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    cn.Close();
                }
            }
            return null;
        }
        

        /// <summary>
        /// Inserts a new row and writes its generated Id back onto the passed object, so the caller
        /// can read the key after the call.
        /// </summary>
        public void Create(SiteTarget siteTarget)
        {
            log.Debug("Creating new site tarher record for area");

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        cmd.CommandText = @"INSERT INTO SiteTarget (
                                                Id, AreaId,TargetWageCostPct,TargetWageAmount,TargetApplyTypeId,
                                                TargetAvgAge,DaysOfOperation,SpecificEmployeeTypesYN,
                                                UpdateNumber,OperationalMinutes,AreaStartOfDay
                                           ) VALUES (
                                                @Id, @AreaId,@TargetWageCostPct,@TargetWageAmount,@TargetApplyTypeId,
                                                @TargetAvgAge,@DaysOfOperation,@SpecificEmployeeTypesYN,
                                                @UpdateNumber,@OperationalMinutes,@AreaStartOfDay
                                           )";

                        // The Id is assigned before the insert runs. If ExecuteNonQuery throws,
                        // the object still carries the new Id even though no row was written.
                        siteTarget.Id = Guid.NewGuid().ToComb();

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, siteTarget.Id);                        
                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, siteTarget.AreaId);
                        // The decimal, amount, age and day fields go through NullIfDefault with 0
                        // as the default, while OperationalMinutes and SpecificEmployeeTypes are
                        // bound exactly as given.
                        DBUtilities.CreateParameter(cmd, "@TargetWageCostPct", DbType.Decimal, DBUtilities.NullIfDefault(siteTarget.TargetWageCostPercentage, 0));
                        DBUtilities.CreateParameter(cmd, "@TargetWageAmount", DbType.Currency, DBUtilities.NullIfDefault(siteTarget.TargetWageAmount, 0));
                        DBUtilities.CreateParameter(cmd, "@TargetApplyTypeId", DbType.Int32, siteTarget.TargetApplyTypeId);
                        DBUtilities.CreateParameter(cmd, "@TargetAvgAge", DbType.Int32, DBUtilities.NullIfDefault(siteTarget.TargetAverageAge, 0));
                        DBUtilities.CreateParameter(cmd, "@DaysOfOperation", DbType.Int32, DBUtilities.NullIfDefault(siteTarget.DaysOfOperation, 0));
                        DBUtilities.CreateParameter(cmd, "@SpecificEmployeeTypesYN", DbType.Boolean, siteTarget.SpecificEmployeeTypes);
                        
                        // New rows start at UpdateNumber 0. Update then increments it in SQL on
                        // each save.
                        DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, 0);

                        DBUtilities.CreateParameter(cmd, "@OperationalMinutes", DbType.Int32, siteTarget.OperationalMinutes);
                        DBUtilities.CreateParameter(cmd, "@AreaStartOfDay", DbType.DateTime, DBUtilities.NullIfDefault(siteTarget.AreaStartOfDay));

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
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites every editable column of the row with the given id, using the same binding
        /// rules as Create. The affected-row count is ignored, so an unknown id updates nothing and
        /// raises no error.
        /// </summary>
        public void Update(Guid id, SiteTarget siteTarget)
        {
            log.DebugFormat("Updating existing site target record with id {0}", id);

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // UpdateNumber is incremented by the database from its stored value, not
                        // taken from the object. For example, a row at 3 becomes 4 whatever the
                        // object holds.
                        cmd.CommandText = @"UPDATE SiteTarget SET
                                                AreaId=@AreaId,
                                                TargetWageCostPct=@TargetWageCostPct,
                                                TargetWageAmount=@TargetWageAmount,
                                                TargetApplyTypeId=@TargetApplyTypeId,
                                                TargetAvgAge=@TargetAvgAge,
                                                DaysOfOperation=@DaysOfOperation,
                                                SpecificEmployeeTypesYN=@SpecificEmployeeTypesYN,
                                                UpdateNumber=UpdateNumber+1,
                                                OperationalMinutes=@OperationalMinutes,
                                                AreaStartOfDay=@AreaStartOfDay
                                                WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, siteTarget.AreaId);
                        DBUtilities.CreateParameter(cmd, "@TargetWageCostPct", DbType.Decimal, DBUtilities.NullIfDefault(siteTarget.TargetWageCostPercentage, 0));
                        DBUtilities.CreateParameter(cmd, "@TargetWageAmount", DbType.Currency, DBUtilities.NullIfDefault(siteTarget.TargetWageAmount, 0));
                        DBUtilities.CreateParameter(cmd, "@TargetApplyTypeId", DbType.Int32, siteTarget.TargetApplyTypeId);
                        DBUtilities.CreateParameter(cmd, "@TargetAvgAge", DbType.Int32, DBUtilities.NullIfDefault(siteTarget.TargetAverageAge, 0));
                        DBUtilities.CreateParameter(cmd, "@DaysOfOperation", DbType.Int32, DBUtilities.NullIfDefault(siteTarget.DaysOfOperation, 0));
                        DBUtilities.CreateParameter(cmd, "@SpecificEmployeeTypesYN", DbType.Boolean, siteTarget.SpecificEmployeeTypes);

                        DBUtilities.CreateParameter(cmd, "@OperationalMinutes", DbType.Int32, siteTarget.OperationalMinutes);
                        DBUtilities.CreateParameter(cmd, "@AreaStartOfDay", DbType.DateTime, DBUtilities.NullIfDefault(siteTarget.AreaStartOfDay));
                        
                        cmd.ExecuteNonQuery();
                        // The object's Id is set only after the update has executed without an
                        // exception.
                        siteTarget.Id = id;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Raises the start of day of a site's child areas to the given value where theirs is
        /// earlier. For example, with a new value of 06:00, a child at 05:00 becomes 06:00 and a
        /// child at 07:00 is left alone.
        /// </summary>
        private void UpdateAreaStartOfDay(Guid siteId, DateTime areaStartOfDay)
        {
            log.Debug("Update start of day for areas that are less than the new start of day");
           
            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // SiteId <> Id leaves out the site's own area row. Rows whose
                        // AreaStartOfDay is NULL fail the < comparison in SQL, so they are not
                        // updated.
                        cmd.CommandText = @"UPDATE SiteTarget SET 
                                            AreaStartOfDay=@AreaStartOfDay
                                            WHERE AreaId IN (SELECT Id FROM Area WHERE SiteId=@SiteId AND SiteId <> Id) AND AreaStartOfDay < @AreaStartOfDay";

                        DBUtilities.CreateParameter(cmd, "@AreaStartOfDay", DbType.DateTime, areaStartOfDay);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);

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
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Caps the operational minutes of a site's child areas at the given value. For example,
        /// with 600, a child at 720 drops to 600 and a child at 480 is unchanged.
        /// </summary>
        private void UpdateOperationalMinutes(Guid siteId, int operationalMinutes)
        {
            log.Debug("Update operational minutes of areas that are greater than the new target");

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // The IS NOT NULL test spells out that children with no minutes set keep
                        // their NULL. The site's own row is again left out by SiteId <> Id.
                        cmd.CommandText = @"UPDATE SiteTarget SET 
                                            OperationalMinutes=@OperationalMinutes
                                            WHERE AreaId IN (SELECT Id FROM Area WHERE SiteId=@SiteId AND SiteId <> Id) 
                                            AND OperationalMinutes IS NOT NULL AND OperationalMinutes > @OperationalMinutes";

                        DBUtilities.CreateParameter(cmd, "@OperationalMinutes", DbType.Int32, operationalMinutes);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);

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
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Copies the given days of operation onto every child area of the site, with no
        /// comparison, so children always end up matching the site.
        /// </summary>
        private void UpdateDaysOfOperation(Guid siteId, int daysOfOperation)
        {
            log.Debug("Update days of operation to match site");

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // Unlike the two other cascades, this WHERE has no value condition, so
                        // every child row is overwritten even when it already matches.
                        cmd.CommandText = @"UPDATE SiteTarget SET 
                                            DaysOfOperation=@DaysOfOperation
                                            WHERE AreaId IN (SELECT Id FROM Area WHERE SiteId=@SiteId AND SiteId <> Id)";

                        DBUtilities.CreateParameter(cmd, "@DaysOfOperation", DbType.Int32, daysOfOperation);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);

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
                    cn.Close();
                }
            }
        }
        
        /// <summary>
        /// Deletes roster detail rows whose day falls outside their roster's DaysOfOperation bit
        /// mask, for rosters whose RosterStatusCodeId is not 1. The delete covers all matching
        /// rosters and is not limited to one site.
        /// </summary>
        private void RemoveInvalidRosterDetail()
        {
            log.Debug("Removing invalid roster detail records (non-completed rosters");

            using (var cn = GetConnection())
            {
                cn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(cn))
                    {
                        // Day code d maps to bit 2^(d-1). For example, DaysOfOperation 5 sets bits
                        // 1 and 4, so rows with day codes 1 and 3 stay, while a row with code 2
                        // gives 2 & 5 = 0 and is deleted.
                        cmd.CommandText = @"DELETE FROM rosterdetail
                                            from rosterdetail, roster r
                                            where r.id = rosterdetail.rosterid
                                            and (power(2, dayofweekcodeid -1) & r.DaysOfOperation) = 0
                                            AND R.RosterStatusCodeId <> 1";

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
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Applies a site's start of day, operational minutes and days of operation to its child
        /// areas, then removes roster detail rows for days that are no longer operated. Each step
        /// opens its own connection inside the shared transaction scope.
        /// </summary>
        public void UpdateHireachy(Guid siteId, SiteTarget siteTarget)
        {
            log.DebugFormat("Updating hireachy for siteId {0}", siteId);

            using(var trans = TransactionScopeBuilder.CreateDefault())
            {   
                // The order matters: the days-of-operation cascade runs before the roster cleanup,
                // which then tests detail rows against roster DaysOfOperation values.
                UpdateAreaStartOfDay(siteId, siteTarget.AreaStartOfDay);

                UpdateOperationalMinutes(siteId, siteTarget.OperationalMinutes);

                UpdateDaysOfOperation(siteId, siteTarget.DaysOfOperation);
                
                RemoveInvalidRosterDetail();
                // Complete is reached only when all four steps have returned. An exception from
                // any step skips it, and the scope is then disposed without being completed.
                trans.Complete();
            }
        }
    }
}

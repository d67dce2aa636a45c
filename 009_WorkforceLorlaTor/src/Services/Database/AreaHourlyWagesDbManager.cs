/*
 * Stores and reads per-area, per-hour wage totals in the AreaHourlyWages table, where each row is
 * identified by area, hour, group, week-ending date and a flag for actual versus planned cost.
 * Every public method opens its own connection from the base class, runs one parameterised SQL
 * command and closes the connection in a finally block, so calls share no open database state and
 * need no set order. Reads turn rows into AreaHourlyWages objects through ReadCurrentRecord, then
 * attach an area taken either from the injected area manager or from Area columns joined into the
 * same query. Save builds an update-or-insert on top of Update and Create, and the weekly totals
 * are summed in SQL rather than in memory.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Globalization;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Database.Core;
using System.Linq;

namespace Workforce.LorlaTor.Services.Database
{
    public class AreaHourlyWagesDbManager : BaseDBManager, IAreaHourlyWagesManager
    {
        /// <summary>
        /// Used by Retrieve and the single-area RetrieveAreaListForRange to load full area details;
        /// both constructors reject null, so it is always set once an instance exists.
        /// </summary>
        private IAreaManager m_areaManager;

        /// <summary>
        /// Passes the connection string to BaseDBManager, which GetConnection later uses for every
        /// call.
        /// </summary>
        public AreaHourlyWagesDbManager(IAreaManager areaManager, string connectionString)
            : base(connectionString)
        {
            if (areaManager == null)
            {
                throw new ArgumentNullException("areaManager");
            }

            m_areaManager = areaManager;
        }

        /// <summary>
        /// Leaves connection setup to BaseDBManager's parameterless constructor and only checks and
        /// stores the area manager.
        /// </summary>
        public AreaHourlyWagesDbManager(IAreaManager areaManager)
        {
            if (areaManager == null)
            {
                throw new ArgumentNullException("areaManager");
            }

            m_areaManager = areaManager;
        }

        /// <summary>
        /// Sums TotalWages over every area and hour stored for the group and week. COALESCE turns
        /// the NULL that SUM gives for no matching rows into 0, so an empty week returns 0m instead
        /// of failing in Convert.ToDecimal.
        /// </summary>
        public decimal WeeklyWageAmount(CostType costType, Guid groupId, DateTime weekending)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT COALESCE(SUM(TotalWages),0) FROM AreaHourlyWages WHERE WeekendingDate=@WeekendingDate AND GroupId=@GroupId AND ActualsIndicator=@UseActuals";
                        // Only the date part is sent, so a week-ending value of 17:30 still
                        // matches rows stored at midnight of that day.
                        cmd.CreateParameter("@WeekendingDate", DbType.DateTime, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                        // CostType.Actual maps to true and any other CostType to false, which is
                        // how the ActualsIndicator column is read throughout this class.
                        cmd.CreateParameter("@UseActuals", DbType.Boolean, costType == CostType.Actual);

                        return Convert.ToDecimal(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Same sum as the overload above, narrowed to one area by the extra AreaId condition.
        /// </summary>
        public decimal WeeklyWageAmount(CostType costType, Guid groupId, DateTime weekending, Guid areaId)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT COALESCE(SUM(TotalWages),0) FROM AreaHourlyWages WHERE WeekendingDate=@WeekendingDate AND GroupId=@GroupId AND AreaId=@AreaId AND ActualsIndicator=@UseActuals";
                        cmd.CreateParameter("@WeekendingDate", DbType.DateTime, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                        cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
                        cmd.CreateParameter("@UseActuals", DbType.Boolean, costType == CostType.Actual);

                        return Convert.ToDecimal(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Looks up the single row for an area, an exact hour and the actuals flag. Returns null
        /// when nothing matches; if several rows match (for example, different groups or weeks),
        /// only the first one the reader returns is used.
        /// </summary>
        public AreaHourlyWages Retrieve(Guid areaId, DateTime hour, bool actuals)
        {
            AreaHourlyWages result = null;
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT * FROM AreaHourlyWages
                                            WHERE AreaId = @AreaId
                                            AND DateHour = @Hour
                                            AND ActualsIndicator = @Actuals";

                        cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
                        // The hour is not truncated here, unlike the week-ending dates elsewhere,
                        // so it must equal the stored DateHour exactly, minutes and seconds
                        // included.
                        cmd.CreateParameter("@Hour", DbType.DateTime, hour);
                        cmd.CreateParameter("@Actuals", DbType.Boolean, actuals);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                result = ReadCurrentRecord(reader);
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }

            // The area lookup runs only when a row was found, after the connection has closed, and
            // replaces the Area whose Id ReadCurrentRecord filled in from the row.
            if (result != null)
                result.Area = new SimpleArea(m_areaManager.Retrieve(areaId));

            return result;
        }

        /// <summary>
        /// Returns rows for one site, group and week whose hours fall in the range, optionally
        /// limited to a set of areas. The Area table is joined under the alias am, so each row's
        /// area comes from the same result set instead of a separate lookup.
        /// </summary>
        public IEnumerable<AreaHourlyWages> RetrieveAreaListForRange(Guid siteId, IEnumerable<Guid> areaList, DateTime startDate, DateTime endDate, bool actuals, Guid groupId, DateTime weekending)
        {
            var result = new List<AreaHourlyWages>();
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT *," + StringUtilities.ColumnSelectList("am", AreaDbManager.Columns) + @" FROM AreaHourlyWages
                                            INNER JOIN Area am ON am.Id = AreaHourlyWages.AreaId";

                        // An empty list applies no area filter beyond the site condition; areaList
                        // must not be null, since Any throws on null.
                        if (areaList.Any())
                        {
                            // Each Guid is turned into its string form, passed through
                            // StringUtilities.Quote and joined with commas, so two ids produce one
                            // IN list with two quoted entries.
                            cmd.CommandText += " WHERE am.Id IN ( " + string.Join(",", Array.ConvertAll<Guid, string>(areaList.ToArray(), intParameter => StringUtilities.Quote(intParameter.ToString()))) + ")";
                        }
                        else
                        {
                            // Keeps the WHERE present, so the conditions appended next can all
                            // start with AND whichever branch ran.
                            cmd.CommandText += " WHERE 1=1";
                        }

                        // BETWEEN includes both ends, so rows at exactly startDate or endDate are
                        // returned.
                        cmd.CommandText += @" 
                                            AND am.SiteId = @SiteId
                                            AND ActualsIndicator = @Actuals
                                            AND DateHour BETWEEN @StartDate AND @EndDate
                                            AND AreaHourlyWages.GroupId=@Groupid AND WeekendingDate=@Weekending";

                        cmd.CreateParameter("@SiteId", DbType.Guid, siteId);
                        cmd.CreateParameter("@Actuals", DbType.Boolean, actuals);
                        cmd.CreateParameter("@StartDate", DbType.DateTime, startDate);
                        cmd.CreateParameter("@EndDate", DbType.DateTime, endDate);
                        cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var areaHourlyWages = ReadCurrentRecord(reader);
                                // Builds the area from the am-prefixed columns of the current row,
                                // so no per-row call to the area manager is needed.
                                areaHourlyWages.Area = new SimpleArea(AreaDbManager.ReadCurrentAreaRecord("am", reader));
                                result.Add(areaHourlyWages);
                            }
                        }
                    }

                }
                finally
                {
                    con.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Single-area form of the query above. It lists only the six columns that
        /// ReadCurrentRecord reads, since no Area columns are joined.
        /// </summary>
        public IEnumerable<AreaHourlyWages> RetrieveAreaListForRange(Guid areaId, DateTime startDate, DateTime endDate, bool actuals, Guid groupId, DateTime weekending)
        {
            var result = new List<AreaHourlyWages>();
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT WeekendingDate, AreaHourlyWages.GroupId, AreaId, DateHour, ActualsIndicator, TotalWages
                                            FROM AreaHourlyWages
                                            WHERE AreaHourlyWages.AreaId = @AreaId
                                            AND ActualsIndicator = @Actuals
                                            AND DateHour BETWEEN @StartDate AND @EndDate
                                            AND AreaHourlyWages.GroupId=@Groupid AND WeekendingDate=@Weekending";

                        cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
                        cmd.CreateParameter("@Actuals", DbType.Boolean, actuals);
                        cmd.CreateParameter("@StartDate", DbType.DateTime, startDate);
                        cmd.CreateParameter("@EndDate", DbType.DateTime, endDate);
                        cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            // The area is loaded once, before any row is read, even if the query
                            // returns nothing, and the same SimpleArea instance is shared by every
                            // returned item.
                            var area = new SimpleArea(m_areaManager.Retrieve(areaId));

                            while (reader.Read())
                            {
                                var areaHourlyWages = ReadCurrentRecord(reader);
                                areaHourlyWages.Area = area;
                                result.Add(areaHourlyWages);
                            }
                        }
                    }

                }
                finally
                {
                    con.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Removes every area's hourly rows for the group and week with the given cost type; the
        /// week-ending date is cut to its date part, as in the weekly sums.
        /// </summary>
        public void DeleteForGroupWeekending(Guid groupId, DateTime weekending, CostType costType)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"DELETE FROM AreaHourlyWages WHERE 
                                            GroupId=@GroupId AND WeekendingDate=@Weekending AND ActualsIndicator=@CostType";

                        cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                        cmd.CreateParameter("@CostType", DbType.Boolean, costType == CostType.Actual);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Deletes rows for the area that the roster belongs to, in all groups, for the week and
        /// cost type. If no roster has that Id, the subquery yields NULL, AreaId = NULL matches
        /// nothing, and no rows are deleted.
        /// </summary>
        public void Delete(Guid rosterId, DateTime weekending, CostType costType)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"DELETE FROM AreaHourlyWages WHERE AreaId = (SELECT AreaId FROM Roster WHERE Id=@RosterId) 
                                                AND WeekendingDate=@Weekending AND ActualsIndicator=@CostType";

                        cmd.CreateParameter("@RosterId", DbType.Guid, rosterId);
                        cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                        cmd.CreateParameter("@CostType", DbType.Boolean, costType == CostType.Actual);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        public void Delete(AreaHourlyWages areaHourlyWages)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"DELETE FROM AreaHourlyWages
                                            WHERE AreaId = @AreaId
                                            AND DateHour = @Hour
                                            AND WeekendingDate=@Weekending
                                            AND GroupId=@GroupId
                                            AND ActualsIndicator = @Actuals";

                        cmd.CreateParameter("@AreaId", DbType.Guid, areaHourlyWages.Area.Id);
                        cmd.CreateParameter("@Hour", DbType.DateTime, areaHourlyWages.Hour);
                        cmd.CreateParameter("@Actuals", DbType.Boolean, areaHourlyWages.ActualsIndicator);
                        cmd.CreateParameter("@Weekending", DbType.Date, areaHourlyWages.Weekending);
                        cmd.CreateParameter("@GroupId", DbType.Guid, areaHourlyWages.GroupId);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Update reports whether any row matched the key; only when none did is Create called, so
        /// an existing key has its TotalWages replaced instead of getting a second row.
        /// </summary>
        public void Save(AreaHourlyWages areaHourlyWages)
        {
            // first, try updating
            if (!Update(areaHourlyWages))
            {
                // update failed, so need to create
                Create(areaHourlyWages);
            }
        }

        /// <summary>
        /// Changes only TotalWages; area, hour, group, week-ending date and the actuals flag act as
        /// the key and are left as stored.
        /// </summary>
        public bool Update(AreaHourlyWages areaHourlyWages)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"UPDATE AreaHourlyWages 
                                            SET TotalWages = @Wages
                                            WHERE AreaId = @AreaId
                                            AND DateHour = @Hour 
                                            AND GroupId = @GroupId
                                            AND WeekendingDate = @Weekending
                                            AND ActualsIndicator = @Actuals";

                        cmd.CreateParameter("@Wages", DbType.Decimal, areaHourlyWages.TotalWages);
                        cmd.CreateParameter("@AreaId", DbType.Guid, areaHourlyWages.Area.Id);
                        cmd.CreateParameter("@Hour", DbType.DateTime, areaHourlyWages.Hour);
                        cmd.CreateParameter("@Actuals", DbType.Boolean, areaHourlyWages.ActualsIndicator);
                        cmd.CreateParameter("@Weekending", DbType.DateTime, areaHourlyWages.Weekending);
                        cmd.CreateParameter("@GroupId", DbType.Guid, areaHourlyWages.GroupId);

                        // ExecuteNonQuery returns the affected row count, so true means at least
                        // one existing row was changed and false means the key was absent.
                        return (cmd.ExecuteNonQuery() > 0);
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one row from the item's six properties, the same columns ReadCurrentRecord reads
        /// back.
        /// </summary>
        public void Create(AreaHourlyWages areaHourlyWages)
        {
            using (var con = GetConnection())
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"INSERT INTO AreaHourlyWages 
                                            (AreaId, DateHour, ActualsIndicator, TotalWages, WeekendingDate, GroupId)
                                            VALUES
                                            (@AreaId, @Hour, @Actuals, @Wages, @Weekending, @GroupId)";

                        cmd.CreateParameter("@AreaId", DbType.Guid, areaHourlyWages.Area.Id);
                        cmd.CreateParameter("@Hour", DbType.DateTime, areaHourlyWages.Hour);
                        cmd.CreateParameter("@Actuals", DbType.Boolean, areaHourlyWages.ActualsIndicator);
                        cmd.CreateParameter("@Wages", DbType.Decimal, areaHourlyWages.TotalWages);
                        cmd.CreateParameter("@Weekending", DbType.DateTime, areaHourlyWages.Weekending);
                        cmd.CreateParameter("@GroupId", DbType.Guid, areaHourlyWages.GroupId);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Maps the current reader row to a new AreaHourlyWages by column name, so the result set
        /// must include AreaId, ActualsIndicator, DateHour, TotalWages, WeekendingDate and GroupId.
        /// Area.Id is set directly, which relies on the new object already holding an Area
        /// instance; callers then swap in a full SimpleArea.
        /// </summary>
        private static AreaHourlyWages ReadCurrentRecord(DbDataReader reader)
        {
            var areaHourlyWages = new AreaHourlyWages();

            areaHourlyWages.Area.Id = reader.ValueAsUniqueIdentifier("AreaId");
            areaHourlyWages.ActualsIndicator = reader.ValueAsBoolean("ActualsIndicator");
            areaHourlyWages.Hour = reader.ValueAsDateTime("DateHour");
            areaHourlyWages.TotalWages = reader.ValueAsDecimal("TotalWages");
            areaHourlyWages.Weekending = reader.ValueAsDateTime("WeekendingDate");
            areaHourlyWages.GroupId = reader.ValueAsUniqueIdentifier("GroupId");

            return areaHourlyWages;
        }
    }
}

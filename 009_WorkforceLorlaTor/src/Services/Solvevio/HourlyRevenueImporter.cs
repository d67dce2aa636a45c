/*
 * Reads hourly sales totals for a date range from one of two source queries and turns them into
 * actual-cost HourlyRevenue lines. Each public Import goes through a private query method that
 * fills SolvevioHourlyRevenue records stamped to the whole hour. SolvevioToWorkforceRevenue then
 * matches each record to an area, that area's site target and a revenue stream. Records whose site
 * or target cannot be found are dropped. A missing stream falls back to the location sundry
 * stream, then the site sundry stream, and throws if neither exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENDALOR.Database.Core;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using log4net;

namespace Workforce.LorlaTor.Services.Solvevio
{
    public class HourlyRevenueImporter : BaseDBManager
    {
        /// <summary>
        /// Shared by all instances, so each log line is tagged with this class whichever importer
        /// writes it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(HourlyRevenueImporter));
        /// <summary>
        /// Each of these three collaborators is set once in the constructor and can never be null
        /// afterwards.
        /// </summary>
        private IRevenueStreamManager m_revenueStreamManager;
        private IAreaManager m_areaManager;
        private ISiteTargetReader m_siteTargetReader;

        /// <summary>
        /// Checks each dependency for null before storing it, so a missing one fails here rather
        /// than partway through an import.
        /// </summary>
        public HourlyRevenueImporter(string connectionString, IRevenueStreamManager revenueStreamManager, IAreaManager areaManager, ISiteTargetReader siteTargetReader) : base(connectionString)
        {
            if (revenueStreamManager == null) throw new ArgumentNullException("revenueStreamManager");
            m_revenueStreamManager = revenueStreamManager;
            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;
            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");
            m_siteTargetReader = siteTargetReader;
        }

        /// <summary>
        /// Always uses the TimeSales query, never the sales_facts one, over the seven days that end
        /// on weekending.
        /// </summary>
        public IEnumerable<HourlyRevenue> Import(DateTime weekending)
        {
            log.InfoFormat("Starting Solvevio Hourly Revenue Import for W/E: {0}", weekending);
            IEnumerable<SolvevioHourlyRevenue> solvevioRevenue = this.SolvevioImport(weekending);
            return SolvevioToWorkforceRevenue(solvevioRevenue);
        }

        /// <summary>
        /// The isSalesFacts flag picks which source query runs. Both results go through the same
        /// conversion, and the total elapsed wall-clock time is logged.
        /// </summary>
        public IEnumerable<HourlyRevenue> Import(DateTime startDate, DateTime endDate, bool isSalesFacts)
        {
            DateTime dt = DateTime.Now;
            log.InfoFormat("Starting Solvevio Hourly Revenue Import for Date Range: {0} to {1}", startDate, endDate);

            List<SolvevioHourlyRevenue> solvevioRevenue = new List<SolvevioHourlyRevenue>();
            
            if(isSalesFacts){
                solvevioRevenue.AddRange(this.SolvevioImportSalesFacts(startDate, endDate));
            } else {
                solvevioRevenue.AddRange(this.SolvevioImport(startDate, endDate));
            }

            IEnumerable<HourlyRevenue> revenues = SolvevioToWorkforceRevenue(solvevioRevenue);

            log.InfoFormat("End of Revenue Import: {0} s", DateTime.Now.Subtract(dt).TotalSeconds);

            return revenues;
        }

        /// <summary>
        /// Sums sales per day, hour, location, site and revenue group from sales_facts, leaving out
        /// internal sales and filtering by device_time with both bounds inclusive.
        /// </summary>
        private IEnumerable<SolvevioHourlyRevenue> SolvevioImportSalesFacts(DateTime startDate, DateTime endDate)
        {
            List<SolvevioHourlyRevenue> solvevioRevenue = new List<SolvevioHourlyRevenue>();
            using (DbConnection conn = base.GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // SalesValue is net of the four tax columns. For example, quantity 2 at
                        // price 10 with tax values 1, 0, 0 and 0 gives 20 - 2 = 18. Column order
                        // matters because the reader below uses ordinals: the_date is 0, hour 1,
                        // location 2, site 3 and revenue group 4.
                        cmd.CommandText = @"SELECT 
	                                        the_date,
	                                        time.hour,
	                                        location_id as RevenueLocationID, 
	                                        site_id as RevenueSiteID, 
	                                        revenue_group_id as RevenueDept, 
	                                        SUM((unit_sales_qty * unit_price) - (unit_sales_qty * (unit_tax_value + unit_tax1_value + unit_tax2_value + unit_tax3_value)))  AS SalesValue
                                        FROM sales_facts
                                        INNER JOIN date ON date.date_id = sales_facts.date_id
                                        INNER JOIN time ON time.time_id = sales_facts.time_id
                                        WHERE internal_sale = 0 AND (device_time >= @StartDate AND device_time <= @EndDate)
                                        GROUP BY date.the_date, time.Hour, location_id, site_id, revenue_group_id
                                        ORDER BY the_date DESC";
                        DBUtilities.CreateParameter(cmd, "@StartDate", DbType.DateTime, startDate);
                        DBUtilities.CreateParameter(cmd, "@EndDate", DbType.DateTime, endDate);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SolvevioHourlyRevenue saleData = new SolvevioHourlyRevenue();
                                
                                // LocationNumber
                                saleData.LocationNumber = reader.GetInt32(2);
                                
                                // SiteId
                                saleData.SiteId = Convert.ToInt32(reader.GetValue(3));
                                
                                // RevenueGroupNumber
                                saleData.RevenueGroupNumber = reader.GetInt16(4);

                                // Date (utc)
                                DateTime date = reader.GetDateTime(0);
                                // The hour comes from the joined time table as a byte and is
                                // combined with the calendar date. A date with hour 14 becomes
                                // that day at 14:00:00.
                                byte hour = reader.GetByte(1);
                                saleData.Date = new DateTime(date.Year, date.Month, date.Day, hour, 0, 0); 

                                // Sales Value
                                saleData.SalesValue = DBUtilities.ValueAsDecimal(reader, "SalesValue");

                                solvevioRevenue.Add(saleData);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if the query or a field read throws, so the connection is closed
                    // on every path.
                    conn.Close();
                }
            }
            
            // Logged before the rows are mapped to sites, so it includes rows that are later
            // dropped.
            log.InfoFormat("TOTAL LIST REVENUE {0}", solvevioRevenue.Sum(o => o.SalesValue));

            return solvevioRevenue;
        }

        /// <summary>
        /// Sums TimeSales.SalesValue minus TotalGST per location, site, revenue group and DateHour,
        /// joined to Location to get the site ID. The DateHour filter includes both bounds.
        /// </summary>
        private IEnumerable<SolvevioHourlyRevenue> SolvevioImport(DateTime startDate, DateTime endDate)
        {
            List<SolvevioHourlyRevenue> solvevioRevenue = new List<SolvevioHourlyRevenue>();

            using (DbConnection conn = base.GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT 
                                            Location.LocationNo AS RevenueLocationID,
                                            Location.SiteID AS RevenueSiteID,
                                            RevGroup AS RevenueDept,
                                            TimeSales.Datehour AS DateHour,
                                            SUM(TimeSales.SalesValue - TotalGST) AS SalesValue
                                        FROM TimeSales
                                        INNER JOIN Location ON TimeSales.LocationNo = Location.LocationNo
                                        WHERE TimeSales.DateHour >= @StartDate
                                        AND   TimeSales.DateHour <= @EndDate
                                        GROUP BY
                                             Location.LocationNo,
                                             Location.SiteID,
                                             RevGroup,
                                             DateHour";
                        DBUtilities.CreateParameter(cmd, "@StartDate", DbType.DateTime, startDate);
                        DBUtilities.CreateParameter(cmd, "@EndDate", DbType.DateTime, endDate);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SolvevioHourlyRevenue saleData = new SolvevioHourlyRevenue();
                                
                                // LocationNumber
                                saleData.LocationNumber = reader.GetInt32(0);
                                
                                // SiteId
                                saleData.SiteId = Convert.ToInt32(reader.GetValue(1));
                                
                                // RevenueGroupNumber
                                saleData.RevenueGroupNumber = reader.GetInt16(2);

                                // Date (utc)
                                DateTime date = reader.GetDateTime(3);
                                // Truncates to the hour, so a DateHour of 14:37:20 becomes
                                // 14:00:00 on the same day and matches the hourly buckets of the
                                // sales_facts path.
                                saleData.Date = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);

                                // Sales Value
                                saleData.SalesValue = DBUtilities.ValueAsDecimal(reader, "SalesValue");

                                solvevioRevenue.Add(saleData);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            log.InfoFormat("TOTAL LIST REVENUE {0}", solvevioRevenue.Sum(o => o.SalesValue));

            return solvevioRevenue;
        }

        /// <summary>
        /// Start keeps the time of day of weekending, but end uses its Date. A weekending at
        /// midnight gives six days earlier at 00:00 through 23:59:59 on the weekending day. A
        /// weekending of 15:00 starts at 15:00 six days earlier.
        /// </summary>
        public IEnumerable<SolvevioHourlyRevenue> SolvevioImport(DateTime weekending)
        {
            return this.SolvevioImport(weekending.AddDays(-6), weekending.Date.AddDays(1).AddSeconds(-1));
        }

        /// <summary>
        /// Site targets are read once per call. Each record is then resolved to an area, a target
        /// and a revenue stream, and only records that pass every step produce a line.
        /// </summary>
        private IEnumerable<HourlyRevenue> SolvevioToWorkforceRevenue(IEnumerable<SolvevioHourlyRevenue> solvevioRevenue)
        {
            List<HourlyRevenue> workforceRevenue = new List<HourlyRevenue>();
            // Caches area lookups by site ID, null results included, so each site ID hits the area
            // manager at most once per call.
            Dictionary<int, Area> sites = new Dictionary<int, Area>();
            Collection<SiteTarget> siteTargets = m_siteTargetReader.RetrieveSiteTargets();
            
            foreach (SolvevioHourlyRevenue sysRevenue in solvevioRevenue)
            {
                Area site = null;
                int siteid = sysRevenue.SiteId;
                if (sites.ContainsKey(siteid))
                {
                    site = sites[siteid];
                }
                else
                {
                    site = m_areaManager.Lookup(sysRevenue.SiteId);
                    sites.Add(siteid, site);
                }

                // An unknown site is skipped with a warning. Because the null is cached, the
                // warning repeats for every row of that site but the lookup does not.
                if (site == null)
                {
                    log.WarnFormat("No ifRevenueSite found for import site id {0}", sysRevenue.SiteId);
                    continue;
                }
                
                SiteTarget siteTarget = null;                
                
                // A site with no matching target is skipped without any log entry.
                siteTarget = CollectionUtilities.Find<SiteTarget>(siteTargets, o => o.AreaId == site.Id);
                
                if(siteTarget != null)
                {
                    RevenueStream rs = null;
                    
                    // Tries the exact site, location and revenue group stream first, then the
                    // location sundry stream, then the site sundry stream. Only when all three are
                    // missing does the whole import stop with an exception.
                    rs = m_revenueStreamManager.Lookup(sysRevenue.SiteId, sysRevenue.LocationNumber, sysRevenue.RevenueGroupNumber);
                    if (rs == null)
                    {
                        rs = m_revenueStreamManager.RetrieveRevenueLocationSundryStream(sysRevenue.SiteId, sysRevenue.LocationNumber);
                        if (rs == null)
                        {
                            rs = m_revenueStreamManager.RetrieveRevenueSiteSundryStream(sysRevenue.SiteId);
                            if (rs == null)
                            {
                                throw new InvalidOperationException("Site Sundry Revenuue Stream Not Configured!");
                            }
                        }
                    }
                    
                    // The window runs from the area's start of day for OperationalMinutes, capped
                    // at 1440 so it never spans more than one day. A 06:00 start with 1200 minutes
                    // gives an end of 02:00. The window is anchored on the record's date.
                    RosterTimeSpan periodRange = new RosterTimeSpan(
                        DateUtilities.DecodeTime(siteTarget.AreaStartOfDay),
                        DateUtilities.DecodeTime(siteTarget.AreaStartOfDay.AddMinutes(Math.Min(1440, siteTarget.OperationalMinutes))),
                        sysRevenue.Date);
                    
                    HourlyRevenue workforceLine = new HourlyRevenue();
                    workforceLine.CostType = CostType.Actual;
                    // A record after the window end is moved one day forward and one before its
                    // start is moved one day back, keeping the same hour. Records inside the
                    // window keep their date.
                    if (sysRevenue.Date > periodRange.End)
                        workforceLine.RevenueDateTime = sysRevenue.Date.AddDays(1);
                    else if (sysRevenue.Date < periodRange.Start)
                        workforceLine.RevenueDateTime = sysRevenue.Date.AddDays(-1);
                    else
                        workforceLine.RevenueDateTime = sysRevenue.Date;
                    workforceLine.Amount = sysRevenue.SalesValue;
                    workforceLine.RevenueStreamId = rs.Id;
                    // The site ID comes from the revenue stream's site, not from the area found
                    // above.
                    workforceLine.SiteId = rs.Site.Id;
                    
                    // Lines whose stream or site has an empty Guid are left out of the result.
                    if (workforceLine.RevenueStreamId != Guid.Empty && workforceLine.SiteId != Guid.Empty)
                    {
                        workforceRevenue.Add(workforceLine);
                    }
                }
            }
            
            // Counts only the lines returned, after all skipped records.
            log.DebugFormat("Imported {0} records", workforceRevenue.Count);
            
            return workforceRevenue;
        }
    }
}

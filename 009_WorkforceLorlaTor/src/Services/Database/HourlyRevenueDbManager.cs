using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using log4net;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Hourly revenue of the revenue streams in table HourlyRevenue: one row per stream, site, hour
    /// and kind (ActualsInd 1 for actual revenue, 0 for forecast).
    /// </summary>
    public class HourlyRevenueDbManager : BaseDBManager, IHourlyRevenueManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HourlyRevenueDbManager));

        public static readonly string[] Columns = { "RevStreamId", "SiteId", "DateTime", "ActualsInd", "Amount" };

        public HourlyRevenueDbManager()
        { }

        public HourlyRevenueDbManager(string connectionString)
            : base(connectionString)
        { }

        public static HourlyRevenue ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new HourlyRevenue
            {
                RevenueStreamId = reader.ValueAs<Guid>(mapping["RevStreamId"], Guid.Empty),
                SiteId = reader.ValueAs<Guid>(mapping["SiteId"], Guid.Empty),
                RevenueDateTime = reader.ValueAs<DateTime>(mapping["DateTime"], DateTime.MinValue),
                CostType = reader.ValueAs<bool>(mapping["ActualsInd"], false) ? CostType.Actual : CostType.Scheduled,
                Amount = reader.ValueAs<decimal>(mapping["Amount"], 0m)
            };
        }

        /// <summary>
        /// Saves the revenue of the hour: a second one for the same stream, site, hour and kind
        /// replaces the amount of the first.
        /// </summary>
        public void Create(HourlyRevenue revenue)
        {
            if (Exists(revenue))
            {
                Update(revenue);
                return;
            }

            log.DebugFormat("Creating hourly revenue for stream {0} at {1}", revenue.RevenueStreamId, revenue.RevenueDateTime);
            this.Execute("INSERT INTO HourlyRevenue (RevStreamId, SiteId, DateTime, ActualsInd, Amount) VALUES (@RevStreamId, @SiteId, @DateTime, @ActualsInd, @Amount)", cmd =>
            {
                AddKeyParameters(cmd, revenue);
                DBUtilities.CreateParameter(cmd, "@Amount", DbType.Currency, revenue.Amount);
            });
        }

        public void Delete(HourlyRevenue revenue)
        {
            throw new NotSupportedException();
        }

        public bool Exists(HourlyRevenue revenue)
        {
            return this.Count("SELECT COUNT(*) FROM HourlyRevenue WHERE RevStreamId=@RevStreamId AND SiteId=@SiteId AND DateTime=@DateTime AND ActualsInd=@ActualsInd",
                cmd => AddKeyParameters(cmd, revenue)) > 0;
        }

        public HourlyRevenue Retrieve(Guid siteId, Guid revenueStreamId, DateTime dateTime, CostType costType)
        {
            throw new NotSupportedException();
        }

        public HourlyRevenue Retrieve(HourlyRevenue revenue)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<HourlyRevenue> RetrieveRevenueForDay(Guid siteId, Guid areaId, DateTime dateTime, CostType costType)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<HourlyRevenue> RetrieveRevenueForRange(Guid siteId, Guid areaId, DateTime startDate, DateTime endDate, CostType costType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The site's hourly revenue of the kind from startDate to endDate, both included.
        /// </summary>
        public IEnumerable<HourlyRevenue> RetrieveList(Guid siteId, DateTime startDate, DateTime endDate, CostType costType)
        {
            return this.ReadList("SELECT " + StringUtilities.ColumnSelectList(Columns) + @" FROM HourlyRevenue
                                            WHERE SiteId=@SiteId AND DateTime BETWEEN @StartDate AND @EndDate AND ActualsInd=@ActualsInd", cmd =>
            {
                DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                DBUtilities.CreateParameter(cmd, "@StartDate", DbType.DateTime, startDate);
                DBUtilities.CreateParameter(cmd, "@EndDate", DbType.DateTime, endDate);
                DBUtilities.CreateParameter(cmd, "@ActualsInd", DbType.Boolean, costType == CostType.Actual);
            }, reader => new DatabaseOrdinalMapping(reader, Columns), ReadCurrentRow);
        }

        public void Update(HourlyRevenue revenue)
        {
            this.Execute("UPDATE HourlyRevenue SET Amount=@Amount WHERE RevStreamId=@RevStreamId AND SiteId=@SiteId AND DateTime=@DateTime AND ActualsInd=@ActualsInd", cmd =>
            {
                AddKeyParameters(cmd, revenue);
                DBUtilities.CreateParameter(cmd, "@Amount", DbType.Currency, revenue.Amount);
            });
        }

        private static void AddKeyParameters(DbCommand cmd, HourlyRevenue revenue)
        {
            DBUtilities.CreateParameter(cmd, "@RevStreamId", DbType.Guid, revenue.RevenueStreamId);
            DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, revenue.SiteId);
            DBUtilities.CreateParameter(cmd, "@DateTime", DbType.DateTime, revenue.RevenueDateTime);
            DBUtilities.CreateParameter(cmd, "@ActualsInd", DbType.Boolean, revenue.CostType == CostType.Actual);
        }
    }
}

/*
 * Declares reading and writing HourlyRevenue entries keyed by site, revenue stream, date-time and
 * CostType. Day and range reads narrow by area as well. An internal writer interface sits
 * alongside.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IHourlyRevenueManager
    {
        void Create(HourlyRevenue revenue);
        void Delete(HourlyRevenue revenue);
        bool Exists(HourlyRevenue revenue);
        HourlyRevenue Retrieve(Guid siteId, Guid revenueStreamId, DateTime dateTime, CostType costType);
        /// <summary>
        /// Retrieve can take a whole HourlyRevenue as its key, just as Exists and Delete do.
        /// </summary>
        HourlyRevenue Retrieve(HourlyRevenue revenue);
        IEnumerable<HourlyRevenue> RetrieveRevenueForDay(Guid siteId, Guid areaId, DateTime dateTime, CostType costType);
        IEnumerable<HourlyRevenue> RetrieveRevenueForRange(Guid siteId, Guid areaId, DateTime startDate, DateTime endDate, CostType costType);
        IEnumerable<HourlyRevenue> RetrieveList(Guid siteId, DateTime startDate, DateTime endDate, CostType costType);
        void Update(HourlyRevenue revenue);
    }

    /// <summary>
    /// The internal writer identifies records by int Id, unlike the public contract, which passes
    /// whole HourlyRevenue objects.
    /// </summary>
    internal interface IHourlyRevenueWriter
    {
        void Create(HourlyRevenue revenue);
        void Update(int Id, HourlyRevenue revenue);
        void Delete(int Id);
    }
}

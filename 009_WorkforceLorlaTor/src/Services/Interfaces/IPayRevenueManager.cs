/*
 * Declares pay revenue per area and pay period. Revenue can be inserted, updated with a bool
 * result, or adjusted by a decimal amount. It can be deleted by period, by area and period, or by
 * weekending and group, and reloaded or fetched for a site across a weekending range.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayRevenueManager
    {
        bool AnyRevenue(PayPeriod payPeriod);
        void Insert(PayRevenue revenue);
        PayRevenue RetrieveRevenueForArea(Guid groupId, DateTime weekending, Area area);
        PayRevenue RetrieveRevenueForArea(Area area, Guid periodEndingId);
        void AdjustRevenue(Area area, PayPeriod payPeriod, decimal adjustment);
        bool Update(PayRevenue revenue);
        void Delete(Guid periodEndingId);
        void Delete(Guid areaId, Guid periodEndingId);
        void Delete(DateTime weekending, Guid groupId);
        void ReloadPayRevenue(Guid siteId, PayPeriod payPeriod, DateTime firstWeekending, DateTime lastWeekending);
        /// <summary>
        /// Returns decimal amounts keyed by Guid for the site between the first and last weekending
        /// dates.
        /// </summary>
        Dictionary<Guid, decimal> RetrievePayRevenue(Guid siteId, DateTime firstWeekending, DateTime lastWeekending);
    }
}

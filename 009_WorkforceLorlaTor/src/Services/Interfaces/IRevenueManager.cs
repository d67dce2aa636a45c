/*
 * Declares revenue records keyed by revenue date and revenue stream Guid. It provides create,
 * retrieve, update and delete, roster revenue lists, and site lists by weekending or by date
 * range. It also has bulk operations that copy hourly data for a site and date, or reset actuals
 * across a time span.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueManager
    {
        void CopyFromHourly(Guid siteId, DateTime date);
        void Create(Revenue revenue);
        void Delete(DateTime revenueDate, Guid revenueStreamId);
        Collection<Revenue> RetrieveRosterRevenueList(Roster roster);  
        Revenue Retrieve(DateTime revenueDate, Guid revenueStreamId);
        void Update(DateTime revenueDate, Guid revenueStreamId, Revenue revenue);
        /// <summary>
        /// The actual and forecast stream updates each take an overwriteExisting flag that decides
        /// whether existing values are replaced.
        /// </summary>
        void UpdateRevenueStreamActual(Revenue revenue, bool overwriteExisting);
        void UpdateRevenueStreamForecast(Revenue revenue, bool overwriteExisting);
        IEnumerable<Revenue> RetrieveListForWeekending(Guid siteId, DateTime weekending);
        IEnumerable<Revenue> RetrieveList(Guid siteId, DateTime startDate, DateTime endDate);
        void ResetActuals(DateTime startTime, DateTime endTime);
    }
}

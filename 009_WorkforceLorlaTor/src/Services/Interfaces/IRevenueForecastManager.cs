/*
 * Declares revenue forecast configuration in two parallel forms, hourly and daily. Each form has
 * create, delete, retrieval by Guid, update by Guid and a per-group list. Site mappings pair one
 * hourly and one daily configuration Guid with a site Guid.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueForecastManager
    {        
        /// <summary>
        /// Listing site configurations takes a user Guid as well as the group Guid.
        /// </summary>
        IEnumerable<RevenueForecastSiteMapping> RetrieveSiteConfigurationList(Guid userId, Guid groupId);        
        void SetMapping(Guid siteId, Guid hourlyMappingId, Guid dailyMappingId);
        IEnumerable<RevenueForecastHourlyConfig> RetrieveHourlyList(Guid groupId);
        IEnumerable<RevenueForecastDailyConfig> RetrieveDailyList(Guid groupId);
        void Create(RevenueForecastDailyConfig config);
        void Create(RevenueForecastHourlyConfig config);
        void Delete(RevenueForecastDailyConfig config);
        void Delete(RevenueForecastHourlyConfig config);
        RevenueForecastDailyConfig RetrieveDailyConfig(Guid id);
        RevenueForecastHourlyConfig RetrieveHourlyConfig(Guid id);
        void Update(Guid id, RevenueForecastDailyConfig config);
        void Update(Guid id, RevenueForecastHourlyConfig config);
    }
}

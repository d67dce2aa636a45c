/*
 * Declares create, retrieve, update and delete of revenue locations by Guid, plus lists that are
 * unfiltered or filtered by revenue site. It also covers locations available for a revenue site,
 * and an area Guid lookup from integer site and location numbers.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueLocationManager
    {
        void Create(RevenueLocation location);
        void Delete(Guid id);
        RevenueLocation Retrieve(Guid id);
        IEnumerable<RevenueLocation> RetrieveList();
        /// <summary>
        /// When unAssignedOnly is true, the site's list is restricted by assignment status.
        /// </summary>
        IEnumerable<RevenueLocation> RetrieveList(Guid revenueSiteId, bool unAssignedOnly);
        IEnumerable<RevenueLocation> RetrieveAvailableForRevenueStream(Guid revenueSiteId);
        void Update(Guid id, RevenueLocation location);
        
        /// <summary>
        /// Retrieves an area id based on the
        /// solvevio site and location number
        /// </summary>
        Guid RetrieveAreaId(int solvevioSiteId, int solvevioLocationId);
    }
}

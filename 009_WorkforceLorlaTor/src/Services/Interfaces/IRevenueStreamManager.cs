/*
 * Declares revenue stream management. Streams can be looked up by integer site, location and
 * revenue group numbers, and sundry streams fetched at site or location level. Setters attach a
 * stream to a location or group within a site or mark it as sundry, and a site can be initialised.
 * Guid-keyed create, update and delete each return bool.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueStreamManager
    {
        RevenueStream Lookup(int solvevioSiteId, int solvevioLocationNumber, int solvevioRevenueGroupNumber);
        RevenueStream RetrieveRevenueSiteSundryStream(int solvevioSiteId);
        RevenueStream RetrieveRevenueLocationSundryStream(int solvevioSiteId, int solvevioLocationId);
        void SetIsSundryStream(Guid revenueStreamId, Guid siteId, bool isSundry);
        void SetRevenueLocation(Guid revenueStreamId, Guid siteId, Guid revenueLocationId);
        void SetRevenueGroup(Guid revenueStreamId, Guid siteId, Guid revenueGroupId);
        RevenueStream RetrieveSiteRevenueStream(Guid siteId);
        void InitaliseSiteRevenueStreams(Area site);
        bool Create(RevenueStream revenueStream);
        bool Delete(Guid id);
        RevenueStream Retrieve(Guid id);        
        /// <summary>
        /// Returns a single RevenueStream for the site, not a collection.
        /// </summary>
        RevenueStream RetrieveRevenueStreamList(Guid siteId);
        bool Update(Guid id, RevenueStream revenueStream);
    }
}

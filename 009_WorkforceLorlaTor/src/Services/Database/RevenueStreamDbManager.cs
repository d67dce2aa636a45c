using System;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Revenue streams in table RevenueStream. So far only the columns that the revenue manager
    /// selects when it joins RevenueStream; the manager methods come with the screens that use them.
    /// </summary>
    public class RevenueStreamDbManager : BaseDBManager, IRevenueStreamManager
    {
        /// <summary>
        /// The stream's description, read back by RevenueDbManager as "Description".
        /// </summary>
        public static readonly string RevenueStreamColumns = "RevenueStream.Description";

        public RevenueStreamDbManager()
        {
        }

        public RevenueStreamDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public RevenueStream Lookup(int solvevioSiteId, int solvevioLocationNumber, int solvevioRevenueGroupNumber)
        {
            throw new NotSupportedException();
        }

        public RevenueStream RetrieveRevenueSiteSundryStream(int solvevioSiteId)
        {
            throw new NotSupportedException();
        }

        public RevenueStream RetrieveRevenueLocationSundryStream(int solvevioSiteId, int solvevioLocationId)
        {
            throw new NotSupportedException();
        }

        public void SetIsSundryStream(Guid revenueStreamId, Guid siteId, bool isSundry)
        {
            throw new NotSupportedException();
        }

        public void SetRevenueLocation(Guid revenueStreamId, Guid siteId, Guid revenueLocationId)
        {
            throw new NotSupportedException();
        }

        public void SetRevenueGroup(Guid revenueStreamId, Guid siteId, Guid revenueGroupId)
        {
            throw new NotSupportedException();
        }

        public RevenueStream RetrieveSiteRevenueStream(Guid siteId)
        {
            throw new NotSupportedException();
        }

        public void InitaliseSiteRevenueStreams(Area site)
        {
            throw new NotSupportedException();
        }

        public bool Create(RevenueStream revenueStream)
        {
            throw new NotSupportedException();
        }

        public bool Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public RevenueStream Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public RevenueStream RetrieveRevenueStreamList(Guid siteId)
        {
            throw new NotSupportedException();
        }

        public bool Update(Guid id, RevenueStream revenueStream)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Declares create, retrieve, update and delete of revenue groups by Guid, a parameterless list,
 * and a list of the groups available for a given revenue stream Guid.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueGroupManager
    {
        void Create(RevenueGroup revenueGroup);
        void Delete(System.Guid id);
        RevenueGroup Retrieve(System.Guid id);
        IEnumerable<RevenueGroup> RetrieveList();
        IEnumerable<RevenueGroup> RetrieveAvailablForRevenueStream(Guid revenueStreamId);
        void Update(System.Guid id, RevenueGroup revenueGroup);
    }
}

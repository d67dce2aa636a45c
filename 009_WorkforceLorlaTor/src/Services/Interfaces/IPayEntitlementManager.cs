/*
 * Declares pay entitlements under a settable ApplicationId, with create, an existence check,
 * removal and retrieval by Guid, and a list that is either unfiltered or filtered by award Guid
 * and work type.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayEntitlementManager
    {
        int ApplicationId { get; set; }
        void Create(PayEntitlement entitlement);
        bool Exists(Guid id);
        void Remove(Guid id);
        PayEntitlement Retrieve(Guid id);
        Collection<PayEntitlement> RetrieveList(Guid wageRateAwardId, int wageRateWorkTypeId);
        Collection<PayEntitlement> RetrieveOverrideList();
        /// <summary>
        /// Resolves a code string from an award Guid, an integer work type and an override
        /// entitlement Guid.
        /// </summary>
        string RetrieveCode(Guid awardId, int workTypeId, Guid overrideEntitlementid);
        Collection<PayEntitlement> RetrieveList();      
    }
}

/*
 * Declares create, retrieve, update and delete of revenue sites keyed by Guid, plus a
 * parameterless list.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueSiteManager
    {        
        void Create(RevenueSite site);
        void Delete(System.Guid id);
        RevenueSite Retrieve(System.Guid id);        
        IEnumerable<RevenueSite> RetrieveList();
        void Update(System.Guid id, RevenueSite site);
    }
}

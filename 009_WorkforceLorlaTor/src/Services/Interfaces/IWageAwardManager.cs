/*
 * Saves, retrieves, lists and deletes wage awards; LinkedWageRateCount reports an int count of
 * wage rates linked to an award id.
 */
using System;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IWageAwardManager
    {
        void            Save(WageAward wageAward);
        void            Delete(Guid id);
        WageAward       Retrieve(Guid id);
        Collection<WageAward> RetrieveList();
        int LinkedWageRateCount(Guid id);
    }
}

/*
 * Declares create, retrieve, update and delete of PenaltyType records keyed by Guid, plus a
 * parameterless list.
 */
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core.Penalties;
using System;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPenaltyTypeManager
    {
        void Create(PenaltyType penaltyType);
        void Delete(Guid id);
        PenaltyType Retrieve(Guid id);
        Collection<PenaltyType> RetrieveList();
        void Update(Guid id, PenaltyType penaltyType);
    }
}

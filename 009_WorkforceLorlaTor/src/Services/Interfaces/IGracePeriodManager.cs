/*
 * Declares storage of GracePeriod records. These can be deleted by their own id or by a reference
 * id paired with a GracePeriodReferenceCode.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IGracePeriodManager
    {
        void Create(GracePeriod gracePeriod);
        void Delete(Guid id);
        void Delete(Guid referenceId, GracePeriodReferenceCode referenceCode);
        GracePeriod Retrieve(Guid id);
        GracePeriod RetrieveByReference(Guid referenceId);
        Collection<GracePeriod> RetrieveList();
        void Update(Guid id, GracePeriod gracePeriod);
        /// <summary>
        /// LinkGracePeriod takes only the grace period object.
        /// </summary>
        void LinkGracePeriod(GracePeriod gracePeriod);
    }
}

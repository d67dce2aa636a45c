/*
 * Creates, retrieves, lists and deletes work types, which are keyed by an int id rather than a
 * Guid.
 */
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IWorkTypeManager
    {
        #region Methods

        #region General methods

        void            Create(WorkType workType);
        void            Delete(int workTypeId);
        WorkType        Retrieve(int id);
        Collection<WorkType>    RetrieveList();

        #endregion General methods

        #endregion Methods
    }
}

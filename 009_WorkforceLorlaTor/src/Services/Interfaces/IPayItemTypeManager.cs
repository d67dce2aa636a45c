using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    /// <summary>
    /// Interface for allowing management of PayItemType information.
    /// </summary>
    public interface IPayItemTypeManager
    {
        /// <summary>
        /// Create a PayItemType
        /// </summary>
        /// <param name="payItemType">The PayItemType object to persist.</param>
        void Create(PayItemType payItemType);

        /// <summary>
        /// Delete the PayItemType.
        /// </summary>
        /// <param name="id">ID of the item to be deleted.</param>
        /// <param name="subTargetId">Subtarget ID of the item to be deleted.</param>
        void Delete(int id, int subTargetId);

        /// <summary>
        /// Retrieve a PayItemType
        /// </summary>
        /// <param name="id">ID of the item to be retrieved.</param>
        /// <param name="subTargetId">Subtarget ID of the item to be retrieved.</param>
        /// <returns>PayItemType information</returns>
        PayItemType Retrieve(int id, int subTargetId);

        /// <summary>
        /// Update a PayItemType.
        /// </summary>
        /// <param name="id">ID of the item to be updated.</param>
        /// <param name="subTargetId">Subtarget ID of the item to be updated.</param>
        /// <param name="payItemType">The PayItemType object to update.</param>
        void Update(int id, int subTargetId, PayItemType payItemType);

        /// <summary>
        /// Retrieve list of all PayItemTypes.
        /// </summary>
        /// <returns>PayItemType information</returns>
        Collection<PayItemType> RetrieveList();
    }
}

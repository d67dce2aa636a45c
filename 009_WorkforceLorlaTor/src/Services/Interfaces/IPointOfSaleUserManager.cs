using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPointOfSaleUserManager
    {   
        SecurityUser SecurityUserFromPointOfSaleUserId(int solvevioUserId);

        /// <summary>
        /// Create a PointOfSaleUser.
        /// </summary>
        /// <param name="user">The POS user object to persist.</param>
        void Create(PointOfSaleUser user);

        /// <summary>
        /// Delete a POS user.
        /// </summary>
        /// <param name="id">ID of the user to be deleted.</param>
        void Delete(Guid id);

        /// <summary>
        /// Update a POS user.
        /// </summary>
        /// <param name="id">ID of the POS user to be updated.</param>
        /// <param name="user">The POS user object to update.</param>
        void Update(Guid id, PointOfSaleUser user);
        PointOfSaleUser Retrieve(Guid id);
        PointOfSaleUser Retrieve(int userId);
        IEnumerable<PointOfSaleUser> RetrieveList();
        IEnumerable<PointOfSaleUser> RetrieveUnlinkedToEmployeeList();
        IEnumerable<PointOfSaleUser> RetrieveUnlinkedToSecurityUserList();

        /// <summary>
        /// Maps a SOLVEVIO site id to a workforce group id.
        /// </summary>
        /// <param name="siteId">SOLVEVIO site ID to be translated.</param>
        /// <returns>Group ID or Guid.Empty if site not found.</returns>
        Guid SolvevioSiteIdToWorkforceGroupId(int siteId);

        PointOfSaleUser RetrieveFromEmployeeId(Guid employeeId);

        Guid RetrieveLinkedEmployeeIdFromPOSId(Guid posId);
    }
}

using System;

using Workforce.LorlaTor.Core;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ISecurityGroupManager
    {
        void Create(SecurityGroup group);
        void Delete(Guid id);
        bool Exists(string groupName);
        SecurityGroup Retrieve(Guid id);
        Collection<SecurityGroup> RetrieveList();
        void Update(Guid id, SecurityGroup group);

        /// <summary>
        /// Counts the number of users.
        /// </summary>
        /// <param name="id">The ID of the group.</param>
        int CountNumberOfUsers(Guid id);   
        int CountNumberOfUsers();
        int CountNumberOfGroups();
    }
}

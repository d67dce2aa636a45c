using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ISecurityUserManager
    {
        /// <summary>
        /// Retrieves a list of users who are to receive notifications regarding Leave.
        /// </summary>
        /// <param name="employeeId">ID of the employee to check notification for.</param>
        /// <returns>A <see cref="IEnumerable&lt;SecurityUser&gt;"/> object.</returns>
        IEnumerable<SecurityUser> RetrieveDutyManagers(Guid employeeId);

        /// <summary>
        /// Retrieves a list of users who are to receive notifications regarding Leave at the specified site.
        /// </summary>
        /// <param name="areaId">The ID of the site.</param>
        /// <returns>A <see cref="IEnumerable&lt;SecurityUser&gt;"/> object.</returns>
        IEnumerable<SecurityUser> RetrieveNotificationList(Guid areaId);

        /// <summary>
        /// Retrieves the notification areas for the specified user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>A list of areas</returns>
        IEnumerable<Area> RetrieveUserNotificationAreas(Guid userId);

        /// <summary>
        /// Sets the notification areas for the specified user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="list">The list of areas</param>
        void SetUserNotificationAreas(Guid userId, IEnumerable<Area> list);
        
        bool IsSupportLoginEnabled { get; set; }
        bool HasApprovedLeaveRequests(Guid securityUserId);
        void ResetEmployeeLink(Guid employeeId);
        void LinkToEmployee(Guid securityUserId, Guid employeeId);

        /// <summary>
        /// Adds Department to User.
        /// </summary>
        /// <param name="id">Id of User.</param>
        /// <param name="departmentId">Id of Department.</param>
        void AddUserDepartment(Guid id, Guid departmentId);

        /// <summary>
        /// Create a User.
        /// </summary>
        /// <param name="user">The User object to persist.</param>
        void Create(SecurityUser user);

        /// <summary>
        /// Delete a User.
        /// </summary>
        /// <param name="id">ID of the user to be deleted.</param>
        void Delete(Guid id);

        /// <summary>
        /// Removes Department from User
        /// </summary>
        /// <param name="id">Id of User.</param>
        /// <param name="departmentId">Id of Department.</param>
        void RemoveUserDepartment(Guid id, Guid departmentId);

        /// <summary>
        /// Removes all Department from User
        /// </summary>
        /// <param name="id">Id of User.</param>
        void RemoveUserDepartments(Guid id);

        SecurityUser Retrieve(string userName, string password);

        /// <summary>
        /// Retrieves the user information.
        /// </summary>
        /// <param name="id">ID of the user to be retrieved.</param>
        SecurityUser Retrieve(Guid id);

        /// <summary>
        /// Retrieves the security user using the supplied point of sale system user ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// A <see cref="SecurityUser"/> object.
        /// </returns>
        SecurityUser RetrieveByPointOfSaleId(Guid id);

        SecurityUser RetrieveByPointOfSaleUserId(int userId);

        IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId, bool showAll);
        IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId);
        IEnumerable<Guid> RetrieveReportUsers(Guid securityUserId);
        IEnumerable<Guid> RetrieveUserDepartments(Guid siteId,Guid employeeId);
        IEnumerable<Guid> RetrieveUserDepartments(Guid employeeId);
        
        /// <summary>
        /// Update a User.
        /// </summary>
        /// <param name="id">ID of the user to be updated.</param>
        /// <param name="user">The User object to update.</param>
        void Update(Guid id, SecurityUser user);

        /// <summary>
        /// Updates the password of a User.
        /// </summary>
        /// <param name="id">ID of the user to be updated.</param>
        /// <param name="newPassword">The new password.</param>
        void Update(Guid id, string newPassword);        

        /// <summary>
        /// Determines whether a user with the specified name exists.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        bool Exists(string userName);

        IEnumerable<SecurityUser> RetrieveList();

        /// <summary>
        /// Lists all users linked to the specified employee.
        /// </summary>
        /// <param name="employeeId">Id of the employee.</param>
        /// <returns>Users linked to this employee or an empty enumerator</returns>
        IEnumerable<SecurityUser> RetrieveList(Guid employeeId);

        IEnumerable<Guid> RetrieveLinkedEmployeeIds();
        SecurityUser RetrieveFromPayrollNumber(string payrollNumber, int applicationId);
    }
}

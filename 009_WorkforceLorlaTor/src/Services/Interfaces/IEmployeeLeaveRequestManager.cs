/*
 * Declares the contract for saving, fetching and deleting employee leave requests; every lookup
 * and one delete overload take a group id with the key.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeLeaveRequestManager
    {
        /// <summary>
        /// Gives a yes-or-no answer for one security user in one group, without returning the
        /// requests.
        /// </summary>
        bool IsAnyUnapprovedLeaveRequest(Guid securityUserId, Guid groupId);
        void Delete(EmployeeLeaveRequest request);
        void Delete(Guid id, Guid groupId);
        EmployeeLeaveRequest Retrieve(Guid id, Guid groupId);
        /// <summary>
        /// Narrows one employee's requests to a start and end date.
        /// </summary>
        IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, Employee employee, DateTime startDate, DateTime endDate);
        IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, SecurityUser securityUser, EmployeeLeaveRequestApprovalStatus status);
        IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, SecurityUser securityUser);
        IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, Employee employee);
        void Save(EmployeeLeaveRequest request);
    }
}

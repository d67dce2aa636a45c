/*
 * Declares the contract for leave entitlements: saving, deleting and fetching them by Guid or as a
 * list, checking whether one is linked to an employee, and two separate DayType queries for one
 * entitlement.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ILeaveEntitlementManager
    {
        void Delete(LeaveEntitlement entitlement);
        /// <summary>
        /// Takes only the entitlement, so the link check cannot be narrowed to a particular
        /// employee.
        /// </summary>
        bool IsLinkedToEmployee(LeaveEntitlement entitlement);
        IEnumerable<EmployeeLeaveEntitlement> RetrieveLeaveEntitlements(Employee employee);
        IEnumerable<DayType> RetrieveLeaveHours(LeaveEntitlement entitlement);
        IEnumerable<DayType> RetrieveApplicableHours(LeaveEntitlement entitlement);
        void Persist(LeaveEntitlement entitlement);
        LeaveEntitlement Retrieve(System.Guid id);
        IEnumerable<LeaveEntitlement> RetrieveList();
    }
}

/*
 * Declares the employee service contract: leave balances and entitlements, cards, areas,
 * classifications, point-of-sale integration, and employee retrieval, creation, update and
 * deletion. Members are keyed mostly by employee, group, site or user Guids. The many retrieval
 * overloads differ in which of these they narrow on and in how terminated employees are treated.
 * AutoReadEmployeeCards is the only property the interface exposes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeManager
    {
        bool AutoReadEmployeeCards { get; set; }

        IEnumerable<Employee> RetrieveWithoutEmployeeCode(Guid groupId, int applicationId);
        IEnumerable<Guid> RetrieveListByEmployeeType(Guid groupId, Guid employeeTypeId);
        /// <summary>
        /// Returns planned leave hours as a decimal for one employee and DayType, either up to a
        /// given date or with no date bound.
        /// </summary>
        decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType, DateTime upToDate);
        decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType);
        IEnumerable<EmployeeLeaveBalanceAuditLog> RetrieveLeaveBalanceHistory(EmployeeLeaveBalance balance, DateTime startDate, DateTime endDate);
        /// <summary>
        /// Takes a decimal adjustment amount together with the acting SecurityUser and a reason
        /// string. RetrieveLeaveBalanceHistory returns EmployeeLeaveBalanceAuditLog entries for a
        /// balance over a date range.
        /// </summary>
        void AdjustEmployeeLeaveBalance(EmployeeLeaveBalance balance, SecurityUser user, decimal adjustmentAmount, string reason);
        EmployeeLeaveBalance RetrieveLeaveBalance(Employee employee, DayType dayType);
        void AddEntitlement(Guid employeeId, EmployeeLeaveEntitlement entitlement);
        void RemoveEntitlement(Guid id);
        /// <summary>
        /// Leave balances can be looked up by Employee and DayType objects, or by employee Guid and
        /// int day type id.
        /// </summary>
        EmployeeLeaveBalance RetrieveLeaveBalance(Guid employeeId, int dayTypeId);
        void InitialiseLeaveBalance(Employee employee, EmployeeLeaveBalance balance);
        IEnumerable<EmployeeLeaveBalance> RetrieveLeaveBalances(Guid employeeId);
        IEnumerable<ICode> RetrieveDuties(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType);
        /// <summary>
        /// Card numbers are plain strings. A single card is looked up by group and number,
        /// available and next numbers are listed per group, and card lists are taken per group and
        /// user.
        /// </summary>
        EmployeeCard RetrieveEmployeeCard(Guid groupId, string cardNumber);
        IEnumerable<string> RetrieveAvailableCardRange(Guid groupId);
        IEnumerable<EmployeeCard> RetrieveCards(Guid groupId, Guid userId);
        Employee RetrieveBySecurityUser(Guid userId);
        string NextAvailableEmployeeCard(Guid groupId);

        /// <summary>
        /// Takes both an employee id and a user id, and the isIntegrated bool sets integration on
        /// or off on each call.
        /// </summary>
        void IntegrateWithPointOfSale(Guid employeeId, Guid userId, bool isIntegrated);

        int RetrieveActiveEmployeeCount(Guid groupId);
        void ChangeEmployeeTypeClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification);
        /// <summary>
        /// Both take the original and the new classification for the same employee, so a caller can
        /// pass one pair to each.
        /// </summary>
        void UpdateNonCompletedRostersToNewClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification);
        void SetDefaultClassification(Guid employeeId, EmployeeTypeClassification classification);
        bool HasClassification(Guid employeeId, EmployeeTypeClassification classification);
        EmployeeTypeClassification RetrieveDefaultClassification(Guid employeeId);
        EmployeeTypeClassification RetrieveClassification(Guid employeeId, Guid employeeTypeId, Guid classificationId);
        /// <summary>
        /// A classification can be found by employee, employee type and classification ids, or by
        /// roster detail id and CostType.
        /// </summary>
        EmployeeTypeClassification RetrieveClassification(Guid rosterDetailId, CostType costType);
        Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications();
        Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId);
        /// <summary>
        /// Takes an int atAge in addition to the employee id.
        /// </summary>
        Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId, int atAge);
        void AddEmployeeArea(Guid employeeId, Guid areaId);
        void AddEmployeeCard(Guid employeeId, Guid groupId, string cardNumber);
        void DeleteEmployeeArea(Guid employeeId, Guid areaId);
        void DeleteEmployeeAreas(Guid employeeId);
        void DeleteEmployeeCard(Guid employeeId);
        /// <summary>
        /// Card deletion removes either all of an employee's cards or one given card number.
        /// EmployeeCardExists likewise checks by employee or by group.
        /// </summary>
        void DeleteEmployeeCard(Guid employeeId, string cardNumber);
        void Delete(Guid employeeId);
        bool EmployeeCardExists(Guid employeeId, string cardNumber);
        bool EmployeeCardExists(string cardNumber, Guid groupId);
        Collection<string> RetrieveEmployeeCards(Guid employeeId);
        IEnumerable<Area> RetrieveEmployeeAreas(Guid employeeId);
        /// <summary>
        /// Has the same signature as RetrieveEmployeeAreas and differs only by name.
        /// </summary>
        IEnumerable<Area> RetrieveEmployeeAreasIgnoreLimitFlag(Guid employeeId);
        /// <summary>
        /// Area lookups come back as an EmployeeAreaLookupDictionary per group. One overload lets
        /// the caller include terminated employees; the current-employees variant takes only the
        /// group.
        /// </summary>
        EmployeeAreaLookupDictionary RetrieveEmployeeAreaLookup(Guid groupId, bool includeTerminated);
        EmployeeAreaLookupDictionary RetrieveCurrentEmployeesAreaLookup(Guid groupId);
        Employee Retrieve(Guid employeeId);
        /// <summary>
        /// A single employee can be found by id, or by card number with or without a group id.
        /// </summary>
        Employee Retrieve(string cardNumber, Guid groupId);
        Employee Retrieve(string cardNumber);
        /// <summary>
        /// List overloads take either a terminatedAfter date or an includeTerminated flag,
        /// optionally narrowed by user or site.
        /// </summary>
        IEnumerable<Employee> RetrieveList(Guid groupId, DateTime terminatedAfter);
        IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, DateTime terminatedAfter);
        IEnumerable<Employee> RetrieveListBySiteId(Guid siteId, Guid groupId, Guid userId, DateTime terminatedAfter);
        IEnumerable<Employee> RetrieveList(Guid groupId);
        IEnumerable<Employee> RetrieveList(Guid groupId, bool includeTerminated);
        IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, bool includeTerminated);
        /// <summary>
        /// The summary list overloads follow the same shape as the full list overloads.
        /// </summary>
        IEnumerable<Employee> RetrieveSummaryList(Guid groupId);
        IEnumerable<Employee> RetrieveSummaryList(Guid groupId, bool includeTerminated);
        IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid userId, bool includeTerminated);
        IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid siteId, Guid userId, bool includeTerminated);
        Collection<Employee> RetrieveActiveEmployeeList(Guid groupId);
        /// <summary>
        /// Update takes the id separately from the Employee object, while Create takes only the
        /// object.
        /// </summary>
        void Update(Guid id, Employee employee);
        void Create(Employee employee);
        void AddEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification);
        void RemoveEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification);
        void UpdateEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification);
    }
}

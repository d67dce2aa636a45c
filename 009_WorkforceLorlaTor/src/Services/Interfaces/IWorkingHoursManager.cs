/*
 * Maintains working-hours records and their categories, and answers hour queries for an employee
 * on a roster date within a category and week cycle id. It reports employee counts per
 * working-hours record, per category and keyed by Guid, and lists records filtered by
 * WorkTypeCode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IWorkingHoursManager
    {
        int EmployeeCount(WorkingHours workingHour);
        Dictionary<Guid, int> RetrieveEmployeeCounts();
        /// <summary>
        /// Returns working-hours details grouped in collections under a Guid key.
        /// </summary>
        Dictionary<Guid, Collection<WorkingHoursDetail>> RetrieveWorkingHoursLookup();
        WorkingHoursDetail Retrieve(Employee employee, DateTime rosterDate, WorkingHoursCategory category, int weekCycleId);
        /// <summary>
        /// The three Calculate methods share the lookup arguments of Retrieve above and return
        /// hours as a decimal; only the standard-hours variant adds isLeaveHours.
        /// </summary>
        decimal CalculateMinimumHours(Employee employee, DateTime rosterDate, WorkingHoursCategory category, int weekCycleId);
        decimal CalculateEmployeeStandardHours(Employee employee, DateTime rosterDate, WorkingHoursCategory category, bool isLeaveHours, int weekCycleId);
        decimal CalculatePublicHolidayStandardHours(Employee employee, DateTime rosterDate, WorkingHoursCategory category, int weekCycleId);
        
        #region General
        void Create(WorkingHours hours);
        void Delete(Guid id);
        WorkingHours Retrieve(Guid id);
        void Update(Guid id, WorkingHours hours);
        Collection<WorkingHours> RetrieveList();
        Collection<WorkingHours> RetrieveList(WorkTypeCode workType);
        #endregion

        #region Categories
        void CreateCategory(WorkingHoursCategory category);
        void UpdateCategory(Guid id, WorkingHoursCategory category);
        void DeleteCategory(Guid id);
        WorkingHoursCategory RetrieveCategory(Guid id);
        Collection<WorkingHoursCategory> RetrieveCategories();
        int WorkingHourCount(Guid categoryId);
        bool CategoryExists(string description);
        #endregion
    }
}

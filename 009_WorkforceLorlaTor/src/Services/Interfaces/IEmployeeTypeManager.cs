/*
 * Declares management of employee types, their penalties and per-employee classification defaults.
 * It also includes checks for roster use and for reuse of a description.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeTypeManager
    {
        /// <summary>
        /// The full and plain reads of classification defaults share a signature: both take an
        /// employee id and a reference type.
        /// </summary>
        IEnumerable<EmployeeClassificationDefault> RetrieveFullClassificationDefaults(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType);
        bool Exists(EmployeeClassificationDefault classification);
        void AddClassificationDefault(EmployeeClassificationDefault classification);
        IEnumerable<EmployeeClassificationDefault> RetrieveClassificationDefaults(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType);
        void RemoveClassificationDefault(EmployeeClassificationDefault classification);
        void AddPenalty(EmployeeType employeeType, Penalty penalty);
        void RemovePenalty(EmployeeType employeeType, Penalty penalty);
        Collection<EmployeeType> RetrieveActiveList();
        Collection<EmployeeType> RetrieveList();
        /// <summary>
        /// RetrieveDefault takes an int named employeeId, whereas Retrieve uses a Guid type id.
        /// </summary>
        EmployeeType RetrieveDefault(int employeeId);
        EmployeeType Retrieve(Guid id);
        /// <summary>
        /// Returns a map from Guid keys to int counts.
        /// </summary>
        Dictionary<Guid, int> RetrieveEmployeeCounts();
        void Create(EmployeeType employeeType);
        void Update(Guid id, EmployeeType employeeType);
        /// <summary>
        /// Roster use can be checked for a whole EmployeeType or for a single
        /// EmployeeTypeClassification.
        /// </summary>
        bool IsUsedInRoster(EmployeeType employeeType);
        bool IsUsedInRoster(EmployeeTypeClassification classification);
        void Delete(Guid id);
        bool IsDescriptionUsed(string description);
    }
}

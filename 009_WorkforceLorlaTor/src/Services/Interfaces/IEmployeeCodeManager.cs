/*
 * Declares a two-way mapping between employee Guids and string codes, scoped by a settable int
 * ApplicationId.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeCodeManager
    {
        int ApplicationId { get; set; }
        void RemoveOrphaned();
        /// <summary>
        /// ifEmployeeId and EmployeeId have the same signature, taking a string code and returning
        /// a Guid. Remove and Exists each work from either side of the mapping.
        /// </summary>
        Guid ifEmployeeId(string employeeCode);
        string EmployeeCode(Guid employeeId);
        Guid EmployeeId(string employeeCode);
        bool Exists(Guid employeeId);
        bool Exists(string code);
        void Remove(Guid employeeId);
        void Remove(string code);
        void UpdateCode(Guid employeeId, string newCode);
        void Create(Guid employeeId, string code);
        void AssignCurrentEmployeeCodes(IEnumerable<Employee> employees); 
    }
}

/*
 * Declares management of DepartmentCode entries tied to a location and an area, scoped by a
 * settable int ApplicationId.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IDepartmentCodeManager
    {
        int ApplicationId { get; set; }
        void RemoveOrphaned();
        bool Exists(Guid locationId, Guid areaId);
        /// <summary>
        /// Existence is tested by location plus area id or by location plus department name.
        /// Retrieve finds a code either by location and code string or by area id alone.
        /// </summary>
        bool Exists(Guid locationId, string departmentName);
        void UpdateDepartmentCode(Area area, Guid locationId, string newDepartmentCode);
        void UpdateLabel(Guid areaId, Guid locationId, string newLabel);
        string Label(Guid areaId);
        DepartmentCode Retrieve(Guid locationId, string code);
        DepartmentCode Retrieve(Guid areaId);
        DepartmentCode DepartmentCode(Guid areaId);
        void Create(DepartmentCode code);
        void Update(Guid departmentId, DepartmentCode code);
        void Remove(Guid departmentId);
    }
}

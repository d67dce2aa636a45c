using System;
using System.Collections.Generic;
using System.Linq;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The areas each employee may work in, keyed by employee id, as loaded for a group.
    /// </summary>
    public class EmployeeAreaLookupDictionary : Dictionary<Guid, List<Guid>>
    {
        private static readonly Guid[] NoAreas = new Guid[0];

        /// <summary>
        /// Adds an area to the employee's areas (once).
        /// </summary>
        public void AddEmployeeArea(Guid employeeId, Guid areaId)
        {
            List<Guid> areas;
            if (!TryGetValue(employeeId, out areas))
            {
                areas = new List<Guid>();
                Add(employeeId, areas);
            }
            if (!areas.Contains(areaId))
                areas.Add(areaId);
        }

        /// <summary>
        /// The employee's areas; none for an employee that is not in the lookup.
        /// </summary>
        public IEnumerable<Guid> RetrieveEmployeeAreas(Guid employeeId)
        {
            List<Guid> areas;
            if (TryGetValue(employeeId, out areas))
                return areas;
            return NoAreas;
        }

        public bool IsAvailableInArea(Guid employeeId, Guid areaId)
        {
            return RetrieveEmployeeAreas(employeeId).Contains(areaId);
        }

        /// <summary>
        /// The employees that may work in the area.
        /// </summary>
        public IEnumerable<Guid> ByArea(Guid areaId)
        {
            return this.Where(o => o.Value.Contains(areaId)).Select(o => o.Key).ToList();
        }
    }
}

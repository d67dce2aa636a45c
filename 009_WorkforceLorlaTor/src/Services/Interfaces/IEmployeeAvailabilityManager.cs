/*
 * Declares per-employee availability, held either as one EmployeeAvailability object or as
 * EmployeeUnavailableRecord lists per day of the week.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeAvailabilityManager
    {
        void Create(Guid employeeId, EmployeeAvailability availability);
        void Delete(Guid employeeId, DayOfWeek dayOfWeek);
        void Delete(Guid employeeId);
        EmployeeAvailability RetrieveAvailability(Guid employeeId);
        IEnumerable<EmployeeUnavailableRecord> RetrieveList(Guid employeeId);
        /// <summary>
        /// Takes the full record list for one day of the week at once, rather than adding records
        /// one at a time.
        /// </summary>
        void SetDayAvailability(Guid employeeId, DayOfWeek dayOfWeek, IEnumerable<EmployeeUnavailableRecord> list);
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRosterDetailManager
    {
        void SetAuctionId(Guid rosterDetailId, int auctionId);        
        
        IEnumerable<RosterDetail> RetrieveRosterDetail(Guid siteId, DateTime startDate, DateTime endDate);
        
        IEnumerable<RosterDetail> RetrieveRosterDetail(IEnumerable<Guid> areaList, DateTime startDate, DateTime endDate);
                        
        EmployeeRosterNoteCollection RetrieveRosterNotes(Guid employeeId, DateTime startDate, DateTime endDate);

        EmployeeRosterNoteCollection RetrieveRosterNotes(DateTime startDate, DateTime endDate);

        EmployeeRosterNote RetrieveRosterNotes(Employee employee, int year, int month);

        Guid AddRosterSundry(Guid rosterDetailId, Guid penaltyId);
        void RemoveRosterSundry(Guid id);
        void RemoveRosterSundry(Guid rosterDetailId, Guid penaltyId);

        void UpdateActuals(Guid rosterDetailId, RosterDetail rosterDetail);

        void UpdateScheduled(Guid rosterDetailId, RosterDetail rosterDetail);

        /// <summary>
        /// Returns the shifts on the provided day of an employee's configured roster period.
        /// </summary>
        Collection<RosterDetail> RetrieveShiftsOnDay(Guid employeeId, DateTime endDate, int daysPrior);
        
        /// <summary>
        /// Call from roster, this ensures it grabs all details for the employee within
        /// the nominally configured date range. Getting from the roster table does
        /// not do this.
        /// </summary>
        IEnumerable<RosterDetail> RetrieveShiftsForRoster(Guid rosterId, Guid employeeId);
        Collection<RosterDetail> Retrieve(Guid rosterId);
        RosterDetail RetrieveRosterDetail(Guid rosterDetailId);
        Collection<RosterDetail> RetrieveRosterDetail(Employee employee, DateTime rosterDate);
        IEnumerable<RosterDetail> RetrieveRosterDetailStartBased(IEnumerable<Guid> areaList, Employee employee, DateTime rosterDate);
        void Update(Guid rosterDetailId, RosterDetail rosterDetail);
        void Create(Roster roster, RosterDetail rosterDetail);
        void Delete(Guid id);

        IEnumerable<RosterDetail> RetrieveRosterDetailForGroup(Guid groupId, DateTime startDate, DateTime endDate);
    }
}

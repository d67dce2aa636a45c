using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRosterManager
    {
        void Complete(Roster roster, bool lockCompleted);

        void Activate(Roster roster);
        void DeActivate(Roster roster);

        WeeklyRosterStatus RetrieveRosterCycleStatus(Guid groupId, DateTime firstWeekending, DateTime lastWeekending);

        WeeklyRosterStatus RetrieveRosterCycleStatus(Guid groupId, Guid siteId, DateTime firstWeekending,
            DateTime lastWeekending);

        /// <summary>
        /// Retrieves all of the rosters for an area
        /// </summary>
        Collection<Roster> RetrieveAreaList(Guid areaId, DateTime weekending, params RosterStatus[] status);

        /// <summary>
        /// Retrieves all of the rosters for an area regardless of weekending
        /// </summary>
        Collection<Roster> RetrieveAreaList(Guid areaId, params RosterStatus[] status);

        Collection<Roster> RetrieveList(Guid groupId, DateTime weekending);
        IEnumerable<Roster> RetrieveList(Guid groupId, Guid siteId, DateTime weekending);
        Collection<Roster> RetrieveList(Guid groupId);
        Collection<Roster> RetrieveList(Guid groupId, RosterStatus status);

        /// <summary>
        /// Retrieves the available output of rosters, sites and revenue for the purposes of constructing
        /// a standard roster wizard interface.
        /// </summary>
        RosterSummary RetrieveRosterSummary(Area site, Guid groupId, DateTime weekending, int numberOfWeeks);

        /// <summary>
        /// Create a roster
        /// </summary>
        /// <param name="roster">
        /// Roster object.
        /// </param>
        void Create(Roster roster);

        /// <summary>
        /// Create a default roster
        /// </summary>
        Roster Create(Area area, DateTime weekending, RosterStatus rosterStatus, SiteTarget siteTarget);

        void Update(Guid rosterId, Roster roster);

        Roster Retrieve(Guid rosterId);
        Roster Retrieve(Guid areaId, DateTime weekending);

        /// <summary>
        /// Determines if a roster is being updated by a different user indicated by user lock flag in database
        /// </summary>
        /// <param name="rosterId">ID of roster to check</param>
        /// <returns><value>true</value> if locked by a different user or <value>false</value></returns>
        bool IsRosterUserLocked(Guid rosterId);

        string GenerateUniqueRosterName(Roster roster);

        void Delete(Guid rosterId);
        decimal CalculateActualRosterRevenue(Roster roster);
        decimal CalculateEstimatedRosterRevenue(Roster roster);
        void UnlockRoster(Roster roster);
        void LockRoster(Roster roster);

        int CountTerminatedOrPendingRosteredEmployees(Guid siteId, DateTime weekending);
    }
}

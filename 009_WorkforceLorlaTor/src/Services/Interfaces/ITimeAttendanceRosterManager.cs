/*
 * Drives shift and break clocking for roster details, either from kiosk requests or directly with
 * a RosterDetail and a time, and stores, retrieves and deletes roster details and
 * time-and-attendance logs. It also answers shift queries such as the current shift, the
 * clocked-on list, kiosk-available shifts and HasShift, returns grace periods and locked rosters,
 * and manages sundries attached to roster details by penalty id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ITimeAttendanceRosterManager
    {
        /// <summary>
        /// These kiosk-driven actions take a KioskActivityRequest; the RosterDetail overloads
        /// further down take the detail and activity time directly.
        /// </summary>
        void StartShift(KioskActivityRequest request);
        void EndShift(KioskActivityRequest request);
        void StartBreak(KioskActivityRequest request);
        void EndBreak(KioskActivityRequest request);
        void ManualBreak(Guid rosterDetailId, int breakNumber, KioskBreakRequest breakRequest);
        IEnumerable<RosterDetail> RetrieveClockedOnList(Guid rosterId, DateTime date);
        IEnumerable<Guid> RetrieveLockedRosters();
        void Create(TimeAttendanceLog record);
        void Create(RosterDetail rosterDetail);
        RosterDetail CurrentShift(DateTime rosterDateTime, Guid employeeId, Guid siteId);
        void Delete(Guid rosterId, Guid employeeId);
        void Delete(Guid id);
        void EndBreak(RosterDetail rosterDetail, DateTime activityDateTime);
        void EndShift(RosterDetail rosterDetail, DateTime activityDateTime);
        RosterDetail LoadCurrentRosterDetail(Guid employeeId, Guid areaId, DateTime rosterDate, TimeAttendanceType activityType);
        RosterDetail Retrieve(Guid id);
        Collection<RosterDetail> RetrieveList(Guid rosterId);
        Collection<RosterDetail> RetrieveList(Guid employeeId, DateTime rosterDate);
        /// <summary>
        /// This differs from the date-range overload below only in its second parameter's type,
        /// Guid here and DateTime there, so a call whose second argument is a DateTime resolves to
        /// the date-range lookup.
        /// </summary>
        IEnumerable<RosterDetail> RetrieveList(Guid siteId, Guid employeeId, DateTime weekending);
        Collection<RosterDetail> RetrieveList(Guid employeeId, DateTime startDate, DateTime endDate);
        Collection<RosterDetail> RetrieveAvailableShiftsForKiosk(Guid employeeId, Guid kioskId, DateTime rosterDateTime);
        /// <summary>
        /// Only the start-break call carries isBreakPaid; the end-break overload takes just the
        /// detail and the time.
        /// </summary>
        void StartBreak(RosterDetail rosterDetail, DateTime activityDateTime, bool isBreakPaid);
        void StartShift(RosterDetail rosterDetail, DateTime activityDateTime);
        void Update(Guid id, RosterDetail rosterDetail);
        bool HasShift(Guid employeeId, DateTime weekending, PrintSchedule schedule, Guid siteId);
        bool HasShift(Guid employeeId, DateTime shiftDate, DateTime weekending, PrintSchedule schedule, Guid siteId);
        GracePeriod RetrieveGracePeriod(RosterDetail rosterDetail);
        void CheckRosterExists(RosterDetail rosterDetail);
        void ForceRoster(RosterDetail rosterDetail, RosterStatus rosterStatus);
        /// <summary>
        /// Returns a Guid for the sundry added to the roster detail from the given penalty id.
        /// </summary>
        Guid AddRosterSundry(Guid rosterDetailId, Guid penaltyId);
        bool HasSundries(RosterDetail rosterDetail);
        IEnumerable<Guid> RetrieveRecordsWithSundries(Guid groupId, DateTime startDate, DateTime endDate);
        void ClearRosterSundries(Guid rosterDetailId);
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters {
    /// <summary>
    /// Clones the shifts of a shift roster into the week of a new roster: each shift keeps its
    /// scheduled times, duty, employee type and classification, moved to the same day of the new
    /// week; actual times and approval are cleared.
    /// </summary>
    public class ShiftRosterCloner : IRosterCloner {
        #region IRosterCloner Members
        public Collection<RosterDetail> CloneRoster(IEnumerable<RosterDetail> existing, SiteTarget siteTarget, DateTime weekending) {
            int areaStartOfDay = DateUtilities.DecodeTime(siteTarget.AreaStartOfDay);
            Collection<RosterDetail> cloned = new Collection<RosterDetail>();
            foreach (RosterDetail original in existing) {
                RosterDetail clone = (RosterDetail)original.Clone();
                clone.RosterDetailDate = DateUtilities.RebaseDate(original.RosterDetailDate, weekending);
                clone.Actual = new RosterDateTime();
                clone.ActualClassificationCodeId = Guid.Empty;
                clone.ActualDutyCode.Clear();
                clone.ActualEmployeeTypeId = Guid.Empty;

                DateTime areaStartOfDayDate = DateUtilities.EncodeTime(clone.RosterDetailDate, areaStartOfDay);

                clone.IsApproved = false;
                clone.Status = TimeAttendanceRosterDetailStatus.None;
                clone.UnApprove();

                clone.Scheduled = original.Scheduled.IsValid
                    ? original.Scheduled.Clone(weekending, clone.RosterDetailDate, areaStartOfDayDate, siteTarget.OperationalMinutes)
                    : new RosterDateTime();
                cloned.Add(clone);
            }
            return cloned;
        }
        #endregion
    }
}

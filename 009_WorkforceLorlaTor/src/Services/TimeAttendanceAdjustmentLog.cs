/*
 * Collects the audited adjustments that a roster editor makes to the actual times of roster
 * details (RosterDetail in the time and attendance editor, PayrollDetail in the roster editor)
 * until they are saved. StartAdjustment records the times before a change, FinaliseAdjustment the
 * times after it. Nothing is recorded while IsEnabled is off. With IsNewForEachReason off, a
 * reason given once for a detail covers its later changes (RequiresAdjustment is then false and
 * RetrieveCurrentAdjustment returns the adjustment to continue).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services
{
    public class TimeAttendanceAdjustmentLog
    {
        private class Entry
        {
            public object Detail;
            public Func<Guid> RosterDetailId;
            public TimeAttendanceAdjustment Adjustment;
        }

        private readonly List<Entry> m_entries = new List<Entry>();

        public bool IsEnabled { get; set; }
        public bool IsNewForEachReason { get; set; }

        /// <summary>
        /// A reason must be asked for a change to this detail.
        /// </summary>
        public bool RequiresAdjustment(RosterDetail detail)
        {
            return RequiresAdjustment((object)detail);
        }

        public bool RequiresAdjustment(PayrollDetail detail)
        {
            return RequiresAdjustment((object)detail);
        }

        public TimeAttendanceAdjustment StartAdjustment(RosterDetail detail, TimeAttendanceAdjustmentType adjustmentType, BaseCode reason, Guid userId, TimeAttendanceAdjustmentSource source)
        {
            return StartAdjustment(detail, () => detail.Id, detail.Actual, detail.Area.Id, detail.Employee.Id, adjustmentType, reason, userId, source);
        }

        public TimeAttendanceAdjustment StartAdjustment(PayrollDetail detail, TimeAttendanceAdjustmentType adjustmentType, BaseCode reason, Guid userId, TimeAttendanceAdjustmentSource source)
        {
            return StartAdjustment(detail, () => detail.RosterDetailId, detail.Actual, detail.Area.Id, detail.PayrollDate.PayrollEmployee.Employee.Id, adjustmentType, reason, userId, source);
        }

        /// <summary>
        /// The latest adjustment of this kind recorded for the detail, else the latest one for the
        /// detail that has a reason, or null.
        /// </summary>
        public TimeAttendanceAdjustment RetrieveCurrentAdjustment(RosterDetail detail, TimeAttendanceAdjustmentType adjustmentType)
        {
            return RetrieveCurrentAdjustment((object)detail, adjustmentType);
        }

        public TimeAttendanceAdjustment RetrieveCurrentAdjustment(PayrollDetail detail, TimeAttendanceAdjustmentType adjustmentType)
        {
            return RetrieveCurrentAdjustment((object)detail, adjustmentType);
        }

        /// <summary>
        /// Records the detail's actual times after the change; a null or cancelled adjustment is left
        /// alone.
        /// </summary>
        public void FinaliseAdjustment(RosterDetail detail, TimeAttendanceAdjustment adjustment)
        {
            FinaliseAdjustment(detail.Actual, adjustment);
        }

        public void FinaliseAdjustment(PayrollDetail detail, TimeAttendanceAdjustment adjustment)
        {
            FinaliseAdjustment(detail.Actual, adjustment);
        }

        /// <summary>
        /// The recorded adjustments, each with the current id of its roster detail (a detail created
        /// since the change has its id by the time it is saved).
        /// </summary>
        public IEnumerable<TimeAttendanceAdjustment> RetrieveAdjustments()
        {
            foreach (Entry entry in m_entries)
            {
                entry.Adjustment.RosterDetailId = entry.RosterDetailId();
            }

            return m_entries.Select(o => o.Adjustment).ToList();
        }

        public void Clear()
        {
            m_entries.Clear();
        }

        private bool RequiresAdjustment(object detail)
        {
            return IsEnabled && (IsNewForEachReason || !m_entries.Any(o => o.Detail == detail && o.Adjustment.AdjustmentReason.Id != Guid.Empty));
        }

        private TimeAttendanceAdjustment StartAdjustment(object detail, Func<Guid> rosterDetailId, RosterDateTime actual, Guid areaId, Guid employeeId,
            TimeAttendanceAdjustmentType adjustmentType, BaseCode reason, Guid userId, TimeAttendanceAdjustmentSource source)
        {
            TimeAttendanceAdjustment adjustment = new TimeAttendanceAdjustment();
            adjustment.UserId = userId;
            adjustment.Source = source;
            adjustment.AdjustmentReason = reason ?? new BaseCode();
            adjustment.AuditDateTime = DateTime.Now;
            adjustment.Initial = actual.Clone();
            adjustment.AreaId = areaId;
            adjustment.EmployeeId = employeeId;
            adjustment.RosterDetailId = rosterDetailId();
            adjustment.AdjustmentType = adjustmentType;

            if (IsEnabled)
            {
                m_entries.Add(new Entry { Detail = detail, RosterDetailId = rosterDetailId, Adjustment = adjustment });
            }

            return adjustment;
        }

        private TimeAttendanceAdjustment RetrieveCurrentAdjustment(object detail, TimeAttendanceAdjustmentType adjustmentType)
        {
            Entry entry = m_entries.LastOrDefault(o => o.Detail == detail && o.Adjustment.AdjustmentType == adjustmentType)
                ?? m_entries.LastOrDefault(o => o.Detail == detail && o.Adjustment.AdjustmentReason.Id != Guid.Empty);
            return entry == null ? null : entry.Adjustment;
        }

        private static void FinaliseAdjustment(RosterDateTime actual, TimeAttendanceAdjustment adjustment)
        {
            if (adjustment != null && adjustment != TimeAttendanceAdjustment.CancelAdjustment)
            {
                adjustment.Adjusted = actual.Clone();
            }
        }
    }
}

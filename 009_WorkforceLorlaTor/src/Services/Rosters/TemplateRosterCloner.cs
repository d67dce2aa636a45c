/*
 * Copies a week's roster detail lines into the week ending on a given date. Each line is cloned,
 * its date rebased and its actual and scheduled fields cleared. Its scheduled fields are then
 * refilled from either the original's actual or its scheduled values, chosen by the cost type
 * passed to the constructor. Each employee's classification list is fetched through the employee
 * manager at most once per CloneRoster call. The list is held in a dictionary that CloneRoster
 * clears on entry and again on exit, so cached lists never carry over between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Rosters {
    public class TemplateRosterCloner : IRosterCloner {
        #region Private Members
        private IEmployeeManager m_employeeManager;
        private CostType m_cloneCostType;
        /// <summary>
        /// Cache keyed by employee id. Because RetrieveClassification tests ContainsKey rather than
        /// the value, a null list returned by the manager is cached too and not fetched again
        /// within the same run.
        /// </summary>
        private Dictionary<Guid, Collection<EmployeeTypeClassification>> m_employeeClassifications = new Dictionary<Guid, Collection<EmployeeTypeClassification>>();
        #endregion

        #region Constructors
        public TemplateRosterCloner(IEmployeeManager employeeManager, CostType cloneCostType) {
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");

            m_employeeManager = employeeManager;
            m_cloneCostType = cloneCostType;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Chooses a classification in three steps: an exact match on both employee type and wage
        /// classification, then the entry flagged IsFirst, then the first entry in the list. For
        /// example, with entries A (IsFirst) and B, the ids of B return B, while ids matching
        /// neither return A. A null or empty list throws InvalidOperationException.
        /// </summary>
        private EmployeeTypeClassification RetrieveClassification(DateTime rosterWeekStart, Employee employee, Guid employeeTypeId, Guid classificationId) {
            Collection<EmployeeTypeClassification> classifications = null;
            if (m_employeeClassifications.ContainsKey(employee.Id)) {
                classifications = m_employeeClassifications[employee.Id];
            } else {
                classifications = m_employeeManager.RetrieveEmployeeClassifications(employee.Id, employee.Age);
                m_employeeClassifications.Add(employee.Id, classifications);
            }
            EmployeeTypeClassification result = null; ;
            if (classifications != null) {
                result = CollectionUtilities.Find(classifications, delegate(EmployeeTypeClassification o) { // 1st choice, get a classification for the passed employee type and classification
                    return o.EmployeeType.Id == employeeTypeId && o.WageClassification.Id == classificationId;
                });
                if (result == null) // 2nd choice, the classification flagged as first
                    result = CollectionUtilities.Find(classifications,
                        delegate(EmployeeTypeClassification o) { return o.IsFirst; });
                if (result == null) // 3rd choice, the first available classification
                    result = classifications.FirstOrDefault();
            }
            if (result == null) {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentUICulture, "No classification exists for employee {0}",
                    employee.Id));
            }
            return result;
        }
        #endregion

        #region IRosterCloner Members
        /// <summary>
        /// The area start of day is decoded once, outside the loop, and reused for every line.
        /// Lines come back in input order, one clone per original.
        /// </summary>
        public Collection<RosterDetail> CloneRoster(IEnumerable<RosterDetail> existing, SiteTarget siteTarget, DateTime weekending) {
            int areaStartOfDay = DateUtilities.DecodeTime(siteTarget.AreaStartOfDay);
            // Clearing here drops any lists cached by an earlier call. The finally block clears
            // again even if a lookup throws part way through.
            m_employeeClassifications.Clear();
            try {
                Collection<RosterDetail> cloned = new Collection<RosterDetail>();
                foreach (RosterDetail original in existing) {
                    RosterDetail clone = (RosterDetail)original.Clone();
                    // The clone's new date must be set before areaStartOfDayDate is computed
                    // below, because that value is built from it.
                    clone.RosterDetailDate = DateUtilities.RebaseDate(original.RosterDetailDate, weekending);
                    // Every actual and scheduled field is reset so nothing from the source week
                    // stays on the clone. Only the scheduled side is refilled below; the actual
                    // side stays empty.
                    clone.Actual = new RosterDateTime();
                    clone.ActualClassificationCodeId = Guid.Empty;
                    clone.ActualDutyCode.Clear();
                    clone.ActualEmployeeTypeId = Guid.Empty;
                    clone.Scheduled = new RosterDateTime();
                    clone.ScheduledClassificationCodeId = Guid.Empty;
                    clone.ScheduledDutyCode.Clear();
                    clone.ScheduledEmployeeTypeId = Guid.Empty;

                    DateTime areaStartOfDayDate = DateUtilities.EncodeTime(clone.RosterDetailDate, areaStartOfDay);

                    // The clone starts unapproved with status None, whatever state the original
                    // was in.
                    clone.IsApproved = false;
                    clone.Status = TimeAttendanceRosterDetailStatus.None;
                    clone.UnApprove();

                    // The week start is six days before the week ending's date. A week ending on a
                    // Sunday gives the preceding Monday.
                    DateTime rosterWeekStart = weekending.Date.AddDays(-6);
                    // With CostType.Actual, the original's actual type, classification, times and
                    // duty code become the clone's scheduled values. Otherwise the original's
                    // scheduled values are carried forward.
                    if (m_cloneCostType == CostType.Actual) {
                        // A line whose employee id is Guid.Empty skips the lookup, so its type and
                        // classification ids stay Guid.Empty.
                        if (clone.Employee.Id != Guid.Empty) {
                            EmployeeTypeClassification etc = RetrieveClassification(rosterWeekStart, clone.Employee, original.ActualEmployeeTypeId, original.ActualClassificationCodeId);
                            clone.ScheduledEmployeeTypeId = etc.EmployeeType.Id;
                            clone.ScheduledClassificationCodeId = etc.WageClassification.Id;
                        }
                        // When the source times are not valid, the clone keeps the empty
                        // RosterDateTime assigned above.
                        if (original.Actual.IsValid) {
                            clone.Scheduled = original.Actual.Clone(weekending, clone.RosterDetailDate, areaStartOfDayDate, siteTarget.OperationalMinutes);
                        }
                        clone.ScheduledDutyCode = (ICode)original.ActualDutyCode.Clone();
                    } else {
                        if (clone.Employee.Id != Guid.Empty) {
                            EmployeeTypeClassification etc = RetrieveClassification(rosterWeekStart, clone.Employee, original.ScheduledEmployeeTypeId, original.ScheduledClassificationCodeId);
                            clone.ScheduledEmployeeTypeId = etc.EmployeeType.Id;
                            clone.ScheduledClassificationCodeId = etc.WageClassification.Id;
                        }
                        if (original.Scheduled.IsValid) {
                            clone.Scheduled = original.Scheduled.Clone(weekending, clone.RosterDetailDate, areaStartOfDayDate, siteTarget.OperationalMinutes);
                        }
                        clone.ScheduledDutyCode = (ICode)original.ScheduledDutyCode.Clone();
                    }
                    cloned.Add(clone);
                }
                return cloned;
            } finally {
                m_employeeClassifications.Clear();
            }
        }
        #endregion
    }
}

/*
 * Declares the view contract for the time-attendance roster editor. A
 * TimeAttendanceRosterPresenter attaches itself, fills sites, areas, employees, allowances and
 * RosterDetail rows, and updates rows as actual times change. Sites, areas and employees each have
 * their own Begin/End update pair besides the general BeginUpdate and EndUpdate, so one list can
 * be rebuilt without bracketing the others. The attached presenter can be read back through
 * Presenter, and DetachPresenter is the matching release call.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Core.Penalties;
    using WorkforceManagement.Views.TimeAttendanceRosterEditor;

    public interface ITimeAttendanceRosterEditorView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        void AddArea(Area area);
        void AddEmployee(Employee employee);
        void AddEmployeeAllowance(Penalty penalty);
        void AddEmployeeAllowanceClearCommand(bool isEnabled);
        /// <summary>
        /// Each detail carries its own visibility at the time it is added, so later filtering has
        /// the full set.
        /// </summary>
        void AddRosterDetail(RosterDetail rosterDetail, bool isVisible);
        void AttachPresenter(TimeAttendanceRosterPresenter presenter);
        void DetachPresenter();
        void BeginAreaUpdate();
        void BeginEmployeeUpdate();
        void BeginUpdate();
        void Clear();
        void ClearArea();
        void ClearEmployee();
        void ClearEmployeeAllowances();
        void EndAreaUpdate();
        void EndEmployeeUpdate();
        void EndUpdate();
        void Filter();
        /// <summary>
        /// Needs both a site id and an employee id to resolve the Area.
        /// </summary>
        Area GetArea(Guid siteId, Guid employeeId);
        bool IsDeleteButtonEnabled { get; set; }
        bool IsAreaFilterEnabled { get; set; }
        bool IsEmployeeFilterEnabled { get; set; }
        /// <summary>
        /// Typed as Object, so the contract does not constrain which host is assigned.
        /// </summary>
        Object ParentControl { get; set; }
        TimeAttendanceRosterPresenter Presenter { get; }
        void RemoveRosterDetail(RosterDetail rosterDetail);
        void SetNavigationDate(DateTime toDate);
        void SetSaveButtonEnabled(bool value);
        void Setup();
        void UpdateActualTimes(RosterDetail rosterDetail);
        /// <summary>
        /// UpdateActualTimes and UpdateEmployeeInformation both take a RosterDetail, so the caller
        /// chooses which part of an existing row to refresh.
        /// </summary>
        void UpdateEmployeeInformation(RosterDetail rosterDetail);
        void UpdateStatus(string msg);
        void Display();
        bool IsKioskPollCommandVisible { get; set; }
        void AddSite(Area site, bool isSelected);
        void BeginSiteUpdate();
        void EndSiteUpdate();
        void ClearSite();
        void AddViewRosterSundriesCommand(bool isEnabled);

        bool IsRosterEditorNavigable { get; set; }
        void DisplayWarning(string warning, string caption);

        bool ReadOnly { get; set; }

        /// <summary>
        /// Get-only X and Y positions of the current row, readable after a refresh.
        /// </summary>
        int CurrentRowX { get; }

        int CurrentRowY { get; }
    }
}

/*
 * Disposable wizard contract driven by an attached LeaveWizardPresenter. Most inputs are
 * read-write properties, so the presenter seeds defaults and reads the user's choices back.
 * DayType codes arrive through AddDayType and areas through AddLeaveArea. Balances, hours and
 * summary text flow one way, from presenter to view, through the Set methods and UpdateSummary.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveView : IDisposable
    {
        string Text { get; set; }
        bool IsPaidInAdvance { get; set; }
        DayOfWeek StartDayOfWeek { get; set; }
        /// <summary>
        /// Each DayType is passed together with an EmployeeLeaveBalance, so a code and a balance
        /// arrive in one call.
        /// </summary>
        void AddDayType(DayType dayType, EmployeeLeaveBalance balance);
        void AddLeaveArea(Area area);
        Area Area { get; set; }
        void AttachPresenter(Presenters.LeaveWizardPresenter presenter);
        DateTime EndLeave { get; set; }
        bool IsEmployeeOnLeave { get; set; }
        bool IsFixedArea { get; set; }
        bool IsForMultipleDates { get; set; }
        bool IsFullDayLeave { get; set; }
        bool IsLeavePaid { get; set; }
        DateTime LeavePaidInWeek { get; set; }
        DayType LeaveCode { get; set; }
        DateTime LeaveDate { get; set; }
        void RemovePresenter();
        DateTime StartLeave { get; set; }
        void SetEmployeeLeaveBalance(EmployeeLeaveBalance balance);
        /// <summary>
        /// Planned and future hours are decimals supplied by separate setters. None of the Set
        /// methods returns a value.
        /// </summary>
        void SetEmployeeLeavePlanned(decimal hours);
        void SetLeaveHours(decimal leaveHours);
        void UpdateSummary(string summary);
        bool Display();
        void DisplayWarning(string text, string caption);
        void SetFutureLeaveHours(decimal futureHours);
        bool IsCertificateRequired { get; set; }
    }
}

/*
 * Declares a disposable cost-center edit view with description, abbreviation, active flag, hours
 * of operation and end-time fields. Employee types and start-of-day hours are loaded one at a time
 * with a selected flag. Two per-weekday setters and one per-weekday query are declared, and
 * Display returns a bool.
 */
using System;
using Workforce.Views.Presenters;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface ICostCenterEditView : IDisposable
    {
        bool IsEditEnabled
        {
            get;
            set;
        }
        bool Display();
        string Abbreviation
        {
            get;
            set;
        }
        void AddEmployeeType(EmployeeType employeeType, bool isSelected);
        /// <summary>
        /// A start-of-day option is passed as a full DateTime, even though StartHour is read back
        /// as a plain int.
        /// </summary>
        void AddValidStartOfDayHour(System.DateTime validDate, bool isSelected);
        void AttachPresenter(CostCenterEditPresenter presenter);
        string Description
        {
            get;
            set;
        }
        decimal HoursOfOperation
        {
            get;
            set;
        }
        bool IsActive
        {
            get;
            set;
        }
        bool IsSpecificEmployeeType
        {
            get;
            set;
        }
        /// <summary>
        /// Only the working state can be read back for a weekday. SetCanWorkOnDayOfWeek has no
        /// matching getter in this interface.
        /// </summary>
        bool IsWorkingOnDayOfWeek(DayOfWeek dayOfWeek);
        void RemovePresenter();
        /// <summary>
        /// This collection is get-only, so the chosen employee types are read from the view and
        /// can't be assigned through this interface.
        /// </summary>
        Collection<EmployeeType> SelectedEmployeeTypes
        {
            get;
        }
        void SetCanWorkOnDayOfWeek(DayOfWeek dayOfWeek, bool canWork);
        void SetWorkingOnDayOfWeek(DayOfWeek dayOfWeek, bool isWorking);
        int StartHour
        {
            get;
        }
        System.DateTime MaximumEndOperationalTime
        {
            get;
            set;
        }
    }
}

/*
 * Declares the view contract for editing a site's basic settings: a SiteEditPresenter attaches
 * itself, sets the description, hours of operation and working days, and lists candidate
 * start-of-day hours.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using WorkforceManagement.Presenters;

    public interface ISiteEditView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        /// <summary>
        /// Candidates go in as DateTime values, while StartHour returns an int.
        /// </summary>
        void AddValidStartOfDayHour(DateTime validDate, bool isSelected);
        void AttachPresenter(SiteEditPresenter presenter);
        string Description { get; set; }
        decimal HoursOfOperation { get; set; }
        /// <summary>
        /// IsWorkingOnDayOfWeek and SetWorkingOnDayOfWeek form a get and set pair over the seven
        /// System.DayOfWeek values.
        /// </summary>
        bool IsWorkingOnDayOfWeek(DayOfWeek dayOfWeek);
        void RemovePresenter();
        void SetWorkingOnDayOfWeek(DayOfWeek dayOfWeek, bool isWorking);
        int StartHour { get; }
        bool Display();
    }
}

/*
 * Disposable calendar contract driven by an attached PublicCalendarPresenter. Month and year are
 * set as plain ints, SetYearRange takes a start and end year, and each public day is pushed in as
 * a date, detail text and PublicDayType. Calendars are added with an isSelected flag.
 * IsPreviousEnabled and IsNextEnabled are read-write, and SelectedDate is read-write so the chosen
 * day can be read back.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPublicCalendarView : IDisposable
    {
        bool IsAddEnabled { get; set; }
        bool IsEditEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        void ClearCalendarList();
        void AttachPresenter(PublicCalendarPresenter presenter);
        void DetachPresenter();
        void Display();
        void BeginUpdate();
        void EndUpdate();
        void SetMonth(int month);
        void SetYear(int year);
        void SetYearRange(int startYear, int endYear);
        void SetupMonths();
        void Clear();
        void ClearCalendar();
        void AddPublicDetail(DateTime date, string detail, PublicDayType dayType);
        void AddCalendar(Calendar calender, bool isSelected);
        DayOfWeek StartDayOfWeek { get; set; }
        bool IsPreviousEnabled { get; set; }
        bool IsNextEnabled { get; set; }
        DateTime SelectedDate { get; set; }
    }
}

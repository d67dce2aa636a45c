/*
 * Disposable dialog contract for one calendar day. Its date, description, PublicDayType and int
 * StartTime are all read-write, and FillDayTypeCombo prepares the type choices.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPublicCalendarAddView : IDisposable
    {
        DateTime CalendarDate { get; set; }
        bool IsPartDayEnabled { get; set; } 
        int StartTime { get; set; }
        void AttachPresenter(PublicCalendarAddPresenter presenter);
        PublicDayType DayType { get; set; }
        string Description { get; set; }
        void DetachPresenter();
        void FillDayTypeCombo();
        bool Display();
    }
}

/*
 * Edits the public-calendar entry for one date of one calendar: Display stores the calendar and
 * date, fills the view from any existing entry and saves when the view's Display returns true. The
 * calendar and date live in fields only while Display runs, and the finally block detaches the
 * view and drops the calendar reference. Saving builds a new CalendarPublic from the view's values
 * and passes it to CreatePublicCalendar.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;

namespace Workforce.Views.Presenters
{
    public class PublicCalendarAddPresenter
        : IDisposable
    {
        private Calendar m_calendar;
        private IPublicCalendarAddView m_view;
        private ICalendarManager m_CalMgr;
        private DateTime m_selectedDate;

        /// <summary>
        /// Construct the PublicCalendarAddPresenter.
        /// </summary>
        /// <param name="view">PublicCalendarAddView</param>
        /// <param name="calMgr">CalendarManager</param>
        public PublicCalendarAddPresenter(IPublicCalendarAddView view, ICalendarManager calMgr)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (calMgr == null) throw new ArgumentNullException("calMgr");
            m_CalMgr = calMgr;
        }

        private void DisplayCalendarInfo()
        {
            CalendarPublic publicCalendar = GetPublicCalendar();

            m_view.CalendarDate = publicCalendar.CalendarDate;
            m_view.DayType = publicCalendar.DayTypeCode;
            m_view.Description = publicCalendar.Description;
            // Part-day mode is shown as on exactly when the stored StartTime is non-zero, matching
            // Save, which writes 0 when part-day is not kept.
            m_view.IsPartDayEnabled = ((publicCalendar.StartTime == 0) ? false : true);
            m_view.StartTime = publicCalendar.StartTime;
        }

        /// <summary>
        /// Show public calendar add form.
        /// </summary>
        /// <param name="calendar">Calendar Selected</param>
        /// <param name="selectedDate">Selected DateTime</param>
        public void Display(Calendar calendar, DateTime selectedDate)
        {
            // Attaching inside Display ties the view to this presenter only for the length of one
            // edit; the finally block detaches it again.
            m_view.AttachPresenter(this);
            try
            {
                m_calendar = calendar;
                m_selectedDate = selectedDate;

                m_view.FillDayTypeCombo();
                DisplayCalendarInfo();

                // Save runs only when Display returns true; any other result discards what was
                // entered in the view.
                if (m_view.Display())
                    Save();
            }
            finally
            {
                m_view.DetachPresenter();
                m_calendar = null;
            }
        }

        /// <summary>
        /// Return selected DateTime.
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetSelectedDate()
        {
            return m_selectedDate;
        }

        /// <summary>
        /// Return public calendar.
        /// </summary>
        /// <returns>CalendarPublic</returns>
        public CalendarPublic GetPublicCalendar()
        {
            // A missing entry yields a new, empty CalendarPublic, so DisplayCalendarInfo never
            // reads from null.
            CalendarPublic publicCalendar = m_CalMgr.RetrievePublicCalendar(m_calendar, m_selectedDate);

            if (publicCalendar != null) return publicCalendar;
            else return new CalendarPublic();
        }

        /// <summary>
        /// Save public calendar.
        /// </summary>
        private void Save()
        {
            CalendarPublic publicCalendar = new CalendarPublic();
            publicCalendar.DayTypeCode = m_view.DayType;
            publicCalendar.CalendarDate = m_selectedDate;
            publicCalendar.Description = m_view.Description;
            // StartTime is kept only if part-day is ticked and the type is not FullDay; for
            // example, part-day ticked with FullDay selected still stores 0.
            if (m_view.IsPartDayEnabled && m_view.DayType != PublicDayType.FullDay) publicCalendar.StartTime = m_view.StartTime;
            else publicCalendar.StartTime = 0;

            m_CalMgr.CreatePublicCalendar(m_calendar, publicCalendar);
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}

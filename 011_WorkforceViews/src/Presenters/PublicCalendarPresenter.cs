/*
 * Runs the month view for editing public holidays: it keeps the selected calendar, the month and
 * year on screen, and the selected day, and redraws the month from the calendar manager whenever
 * these change. Each redraw clears two date-keyed dictionaries, reloads the month's entries into
 * them and then sends every day of the month to the view, holidays with their description and type
 * and other days blank. Navigation is bounded by MinimumYear and MaximumYear, with the previous
 * and next buttons switched off at those edges. Editing a day opens PublicCalendarAddPresenter and
 * clearing deletes the entry directly; both are gated by rights checks and followed by a redraw.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;
using System.Drawing;
using log4net;
using RENDALOR.Security;
using System.Globalization;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace Workforce.Views.Presenters
{
    public class PublicCalendarPresenter : IDisposable
    {
        #region Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(PublicCalendarPresenter));
        private IPublicCalendarView m_view;
        /// <summary>
        /// The configured first day of the week; it sets the view's week layout and is used to work
        /// out a week-ending date.
        /// </summary>
        private DayOfWeek m_startDayOfWeek;
        private Guid m_groupId;
        private IWeeklyStatusManager m_statusManager;
        private ICalendarManager m_CalMgr;
        private IConfiguration m_config;
        /// <summary>
        /// The day the user last picked, set only through ChangeSelectedDate; edit, clear and the
        /// week-status check all act on it.
        /// </summary>
        private DateTime m_selectedDate;
        private Calendar m_selectedCalendar;
        /// <summary>
        /// Month (1 to 12) and year currently on screen; DisplayCalendar and LoadPublicCalendar
        /// build their date ranges from these two fields.
        /// </summary>
        private int m_currentMonth;
        private int m_currentYear;
        private SecurityManager m_securityManager;

        /// <summary>
        /// Inclusive year bounds passed to the view's year range; they turn Previous off in January
        /// of MinimumYear and Next off in December of MaximumYear.
        /// </summary>
        public static readonly int MaximumYear = 2050;
        public static readonly int MinimumYear = 2000;

        /// <summary>
        /// Both dictionaries are keyed by the same dates and filled together in LoadPublicCalendar,
        /// so a key found in one can be read from the other.
        /// </summary>
        private Dictionary<DateTime, string> m_publicHolidays;
        private Dictionary<DateTime, PublicDayType> m_publicHolidayTypes;

        private Color publicHolidayColor;
        private Color normalDayColor;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct the PublicCalendarPresenter.
        /// </summary>
        /// <param name="view">PublicCalendarView</param>
        /// <param name="calMgr">CalendarManager</param>
        /// <param name="config">IConfiguration</param>
        public PublicCalendarPresenter(IPublicCalendarView view, ICalendarManager calMgr, IConfiguration config, IWeeklyStatusManager statusManager, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (calMgr == null) throw new ArgumentNullException("calMgr");
            m_CalMgr = calMgr;

            if (config == null) throw new ArgumentNullException("config");
            m_config = config;

            if (statusManager == null) throw new ArgumentNullException("statusManager");
            m_statusManager = statusManager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;

            m_view.SetupMonths();
            m_view.SetYearRange(MinimumYear, MaximumYear);

            m_publicHolidays = new Dictionary<DateTime, string>();
            m_publicHolidayTypes = new Dictionary<DateTime, PublicDayType>();

            // unchecked lets each ARGB hex literal, which is above int.MaxValue, be cast to int
            // for the second GetInt argument.
            publicHolidayColor = Color.FromArgb(m_config.GetInt(SiteSettingConfigSwitches.HolidayColour, unchecked((int)0xffffffc0)));
            normalDayColor = Color.FromArgb(m_config.GetInt(SiteSettingConfigSwitches.AvailableColour, unchecked((int)0xffd5ffd5)));

            m_groupId = m_config.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            m_startDayOfWeek = m_config.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
        }

        #endregion

        #region Properties

        public Color PublicHolidayColour
        {
            get { return publicHolidayColor; }
        }

        public Color NormalDayColour
        {
            get { return normalDayColor; }
        }

        #endregion

        /// <summary>
        /// Show public calendar.
        /// </summary>
        /// <param name="calendar">Calendar Selected</param>
        public void Display(Calendar calendar)
        {
            log.Debug("Display today");
            Display(calendar, DateTime.Today);
        }

        /// <summary>
        /// Show public calendar.
        /// </summary>
        public void Display()
        {
            Display(new Calendar(), DateTime.Today);
        }

        /// <summary>
        /// Show public calendar.
        /// </summary>
        /// <param name="date">DateTime</param>
        public void Display(DateTime date)
        {
            Display(new Calendar(), date);
        }

        /// <summary>
        /// Show public calendar.
        /// </summary>
        /// <param name="calendar">Calendar Selected</param>
        /// <param name="date">DateTime</param>
        public void Display(Calendar calendar, DateTime date)
        {
            log.DebugFormat("Display {0}", date.ToString(CultureInfo.InvariantCulture));
            m_view.AttachPresenter(this);
            try
            {
                m_view.BeginUpdate();
                try
                {
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PublicHolidayEdit);
                    m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PublicHolidayRemove);
                    m_view.IsAddEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PublicHolidayCreate);
                    // A clone of the caller's calendar is stored rather than the object passed in.
                    m_selectedCalendar = (Calendar)calendar.Clone();
                    // AddCalendars runs after the selection is set so it can mark that calendar in
                    // the list, or adopt the first listed one when the selection's Id is
                    // Guid.Empty.
                    AddCalendars();
                    // The DayOfWeek value is shifted down by one before it is given to the view;
                    // for example, Monday (1) becomes 0.
                    m_view.StartDayOfWeek = m_startDayOfWeek - 1;

                    m_currentYear = date.Year;
                    m_currentMonth = date.Month;
                    m_view.ClearCalendar();
                    m_view.SetYear(m_currentYear);
                    m_view.SetMonth(m_currentMonth);

                    PreSelectDate(date);
                }
                finally
                {
                    // EndUpdate sits in a finally block, so a failure while filling does not leave
                    // the view in update mode; it also runs before the view is shown.
                    m_view.EndUpdate();
                }
                m_view.Display();
            }
            finally
            {
                // The presenter is detached once Display returns, even if showing the view throws.
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Change calendar.
        /// </summary>
        /// <param name="calendar">Calendar</param>
        public void ChangeCalendar(Calendar calendar)
        {
            // A null calendar is ignored, and the current selection and month stay as they are.
            if (calendar != null)
            {
                m_selectedCalendar = (Calendar)calendar.Clone();
                DisplayCalendar();
            }
        }

        /// <summary>
        /// Set the year.
        /// </summary>
        /// <param name="year">Year</param>
        public void SetYear(int year)
        {
            m_view.BeginUpdate();
            try
            {
                // The flags use the incoming year with the stored month; for example, year 2000
                // while January is shown turns Previous off.
                m_view.IsPreviousEnabled = !(m_currentMonth == 1 && year == MinimumYear);
                m_view.IsNextEnabled = !(m_currentMonth == 12 && year == MaximumYear);
                m_view.ClearCalendar();
                // The year field changes before DisplayCalendar, so the month loaded belongs to
                // the new year.
                m_currentYear = year;
                m_view.SetYear(year);
                DisplayCalendar();

                // The view's highlighted day moves to the 1st of the shown month.
                m_view.SelectedDate = new DateTime(m_currentYear, m_currentMonth, 1);
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Set the month.
        /// </summary>
        /// <param name="month">Month</param>
        public void SetMonth(int month)
        {
            m_view.BeginUpdate();
            try
            {
                // The flags use the incoming month with the stored year; for example, month 12 in
                // 2050 turns Next off.
                m_view.IsPreviousEnabled = !(month == 1 && m_currentYear == MinimumYear);
                m_view.IsNextEnabled = !(month == 12 && m_currentYear == MaximumYear);
                m_view.ClearCalendar();
                m_currentMonth = month;
                m_view.SetMonth(month);
                DisplayCalendar();

                m_view.SelectedDate = new DateTime(m_currentYear, m_currentMonth, 1);
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Refresh CalendarView.
        /// </summary>
        public void DisplayCalendar()
        {
            log.Debug("Refresh calendar");
            m_view.BeginUpdate();
            try
            {
                LoadPublicCalendar();

                // Walks from the 1st until AddDays steps into the next month, so each day is sent
                // once; for example, February 2024 sends 29 days.
                for (DateTime dt = new DateTime(m_currentYear, m_currentMonth, 1); dt.Month == m_currentMonth; dt = dt.AddDays(1))
                {
                    // Days without an entry are still sent, with an empty description and
                    // PublicDayType.None, so the view gets a value for every day of the month.
                    if (m_publicHolidays.ContainsKey(dt))
                        m_view.AddPublicDetail(dt, m_publicHolidays[dt], m_publicHolidayTypes[dt]);
                    else
                        m_view.AddPublicDetail(dt, string.Empty, PublicDayType.None);
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Refresh calendar list.
        /// </summary>
        public void RefreshCalendars()
        {
            m_view.BeginUpdate();
            try
            {
                // Resetting to a new Calendar before AddCalendars lets the list choose its default
                // again whenever that Calendar's Id is Guid.Empty.
                m_selectedCalendar = new Calendar();
                AddCalendars();
                DisplayCalendar();
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Go to next month.
        /// </summary>
        public void NextMonth()
        {
            // December wraps to January of the next year; for example, December 2024 becomes
            // January 2025. SetMonth and then SetYear each recompute the button states and redraw
            // the month.
            m_currentMonth++;
            if (m_currentMonth > 12)
            {
                m_currentMonth = 1;
                m_currentYear++;
            }
            SetMonth(m_currentMonth);
            SetYear(m_currentYear);
        }

        /// <summary>
        /// Go to previous month.
        /// </summary>
        public void PreviousMonth()
        {
            // January wraps back to December of the previous year before the same two calls redraw
            // the month.
            m_currentMonth--;
            if (!(m_currentMonth > 0))
            {
                m_currentMonth = 12;
                m_currentYear--;
            }
            SetMonth(m_currentMonth);
            SetYear(m_currentYear);
        }

        /// <summary>
        /// Edit public calendar details.
        /// </summary>
        public void EditDetails()
        {
            if (!m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PublicHolidayEdit))
                throw new AccessDeniedException("User does not have permissions to modify calendars");
            using (PublicCalendarAddPresenter presenter = Workforce.LorlaTor.Services.IoC.Resolve<PublicCalendarAddPresenter>())
            {
                // The add presenter edits the entry for the selected calendar and day; the month
                // is redrawn afterwards whether or not anything was saved.
                presenter.Display(m_selectedCalendar, m_selectedDate);
            }
            DisplayCalendar();
        }

        /// <summary>
        /// Clear public calendar details.
        /// </summary>
        public void ClearDetails()
        {
            if (!m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.PublicHolidayRemove))
                throw new AccessDeniedException("User does not have permissions to remove calendars");
            // The entry is deleted at once through the manager, with no confirmation step here,
            // and the month is redrawn.
            m_CalMgr.DeletePublicCalendar(m_selectedCalendar, m_selectedDate);
            DisplayCalendar();
        }

        /// <summary>
        /// Change selected DateTime.
        /// </summary>
        /// <param name="selectedDate">DateTime</param>
        public void ChangeSelectedDate(DateTime selectedDate)
        {
            m_selectedDate = selectedDate;
        }

        /// <summary>
        /// Check if week is finalised
        /// </summary>
        public bool IsWeekFinalisedOrSentToPayroll()
        {
            // The selected day is turned into its week-ending date using the configured start day,
            // and that week's status is looked up for the configured group; a missing status
            // counts as not finalised.
            WeeklyStatus weeklyStatus = m_statusManager.Retrieve(DateUtilities.Weekending(m_selectedDate, m_startDayOfWeek), m_groupId);
            if (weeklyStatus == null) return false;
            else return weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.Finalised || weeklyStatus.WeeklyStatusCode == WeeklyStatusCode.InPayroll;
        }

        #region Helper Methods

        /// <summary>
        /// Build calendar list.
        /// </summary>
        private void AddCalendars()
        {
            m_view.ClearCalendarList();
            IEnumerable<Calendar> calendars = m_CalMgr.RetrieveCalendarList();

            foreach (Calendar calendar in calendars)
            {
                // Default to the first calendar
                if (m_selectedCalendar.Id == Guid.Empty) m_selectedCalendar = (Calendar)calendar.Clone();
                m_view.AddCalendar(calendar, calendar.Id == m_selectedCalendar.Id);
            }
        }

        /// <summary>
        /// Highlight selected DateTime.
        /// </summary>
        /// <param name="selectedDate">DateTime</param>
        private void PreSelectDate(DateTime selectedDate)
        {
            // Keeps the presenter's selected day and the view's highlight in step.
            ChangeSelectedDate(selectedDate);
            m_view.SelectedDate = selectedDate;
        }

        private void LoadPublicCalendar()
        {
            m_publicHolidays.Clear();
            m_publicHolidayTypes.Clear();

            // Fetches only entries from the 1st to the last day of the shown month; DaysInMonth
            // gives the last day, for example 30 for April.
            IEnumerable<CalendarPublic> calendarPublic =
                m_CalMgr.RetrievePublicCalendar(
                    m_selectedCalendar,
                    new DateTime(m_currentYear, m_currentMonth, 1),
                    new DateTime(m_currentYear, m_currentMonth, DateTime.DaysInMonth(m_currentYear, m_currentMonth))
                );
            foreach (CalendarPublic calPublic in calendarPublic)
            {
                // Dictionary.Add throws ArgumentException if two returned entries share a
                // CalendarDate.
                m_publicHolidays.Add(calPublic.CalendarDate, calPublic.Description);
                m_publicHolidayTypes.Add(calPublic.CalendarDate, calPublic.DayTypeCode);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}

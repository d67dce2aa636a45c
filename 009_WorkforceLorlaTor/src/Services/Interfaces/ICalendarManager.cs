/*
 * Declares the calendar service contract. It covers leave requests and their audit trail, blocked
 * date ranges, standard working weeks, employee and public calendars, and the calendar records
 * themselves. Members are keyed by Guid identifiers (employee, user, site or group) or by Calendar
 * objects, with dates passed as single DateTime values or start and end pairs. The interface
 * declares no shared state and no required call order.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ICalendarManager
    {
        /// <summary>
        /// Leave recalculation has two overloads, one taking a single date and the other a
        /// WorkingHours value. Neither returns anything, so callers see the effects only through
        /// later retrievals.
        /// </summary>
        void RecalculateEmployeeLeave(DateTime onDate);
        void RecalculateEmployeeLeave(WorkingHours workingHours);
        /// <summary>
        /// Takes a sequence of leave request entries for one employee and returns a single
        /// LeaveRequestResponse for the whole batch, not one per entry.
        /// </summary>
        LeaveRequestResponse Request(Guid employeeId, IEnumerable<EmployeeLeaveRequest> request);
        /// <summary>
        /// IsPendingLeave and RetrievePendingLeave are keyed by a user id, not an employee id. The
        /// retrieval also narrows by site.
        /// </summary>
        bool IsPendingLeave(Guid userId);
        IEnumerable<CalendarEmployee> RetrievePendingLeave(Guid userId, Guid siteId);
        CalendarBlockedRange RetrieveBlockedRange(Guid siteId, DateTime forDate);

        /// <summary>
        /// Besides the start and end dates, takes a flag named filterOnActionedDate.
        /// CreateLeaveAudit below files an entry under a group id rather than an employee id.
        /// </summary>
        IEnumerable<EmployeeLeaveAuditLog> RetrieveAuditLog(Guid employeeId, DateTime startDate, DateTime endDate, bool filterOnActionedDate);
        void CreateLeaveAudit(Guid groupId, EmployeeLeaveAuditLog log);


        // blocking dates
        IEnumerable<CalendarBlockedRange> RetrieveBlockedDatesForEmployee(Guid employeeId, DateTime startDate, DateTime endDate);
        /// <summary>
        /// Blocked ranges can be read per employee over a range, per group over a range, or per
        /// group with no range. Create and update take the whole range object, while delete needs
        /// only its id.
        /// </summary>
        IEnumerable<CalendarBlockedRange> RetrieveBlockedDates(Guid groupId, DateTime startDate, DateTime endDate);
        IEnumerable<CalendarBlockedRange> RetrieveBlockedDates(Guid groupId);
        void CreateBlockedDateRange(CalendarBlockedRange range);
        void UpdateBlockedDateRange(CalendarBlockedRange range);
        void DeleteBlockedDateRange(Guid id);

        // standard working week
        void InitialiseStandardWorkingWeek(Employee employee, int cycleWeeks);
        /// <summary>
        /// Returns bare Guid values, not employee objects, for a given user, group, week-ending
        /// date and week number.
        /// </summary>
        IEnumerable<Guid> EmployeeRequiringStandardWorkingWeek(Guid userId, Guid groupId, DateTime weekending, int weekNumber);
        void SynchoniseStandardDay(CalendarEmployee calendar);
        /// <summary>
        /// Takes the old and new week counts of the standard cycle as ints, matching the cycleWeeks
        /// count taken by InitialiseStandardWorkingWeek.
        /// </summary>
        void ChangeStandardWorkingWeeks(int oldNumberOfWeeks, int newNumberOfWeeks);
        
        // employee calendars
        IEnumerable<CalendarEmployee> RetrieveEmployeeCalendarProcessedInCycle(Guid groupId, DateTime firstWeekending, DateTime lastWeekending);
        /// <summary>
        /// Employee calendars can be read by group over a range, for one employee on one day as a
        /// single result, by int month and year, or in full.
        /// </summary>
        IEnumerable<CalendarEmployee> RetrieveEmployeeCalendars(Guid groupId, DateTime startDate, DateTime endDate);
        CalendarEmployee RetrieveEmployeeCalendar(Guid employeeId, DateTime day);
        IEnumerable<CalendarEmployee> RetrieveEmployeeCalendar(Employee employee, int month, int year);
        IEnumerable<CalendarEmployee> RetrieveEmployeeCalendar(Employee employee);

        // employee standard weeks
        EmployeeStandardWeek RetrieveEmployeeStandardWeek(Guid employeeId, DateTime day, int weekNumber);
        /// <summary>
        /// Looking up a standard week by DateTime or DayOfWeek plus a week number returns one
        /// entry. The employee-and-week-number overload returns a sequence, and the
        /// group-and-weekending overload returns entries across a group.
        /// </summary>
        EmployeeStandardWeek RetrieveEmployeeStandardWeek(Guid employeeId, DayOfWeek day, int weekNumber);
        IEnumerable<EmployeeStandardWeek> RetrieveEmployeeStandardWeek(Guid employeeId, int weekNumber);
        IEnumerable<EmployeeStandardWeek> RetrieveEmployeeStandardWeek(Guid groupId, DateTime weekending);

        // public calendars
        CalendarPublic RetrievePublicCalendar(Calendar calendar, DateTime day);
        /// <summary>
        /// Public calendar reads take a Calendar object rather than an id.
        /// RetrievePublicHolidayType likewise maps a single date to a PublicDayType.
        /// </summary>
        IEnumerable<CalendarPublic> RetrievePublicCalendar(Calendar calendar, DateTime startDate, DateTime endDate);
        IEnumerable<CalendarPublic> RetrievePublicCalendar(Calendar calendar);
        PublicDayType RetrievePublicHolidayType(Calendar calendar, DateTime calendarDate);

        void CreatePublicCalendar(Calendar calendar, CalendarPublic day);
        void DeletePublicCalendar(Calendar calendar, DateTime date);
        void DeleteEmployeeCalendar(DateTime calendarDate, Guid employeeId);
        /// <summary>
        /// Employee calendar deletion has three overloads: one date by employee id, one date by
        /// Employee with an int normalDayTypeCode, or a start-to-end range by employee id.
        /// </summary>
        void DeleteEmployeeCalendar(DateTime calendarDate, Employee employee, int normalDayTypeCode);
        void DeleteEmployeeCalendar(DateTime startDate, DateTime endDate, Guid employeeId);
        void UpdateInsertEmployeeCalendar(CalendarEmployee calendar);
        void CreateStandardWeek(Guid employeeId, EmployeeStandardWeek employeeStandardWeek);
        IEnumerable<Guid> RetrieveValidCalendarEmployees(Guid groupId, DateTime weekending);
        /// <summary>
        /// CreateStandardWeek accepts either a single EmployeeStandardWeek or a sequence of them
        /// for the same employee.
        /// </summary>
        void CreateStandardWeek(Guid employeeId, IEnumerable<EmployeeStandardWeek> employeeStandardWeek);
        void DeleteStandardWeek(Guid employeeId);
        IEnumerable<Calendar> RetrieveCalendarList();
        Calendar RetrieveCalendarHierarchy(Guid id);
        bool IsCalendarLinked(Calendar calendar);
        IEnumerable<Calendar> RetrieveBaseCalendarList();
        IEnumerable<Calendar> RetrieveDerivedCalendarList();
        void CreateCalendar(Calendar calendar);
        void UpdateCalendar(Guid id, Calendar calendar);
        void DeleteCalendar(Guid id);
        Calendar RetrieveCalendar(Guid id);
        /// <summary>
        /// Calendars can be fetched by Guid or by description string, and IsCalendarLinked answers
        /// for a Calendar object.
        /// </summary>
        Calendar RetrieveCalendar(string description);
    }
}

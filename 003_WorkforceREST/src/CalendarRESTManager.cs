/*
 * Serves the calendar and leave operations of ICalendarManager by calling the Workforce REST
 * service. Each implemented call builds its own RestSharp request with a JSON format. Path
 * placeholders are filled from UrlSegment parameters and date ranges from query strings. The
 * request runs through a fresh WorkforceApi, and AutoMapper's static Mapper turns the DTO results
 * back into core calendar types. No state is kept between calls. Request is the one call that
 * sends a body: it posts leave requests and maps the service's reply into a LeaveRequestResponse.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using AutoMapper;
using Workforce.REST.DTO;
using RestSharp;

namespace Workforce.REST
{
    public class CalendarRESTManager : ICalendarManager
    {

        public void RecalculateEmployeeLeave(DateTime onDate)
        {
            throw new NotImplementedException();
        }

        public void RecalculateEmployeeLeave(LorlaTor.Core.WorkingHours workingHours)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Posts a batch of leave requests for one employee. The core requests are mapped to a
        /// List&lt;EmployeeLeaveRequestDTO&gt; and serialized as the JSON body, and the reply is
        /// mapped from LeaveRequestResponseDTO. Every request in the batch goes under the single
        /// employeeId in the path.
        /// </summary>
        public LorlaTor.Core.LeaveRequestResponse Request(Guid employeeId, IEnumerable<LorlaTor.Core.EmployeeLeaveRequest> request)
        {
            RestRequest restRequest = new RestRequest();
            // RequestFormat must be Json before AddBody below, because AddBody picks its
            // serializer from the format in effect when it is called.
            restRequest.RequestFormat = DataFormat.Json;
            // POST is set explicitly, since RestSharp otherwise sends the default GET.
            restRequest.Method = Method.POST;
            restRequest.Resource = "employees/{employeeId}/leave_requests";
            restRequest.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();

            // AutoMapper turns the core sequence into a DTO list, so an empty sequence becomes an
            // empty list and is sent as an empty JSON array.
            restRequest.AddBody(Mapper.Map<List<EmployeeLeaveRequestDTO>>(request));
            LeaveRequestResponseDTO response = api.Execute<LeaveRequestResponseDTO>(restRequest);
            
            // IsError is not inspected here; the flag, message and error code pass through to the
            // caller in the mapped LeaveRequestResponse.
            return Mapper.Map<LeaveRequestResponse>(response);

        }

        public bool IsPendingLeave(Guid userId)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CalendarEmployee> RetrievePendingLeave(Guid userId, Guid siteId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fetches one employee's leave audit entries between startDate and endDate. It sends
        /// search=date and both bounds as text in the query string, then maps the returned
        /// EmployeeLeaveAuditLogDTO list to core audit log entries.
        /// </summary>
        public IEnumerable<EmployeeLeaveAuditLog> RetrieveAuditLog(Guid employeeId, DateTime startDate, DateTime endDate, bool filterOnActionedDate)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "employees/{employeeId}/leave_audit_log";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            // search=date travels with the startDate/endDate pair; RetrieveBlockedDatesForEmployee
            // sends the same three query parameters.
            request.AddParameter("search", "date", ParameterType.QueryString);
            // The DateTime values are sent in the same fixed format used for public calendar dates.
            request.AddParameter("startDate", startDate.ToString("yyyy-MM-dd HH:mm:ss"), ParameterType.QueryString);
            // HH is the 24-hour pattern, so a 2 PM end is sent as 14:00:00. No time-zone marker is
            // added, so the DateTime's Kind does not show in the text.
            request.AddParameter("endDate", endDate.ToString("yyyy-MM-dd HH:mm:ss"), ParameterType.QueryString);

            WorkforceApi api = new WorkforceApi();
            // The reply is read as a JSON array into a List of DTOs, which AutoMapper then turns
            // into IEnumerable<EmployeeLeaveAuditLog>.
            List<EmployeeLeaveAuditLogDTO> list = api.Execute<List<EmployeeLeaveAuditLogDTO>>(request);
            
            return Mapper.Map<IEnumerable<EmployeeLeaveAuditLog>>(list);
        }

        public void CreateLeaveAudit(Guid groupId, EmployeeLeaveAuditLog log)
        {
            throw new NotImplementedException();
        }

        public void CreateBlockedDateRange(CalendarBlockedRange range)
        {
            throw new NotImplementedException();
        }

        public void UpdateBlockedDateRange(CalendarBlockedRange range)
        {
            throw new NotImplementedException();
        }

        public void DeleteBlockedDateRange(Guid id)
        {
            throw new NotImplementedException();
        }

        public CalendarBlockedRange RetrieveBlockedRange(Guid siteId, DateTime forDate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CalendarBlockedRange> RetrieveBlockedDates(Guid groupId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Follows the same steps as RetrieveAuditLog against the employee's blocked_request_dates
        /// resource. The returned ranges carry their start and end as strings in
        /// CalendarBlockedRangeDTO, and AutoMapper converts them into CalendarBlockedRange.
        /// </summary>
        public IEnumerable<CalendarBlockedRange> RetrieveBlockedDatesForEmployee(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "employees/{employeeId}/blocked_request_dates";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("search", "date", ParameterType.QueryString);
            // The time part is always sent, so a bound at midnight goes out ending in 00:00:00
            // rather than as a bare date.
            request.AddParameter("startDate", startDate.ToString("yyyy-MM-dd HH:mm:ss"), ParameterType.QueryString);
            request.AddParameter("endDate", endDate.ToString("yyyy-MM-dd HH:mm:ss"), ParameterType.QueryString);

            WorkforceApi api = new WorkforceApi();
            List<CalendarBlockedRangeDTO> list = api.Execute<List<CalendarBlockedRangeDTO>>(request);

            return Mapper.Map<IEnumerable<CalendarBlockedRange>>(list);
        }

        public IEnumerable<CalendarBlockedRange> RetrieveBlockedDates(Guid groupId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public void InitialiseStandardWorkingWeek(Employee employee, int cycleWeeks)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Guid> EmployeeRequiringStandardWorkingWeek(Guid userId, Guid groupId, DateTime weekending, int weekNumber)
        {
            throw new NotImplementedException();
        }

        public void SynchoniseStandardDay(CalendarEmployee calendar)
        {
            throw new NotImplementedException();
        }

        public void ChangeStandardWorkingWeeks(int oldNumberOfWeeks, int newNumberOfWeeks)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendarProcessedInCycle(Guid groupId, DateTime firstWeekending, DateTime lastWeekending)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendars(Guid groupId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public CalendarEmployee RetrieveEmployeeCalendar(Guid employeeId, DateTime day)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads one employee's calendar for a single month. Only employee.Id is read, so a null
        /// employee fails with NullReferenceException before any request is built. Month and year
        /// are sent as plain integers without range checks, so a value such as month 13 reaches the
        /// service unchanged.
        /// </summary>
        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendar(Employee employee, int month, int year)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "employees/{employeeId}/calendar";            
            request.AddParameter("employeeId", employee.Id, ParameterType.UrlSegment);
            // Year and month are added in this order as query parameters after the employee id
            // fills the path.
            request.AddParameter("year", year, ParameterType.QueryString);
            request.AddParameter("month", month, ParameterType.QueryString);
            
            WorkforceApi api = new WorkforceApi();
            List<CalendarEmployeeDTO> list = api.Execute<List<CalendarEmployeeDTO>>(request);

            return Mapper.Map<IEnumerable<CalendarEmployee>>(list);
        }

        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendar(Employee employee)
        {
            throw new NotImplementedException();
        }

        public EmployeeStandardWeek RetrieveEmployeeStandardWeek(Guid employeeId, DateTime day, int weekNumber)
        {
            throw new NotImplementedException();
        }

        public EmployeeStandardWeek RetrieveEmployeeStandardWeek(Guid employeeId, DayOfWeek day, int weekNumber)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<EmployeeStandardWeek> RetrieveEmployeeStandardWeek(Guid employeeId, int weekNumber)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<EmployeeStandardWeek> RetrieveEmployeeStandardWeek(Guid groupId, DateTime weekending)
        {
            throw new NotImplementedException();
        }

        public CalendarPublic RetrievePublicCalendar(Calendar calendar, DateTime day)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the public dates of one calendar between two DateTime bounds. Unlike the employee
        /// lookups, it sends no search parameter, only startDate and endDate. Only calendar.Id is
        /// read, so the rest of the Calendar object does not affect the request.
        /// </summary>
        public IEnumerable<CalendarPublic> RetrievePublicCalendar(Calendar calendar, DateTime startDate, DateTime endDate)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "calendars/{id}/dates";
            request.AddParameter("id", calendar.Id, ParameterType.UrlSegment);
            request.AddParameter("startDate", startDate.ToString("yyyy-MM-dd HH:mm:ss"), ParameterType.QueryString);
            request.AddParameter("endDate", endDate.ToString("yyyy-MM-dd HH:mm:ss"), ParameterType.QueryString);

            WorkforceApi api = new WorkforceApi();
            // CalendarPublicDTO holds CalendarDate as a DateTime and DayTypeCode as the core
            // PublicDayType enum, so neither needs parsing from text during mapping.
            List<CalendarPublicDTO> list = api.Execute<List<CalendarPublicDTO>>(request);

            return Mapper.Map<IEnumerable<CalendarPublic>>(list);
        }

        public IEnumerable<CalendarPublic> RetrievePublicCalendar(Calendar calendar)
        {
            throw new NotImplementedException();
        }

        public PublicDayType RetrievePublicHolidayType(Calendar calendar, DateTime calendarDate)
        {
            throw new NotImplementedException();
        }

        public void CreatePublicCalendar(Calendar calendar, CalendarPublic day)
        {
            throw new NotImplementedException();
        }

        public void DeletePublicCalendar(Calendar calendar, DateTime date)
        {
            throw new NotImplementedException();
        }

        public void DeleteEmployeeCalendar(DateTime calendarDate, Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public void DeleteEmployeeCalendar(DateTime calendarDate, Employee employee, int normalDayTypeCode)
        {
            throw new NotImplementedException();
        }

        public void DeleteEmployeeCalendar(DateTime startDate, DateTime endDate, Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public void UpdateInsertEmployeeCalendar(CalendarEmployee calendar)
        {
            throw new NotImplementedException();
        }

        public void CreateStandardWeek(Guid employeeId, EmployeeStandardWeek employeeStandardWeek)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Guid> RetrieveValidCalendarEmployees(Guid groupId, DateTime weekending)
        {
            throw new NotImplementedException();
        }

        public void CreateStandardWeek(Guid employeeId, IEnumerable<EmployeeStandardWeek> employeeStandardWeek)
        {
            throw new NotImplementedException();
        }

        public void DeleteStandardWeek(Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Calendar> RetrieveCalendarList()
        {
            throw new NotImplementedException();
        }

        public Calendar RetrieveCalendarHierarchy(Guid id)
        {
            throw new NotImplementedException();
        }

        public bool IsCalendarLinked(Calendar calendar)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Calendar> RetrieveBaseCalendarList()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Calendar> RetrieveDerivedCalendarList()
        {
            throw new NotImplementedException();
        }

        public void CreateCalendar(Calendar calendar)
        {
            throw new NotImplementedException();
        }

        public void UpdateCalendar(Guid id, Calendar calendar)
        {
            throw new NotImplementedException();
        }

        public void DeleteCalendar(Guid id)
        {
            throw new NotImplementedException();
        }

        public Calendar RetrieveCalendar(Guid id)
        {
            throw new NotImplementedException();
        }

        public Calendar RetrieveCalendar(string description)
        {
            throw new NotImplementedException();
        }
    }
}

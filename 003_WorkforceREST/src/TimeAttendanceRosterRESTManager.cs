/*
 * Implements the time-and-attendance roster manager interface over HTTP by turning kiosk actions
 * and shift lookups into JSON REST calls to the Workforce server. Each working method builds a
 * RestRequest with its route, URL segments and query values. It then creates a fresh WorkforceApi,
 * which sets up AutoMapper and supplies host, port and credentials, maps core objects to DTOs for
 * the body or returned DTOs back to core objects, and executes. The four kiosk activity methods
 * rethrow a transport exception taken from the response. Lookups rely on WorkforceApi.Execute<T>,
 * which yields null for status codes it does not handle, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RestSharp;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.REST.DTO;
using AutoMapper;

namespace Workforce.REST
{
    /// <summary>
    /// Has no fields: each working method builds its own request and client, so one instance can
    /// serve any number of calls.
    /// </summary>
    public class TimeAttendanceRosterRESTManager : ITimeAttendanceRosterManager 
    {


        #region ITimeAttendanceRosterManager Members

        /// <summary>
        /// Posts a manual break for one roster detail, with both rosterDetailId and breakNumber
        /// placed in the route. Each AddParameter name must match its {placeholder} in Resource, so
        /// renaming one means renaming the other.
        /// </summary>
        public void ManualBreak(Guid rosterDetailId, int breakNumber, KioskBreakRequest breakRequest)
        {
            var request = new RestRequest();
            request.Method = Method.POST;
            request.RequestFormat = DataFormat.Json;
            request.Resource = "roster_details/{rosterDetailId}/breaks/{breakNumber}";
            request.AddParameter("rosterDetailId", rosterDetailId, ParameterType.UrlSegment);
            request.AddParameter("breakNumber", breakNumber, ParameterType.UrlSegment);
            // The body is the mapped DTO, not the core object, so the AutoMapper map for
            // KioskBreakRequest must exist before this runs; the WorkforceApi constructor on the
            // next line does that setup.
            var client = new WorkforceApi();
            request.AddBody(Mapper.Map<KioskBreakRequestDTO>(breakRequest));
            // The response is discarded here, so unlike StartShift and the other activity calls, a
            // transport error is not raised to the caller.
            client.Execute(request);
        }

        /// <summary>
        /// Posts a clock-on for the roster detail named by request.RosterDetailId, sending the
        /// whole request mapped to KioskActivityRequestDTO as the JSON body.
        /// </summary>
        public void StartShift(KioskActivityRequest request)
        {
            var restRequest = new RestRequest();
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.Method = Method.POST;
            restRequest.Resource = "roster_details/{rosterDetailId}/clock_on";
            restRequest.AddParameter("rosterDetailId", request.RosterDetailId, ParameterType.UrlSegment);
            // The WorkforceApi is created before the mapping, as its constructor configures
            // AutoMapper.
            var client = new WorkforceApi();
            restRequest.AddBody(Mapper.Map<KioskActivityRequestDTO>(request));
            var response = client.Execute(restRequest);
            // RestSharp sets ErrorException for transport failures such as a refused connection or
            // a timeout, not for an HTTP error status, so a 400 or 500 reply returns normally
            // here.
            if (response.ErrorException != null)
            {
                throw response.ErrorException; 
            }
        }

        /// <summary>
        /// Same shape as StartShift but posts to clock_off. The four activity methods differ only
        /// in the last route segment, so a change to how the request is built must be repeated in
        /// each.
        /// </summary>
        public void EndShift(KioskActivityRequest request)
        {
            var restRequest = new RestRequest();
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.Method = Method.POST;
            restRequest.Resource = "roster_details/{rosterDetailId}/clock_off";
            restRequest.AddParameter("rosterDetailId", request.RosterDetailId,ParameterType.UrlSegment);
            var client = new WorkforceApi();
            restRequest.AddBody(Mapper.Map<KioskActivityRequestDTO>(request));
            var response = client.Execute(restRequest);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }

        }

        /// <summary>
        /// Posts to break_start, with the same body mapping and error handling as StartShift.
        /// </summary>
        public void StartBreak(KioskActivityRequest request)
        {
            var restRequest = new RestRequest();
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.Method = Method.POST;
            restRequest.Resource = "roster_details/{rosterDetailId}/break_start";
            restRequest.AddParameter("rosterDetailId", request.RosterDetailId, ParameterType.UrlSegment);
            var client = new WorkforceApi();
            restRequest.AddBody(Mapper.Map<KioskActivityRequestDTO>(request));
            var response = client.Execute(restRequest);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }
        }

        /// <summary>
        /// Posts to break_end, the counterpart of StartBreak, with the same error handling.
        /// </summary>
        public void EndBreak(KioskActivityRequest request)
        {
            var restRequest = new RestRequest();
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.Method = Method.POST;
            restRequest.Resource = "roster_details/{rosterDetailId}/break_end";
            restRequest.AddParameter("rosterDetailId", request.RosterDetailId, ParameterType.UrlSegment);
            var client = new WorkforceApi();
            restRequest.AddBody(Mapper.Map<KioskActivityRequestDTO>(request));
            var response = client.Execute(restRequest);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }

        }

        public System.Collections.Generic.IEnumerable<RosterDetail> RetrieveClockedOnList(Guid rosterId, DateTime date)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.IEnumerable<Guid> RetrieveLockedRosters()
        {
            throw new NotImplementedException();
        }

        public void Create(TimeAttendanceLog record)
        {
            throw new NotImplementedException();
        }

        public void Create(RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fetches an employee's current shift at a site with a GET request (RestSharp's default,
        /// as no method is set), with employeeId in the path and siteId as a query value.
        /// </summary>
        public RosterDetail CurrentShift(DateTime rosterDateTime, Guid employeeId, Guid siteId)
        {
            var restRequest = new RestRequest();
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.Resource = "employees/{employeeId}/currentshift";
            restRequest.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            restRequest.AddParameter("siteId", siteId, ParameterType.QueryString);
            var client = new WorkforceApi();
            var rosterDetail = client.Execute<RosterDetailDTO>(restRequest);
            // Execute<T> returns null when the status is neither 200 nor 500 and no transport
            // error occurred, for example on a 404. That null is passed on rather than mapped.
            if (rosterDetail == null)
            {
                return null;
            }
            // Converts the DTO into the core RosterDetail using the maps the WorkforceApi
            // constructor configured.
            return Mapper.Map<RosterDetail>(rosterDetail);

        }

        public void Delete(Guid rosterId, Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid id)
        {
            throw new NotImplementedException();
        }

        public void EndBreak(RosterDetail rosterDetail, DateTime activityDateTime)
        {
            throw new NotImplementedException();
        }

        public void EndShift(RosterDetail rosterDetail, DateTime activityDateTime)
        {
            throw new NotImplementedException();
        }

        public RosterDetail LoadCurrentRosterDetail(Guid employeeId, Guid areaId, DateTime rosterDate, TimeAttendanceType activityType)
        {
            throw new NotImplementedException();
        }

        public RosterDetail Retrieve(Guid id)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.IEnumerable<RosterDetail> RetrieveList(Guid siteId, Guid employeeId, DateTime weekending)
        {
            throw new NotImplementedException();
        }

        public Collection<Workforce.LorlaTor.Core.RosterDetail> RetrieveList(Guid rosterId)
        {
            throw new NotImplementedException();
        }

        public Collection<Workforce.LorlaTor.Core.RosterDetail> RetrieveList(Guid employeeId, DateTime rosterDate)
        {
            throw new NotImplementedException();
        }

        public Collection<Workforce.LorlaTor.Core.RosterDetail> RetrieveList(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists the shifts on offer to an employee at a kiosk. kioskId and employeeId fill the
        /// path, and the day goes as a query value.
        /// </summary>
        public Collection<RosterDetail> RetrieveAvailableShiftsForKiosk(Guid employeeId, Guid kioskId, DateTime rosterDateTime)
        {
            var restRequest = new RestRequest();
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.Resource = "kiosks/{kioskId}/employees/{employeeId}/available_shifts";
            restRequest.AddParameter("kioskId", kioskId, ParameterType.UrlSegment);
            restRequest.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            // Only the calendar day is sent, as yyyy-MM-dd, so two times on the same day produce
            // the same query and the same result.
            restRequest.AddParameter("date", rosterDateTime.ToString("yyyy-MM-dd"), ParameterType.QueryString);
            var client = new WorkforceApi();
            var rosterDetails = client.Execute<List<RosterDetailDTO>>(restRequest);
            // Maps the whole DTO list into a Collection of core RosterDetail objects in one call.
            return Mapper.Map<Collection<RosterDetail>>(rosterDetails);
        }

        public void StartBreak(RosterDetail rosterDetail, DateTime activityDateTime, bool isBreakPaid)
        {
            throw new NotImplementedException();
        }

        public void StartShift(RosterDetail rosterDetail, DateTime activityDateTime)
        {
            throw new NotImplementedException();
        }

        public void Update(Guid id, RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public bool HasShift(Guid employeeId, DateTime weekending, PrintSchedule schedule, Guid siteId)
        {
            throw new NotImplementedException();
        }

        public bool HasShift(Guid employeeId, DateTime shiftDate, DateTime weekending, PrintSchedule schedule, Guid siteId)
        {
            throw new NotImplementedException();
        }

        public GracePeriod RetrieveGracePeriod(RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public void CheckRosterExists(RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public void ForceRoster(RosterDetail rosterDetail, RosterStatus rosterStatus)
        {
            throw new NotImplementedException();
        }

        public Guid AddRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            throw new NotImplementedException();
        }

        public bool HasSundries(RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.IEnumerable<Guid> RetrieveRecordsWithSundries(Guid groupId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public void ClearRosterSundries(Guid rosterDetailId)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

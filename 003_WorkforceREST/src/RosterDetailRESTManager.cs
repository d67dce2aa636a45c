/*
 * Loads an employee's roster shifts around a given date from the web API's roster_details
 * collection and maps them to RosterDetail objects through AutoMapper. RetrieveShiftsOnDay is the
 * only member here that makes a request. It builds a search query, runs it through a new
 * WorkforceApi and maps the DTO list into a Collection. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RestSharp;
using RestSharp.Validation;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.REST.DTO;
namespace Workforce.REST
{
    /// <summary>
    /// Manager class for persisting objects to the WebApi.
    /// </summary>
    public class RosterDetailRESTManager : IRosterDetailManager
    {
        #region IRosterDetailManager Members

        public void SetAuctionId(Guid rosterDetailId, int auctionId)
        {
            throw new NotImplementedException();
        }

        public EmployeeRosterNoteCollection RetrieveRosterNotes(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public EmployeeRosterNoteCollection RetrieveRosterNotes(DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<RosterDetail> RetrieveRosterDetail(Guid siteId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<RosterDetail> RetrieveRosterDetail(IEnumerable<Guid> areaList, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public EmployeeRosterNote RetrieveRosterNotes(Employee employee, int year, int month)
        {
            throw new NotImplementedException();
        }

        public Guid AddRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            throw new NotImplementedException();
        }

        public void RemoveRosterSundry(Guid id)
        {
            throw new NotImplementedException();
        }

        public void RemoveRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            throw new NotImplementedException();
        }

        public void UpdateActuals(Guid rosterDetailId, RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public void UpdateScheduled(Guid rosterDetailId, RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the employee's shifts on endDate and on the daysPrior days before it. The server
        /// applies that window; this method only passes the values through.
        /// </summary>
        public Collection<RosterDetail> RetrieveShiftsOnDay(Guid employeeId, DateTime endDate, int daysPrior)
        {
            // DateTime.MinValue is treated as "no date", so an empty collection is returned
            // straight away and no request is sent.
            if (endDate == DateTime.MinValue)
                return new Collection<RosterDetail>();
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "roster_details";
            // search=OnDate selects the date-window filter on the roster_details collection. The
            // other three query values are read together with it.
            request.AddParameter("search", "OnDate", ParameterType.QueryString);
            request.AddParameter("employeeId", employeeId, ParameterType.QueryString);
            // Only the date part is sent, as yyyy-MM-dd, so the time of day on endDate has no
            // effect.
            request.AddParameter("date", endDate.ToString("yyyy-MM-dd"), ParameterType.QueryString);
            request.AddParameter("daysPrior", daysPrior, ParameterType.QueryString);
            WorkforceApi restClient = new WorkforceApi();
            List<RosterDetailDTO> response = restClient.Execute<List<RosterDetailDTO>>(request);

            // The DTO list is mapped into a Collection, which is the type the interface requires.
            return AutoMapper.Mapper.Map<Collection<RosterDetail>>(response);
        }

        public IEnumerable<RosterDetail> RetrieveShiftsForRoster(Guid rosterId, Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public Collection<RosterDetail> Retrieve(Guid rosterId)
        {
            throw new NotImplementedException();
        }

        public RosterDetail RetrieveRosterDetail(Guid rosterDetailId)
        {
            throw new NotImplementedException();
        }

        public Collection<RosterDetail> RetrieveRosterDetail(Employee employee, DateTime rosterDate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<RosterDetail> RetrieveRosterDetailStartBased(IEnumerable<Guid> areaList, Employee employee, DateTime rosterDate)
        {
            throw new NotImplementedException();
        }

        public void Update(Guid rosterDetailId, RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public void Create(Roster roster, RosterDetail rosterDetail)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid id)
        {
            throw new NotImplementedException();
        }
        #endregion

        public IEnumerable<RosterDetail> RetrieveRosterDetailForGroup(Guid groupId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }
    }
}

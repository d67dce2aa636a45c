using System;
using System.Collections.Generic;
using AutoMapper;
using RestSharp;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.REST.DTO;

namespace Workforce.REST
{
    /// <summary>
    /// Implements IEmployeeManager by sending each call as a JSON request to the web service
    /// through a new WorkforceApi, then mapping the DTO results onto domain objects with
    /// AutoMapper.
    /// </summary>
    public class EmployeeRESTManager: IEmployeeManager
    {
        public bool AutoReadEmployeeCards { get; set; }

        /// <summary>
        /// referenceType is sent as its integer value, so the service depends on the enum's numeric
        /// values and not its names.
        /// </summary>
        public IEnumerable<ICode> RetrieveDuties(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/{employeeId}/duties";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("referenceType", (int)referenceType, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<CodeDTO>>(request);
            // A null result gives null to the caller, not an empty sequence.
            if (result == null)
                return null;
            return Mapper.Map<List<BaseCode>>(result);
        }

        /// <summary>
        /// This is a PUT with no body. The group, employee and card number all travel in the path,
        /// and the response is not examined.
        /// </summary>
        public void AddEmployeeCard(Guid employeeId, Guid groupId, string cardNumber)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json, Method = Method.PUT };
            request.Resource = "groups/{groupId}/employees/{employeeId}/cards/{cardNumber}";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            // cardNumber goes into the path as a segment, so its characters become part of the
            // URL.
            request.AddParameter("cardNumber", cardNumber, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            api.Execute(request);
        }

        /// <summary>
        /// The argument order differs from RetrieveEmployeeCard, which takes the group first. This
        /// only checks that a card lookup returned a non-null object.
        /// </summary>
        public bool EmployeeCardExists(string cardNumber, Guid groupId)
        {
            return RetrieveEmployeeCard(groupId, cardNumber) != null;
        }

        public EmployeeCard RetrieveEmployeeCard(Guid groupId, string cardNumber)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employee_cards/{cardNumber}";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("cardNumber", cardNumber, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<EmployeeCard>(request);
            if (result == null)
                return null;
            return Mapper.Map<EmployeeCard>(result);
        }

        public IEnumerable<EmployeeCard> RetrieveCards(Guid groupId, Guid userId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employee_cards";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("userId", userId, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeCard>>(request);
            // Unlike RetrieveEmployeeCard, there is no null check here, so a null result goes
            // straight to the mapper.
            return Mapper.Map<IEnumerable<EmployeeCard>>(result);
        }

        /// <summary>
        /// Returns only each range's Description. A null result gives an empty list, never null.
        /// </summary>
        public IEnumerable<string> RetrieveAvailableCardRange(Guid groupId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employee_cards/available";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeAvailableCardRangeDTO>>(request);
            var cards = new List<string>();
            if (result != null)
            {
                foreach (var card in result)
                {
                    cards.Add(card.Description);
                }
            }
            return cards;
        }

        public IEnumerable<Area> RetrieveEmployeeAreas(Guid employeeId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/{employeeId}/areas";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<AreaDTO>>(request);
            return Mapper.Map<IEnumerable<Area>>(result);
        }

        public Employee Retrieve(Guid employeeId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/{employeeId}";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<EmployeeDTO>(request);
            // Unlike the card lookups, this checks Id without a null check first, so a null result
            // throws here rather than returning null. An empty Id means no such employee.
            if (result.Id == Guid.Empty)
                return null;
            return Mapper.Map<Employee>(result);
        }

        public Employee Retrieve(string cardNumber, Guid groupId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employees";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            // The "search" value picks the kind of lookup on the shared groups/{groupId}/employees
            // resource.
            request.AddParameter("search", "card", ParameterType.QueryString);
            request.AddParameter("cardNumber", cardNumber, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<EmployeeDTO>(request);
            if (result == null || result.Id == Guid.Empty)
                return null;
            var employee = Mapper.Map<Employee>(result);
            // The security user id is copied by hand after mapping, so the card lookup within a
            // group returns it. The other Retrieve overloads do not set it. This line needs
            // SecurityUser to be non-null after mapping.
            employee.SecurityUser.Id = result.SecUserId;
            return employee;
        }

        public Employee Retrieve(string cardNumber)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/search";
            request.AddParameter("cardNumber", cardNumber, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<EmployeeDTO>(request);
            if (result == null || result.Id == Guid.Empty)
                return null;
            return Mapper.Map<Employee>(result);
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId)
        {
            return RetrieveSummaryList(groupId, Guid.Empty, false);
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, bool includeTerminated)
        {
            return RetrieveSummaryList(groupId, Guid.Empty, includeTerminated);
        }

        /// <summary>
        /// includeTerminated is not sent with the request, so callers get whatever the service
        /// returns for a "summary" search whatever value they pass.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid userId, bool includeTerminated)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employees";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("search", "summary", ParameterType.QueryString);
            // The two shorter overloads pass Guid.Empty here, and it is still sent as a query
            // value rather than being left out.
            request.AddParameter("userId", userId, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeDTO>>(request);
            return Mapper.Map<IEnumerable<Employee>>(result);
        }

        /// <summary>
        /// This has the same summary search as the overload above, narrowed by siteId.
        /// includeTerminated is not sent here either.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid siteId, Guid userId, bool includeTerminated)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employees";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("search", "summary", ParameterType.QueryString);
            request.AddParameter("userId", userId, ParameterType.QueryString);
            request.AddParameter("siteId", siteId, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeDTO>>(request);
            return Mapper.Map<IEnumerable<Employee>>(result);
        }
    }
}

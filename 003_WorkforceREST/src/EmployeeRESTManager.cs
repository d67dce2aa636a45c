/*
 * Reads employee, employee card, duty and area data from the Workforce REST service and maps the
 * responses into the core domain types behind IEmployeeManager. Each working method follows the
 * same path. It builds a JSON RestRequest whose resource template holds {placeholders}, fills them
 * with UrlSegment parameters and adds any QueryString filters. It then runs the request through a
 * new WorkforceApi and converts the DTOs with the static AutoMapper Mapper. The only state shared
 * between calls is that Mapper, so the DTO-to-core maps must be configured before any method here
 * runs. The remaining interface members throw NotSupportedException without sending a request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AutoMapper;
using RestSharp;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.REST.DTO;

namespace Workforce.REST
{
    public class EmployeeRESTManager: IEmployeeManager
    {
        public bool AutoReadEmployeeCards { get; set; }

        /// <summary>
        /// Fetches the duty codes for one employee. The enum is cast to int so the query string
        /// carries its numeric value rather than its member name; for example, a member with value
        /// 2 is sent as referenceType=2.
        /// </summary>
        public IEnumerable<ICode> RetrieveDuties(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/{employeeId}/duties";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("referenceType", (int)referenceType, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<CodeDTO>>(request);
            // A null response returns null rather than an empty sequence, so callers must check
            // for it.
            if (result == null)
                return null;
            // The List<BaseCode> result is returned as IEnumerable<ICode> through interface
            // covariance, which needs BaseCode to be a reference type implementing ICode.
            return Mapper.Map<List<BaseCode>>(result);
        }

        /// <summary>
        /// Registers a card number against an employee within a group with a PUT that carries no
        /// body; every value travels in the URL path.
        /// </summary>
        public void AddEmployeeCard(Guid employeeId, Guid groupId, string cardNumber)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json, Method = Method.PUT };
            request.Resource = "groups/{groupId}/employees/{employeeId}/cards/{cardNumber}";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("cardNumber", cardNumber, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            // The return value of Execute is discarded, so this method reports nothing back to its
            // caller.
            api.Execute(request);
        }

        /// <summary>
        /// Takes the card number first and the group second, the reverse of RetrieveEmployeeCard.
        /// The (Guid, string) overload further down throws NotSupportedException, so the order of
        /// the argument types decides which overload runs. Existence is decided only by whether the
        /// lookup returns a non-null card.
        /// </summary>
        public bool EmployeeCardExists(string cardNumber, Guid groupId)
        {
            return RetrieveEmployeeCard(groupId, cardNumber) != null;
        }

        /// <summary>
        /// Looks up a card by number inside a group. The response is deserialized straight into the
        /// core EmployeeCard type rather than a DTO and then passed through Mapper as EmployeeCard
        /// to EmployeeCard, so that same-type map must be configured.
        /// </summary>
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

        /// <summary>
        /// Lists the group's cards, filtered by userId in the query string. Unlike the single-card
        /// lookup there is no null check, so a null response goes to the mapper and the outcome
        /// depends on its configuration.
        /// </summary>
        public IEnumerable<EmployeeCard> RetrieveCards(Guid groupId, Guid userId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employee_cards";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("userId", userId, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeCard>>(request);
            return Mapper.Map<IEnumerable<EmployeeCard>>(result);
        }

        /// <summary>
        /// Turns the available-card DTOs into their Description strings in response order; for
        /// example, two DTOs described "A" and "B" give a two-item list holding "A" then "B".
        /// </summary>
        public IEnumerable<string> RetrieveAvailableCardRange(Guid groupId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employee_cards/available";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeAvailableCardRangeDTO>>(request);
            // Starting from an empty list means a null response yields an empty sequence, never
            // null, unlike RetrieveDuties.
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

        /// <summary>
        /// Fetches the areas linked to one employee; the result goes to the mapper without a null
        /// check, as in RetrieveCards.
        /// </summary>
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
            // Like the card lookups, a null result returns null. An empty Id means no such employee.
            if (result == null || result.Id == Guid.Empty)
                return null;
            return Mapper.Map<Employee>(result);
        }

        /// <summary>
        /// Finds the employee holding a card number within a group. The request shares
        /// groups/{groupId}/employees with the summary lists and differs from them in search=card
        /// plus cardNumber, and its response is read as one EmployeeDTO rather than a list.
        /// </summary>
        public Employee Retrieve(string cardNumber, Guid groupId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employees";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("search", "card", ParameterType.QueryString);
            request.AddParameter("cardNumber", cardNumber, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<EmployeeDTO>(request);
            if (result == null || result.Id == Guid.Empty)
                return null;
            var employee = Mapper.Map<Employee>(result);
            // Only this overload copies SecUserId onto the mapped employee's SecurityUser after
            // mapping. It dereferences SecurityUser, so if the mapper leaves that property null
            // this line throws NullReferenceException.
            employee.SecurityUser.Id = result.SecUserId;
            return employee;
        }

        /// <summary>
        /// Searches by card number through employees/search with no group in the path. A null
        /// response or an empty Id returns null, and SecurityUser.Id is not set here as it is in
        /// the group-scoped overload.
        /// </summary>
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

        /// <summary>
        /// Shorthand for the three-argument overload with Guid.Empty as userId and terminated
        /// employees excluded; Guid.Empty is still sent as a userId query value.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId)
        {
            return RetrieveSummaryList(groupId, Guid.Empty, false);
        }

        /// <summary>
        /// Same shorthand, but the caller chooses includeTerminated.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, bool includeTerminated)
        {
            return RetrieveSummaryList(groupId, Guid.Empty, includeTerminated);
        }

        /// <summary>
        /// Requests the summary list for a group. Every argument except groupId is sent as a query
        /// value alongside search=summary, and the list result is mapped without a null check.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid userId, bool includeTerminated)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employees";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("search", "summary", ParameterType.QueryString);
            request.AddParameter("userId", userId, ParameterType.QueryString);
            request.AddParameter("includeTerminated", includeTerminated, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeDTO>>(request);
            return Mapper.Map<IEnumerable<Employee>>(result);
        }

        /// <summary>
        /// This has the same summary search as the overload above, narrowed by siteId.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid siteId, Guid userId, bool includeTerminated)
        {
            // siteId comes before userId and both are Guid, so swapped arguments still compile.
            // This overload does not chain to the three-argument one; it builds its own request
            // with the extra siteId query value.
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "groups/{groupId}/employees";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("search", "summary", ParameterType.QueryString);
            request.AddParameter("userId", userId, ParameterType.QueryString);
            request.AddParameter("siteId", siteId, ParameterType.QueryString);
            request.AddParameter("includeTerminated", includeTerminated, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<EmployeeDTO>>(request);
            return Mapper.Map<IEnumerable<Employee>>(result);
        }

        /// <summary>
        /// Every member from here to the end of the class throws NotSupportedException on each call
        /// without contacting the service. Code that may receive this implementation through
        /// IEmployeeManager must limit itself to the members above.
        /// </summary>
        public IEnumerable<Employee> RetrieveWithoutEmployeeCode(Guid groupId, int applicationId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Guid> RetrieveListByEmployeeType(Guid groupId, Guid employeeTypeId)
        {
            throw new NotSupportedException();
        }

        public decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType, DateTime upToDate)
        {
            throw new NotSupportedException();
        }

        public decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveBalanceAuditLog> RetrieveLeaveBalanceHistory(EmployeeLeaveBalance balance, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Leave balance reads and adjustments, like this one, are among the members that throw, so
        /// no balance change reaches the service through this class.
        /// </summary>
        public void AdjustEmployeeLeaveBalance(EmployeeLeaveBalance balance, SecurityUser user, decimal adjustmentAmount, string reason)
        {
            throw new NotSupportedException();
        }

        public EmployeeLeaveBalance RetrieveLeaveBalance(Employee employee, DayType dayType)
        {
            throw new NotSupportedException();
        }

        public void AddEntitlement(Guid employeeId, EmployeeLeaveEntitlement entitlement)
        {
            throw new NotSupportedException();
        }

        public void RemoveEntitlement(Guid id)
        {
            throw new NotSupportedException();
        }

        public EmployeeLeaveBalance RetrieveLeaveBalance(Guid employeeId, int dayTypeId)
        {
            throw new NotSupportedException();
        }

        public void InitialiseLeaveBalance(Employee employee, EmployeeLeaveBalance balance)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveBalance> RetrieveLeaveBalances(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public Employee RetrieveBySecurityUser(Guid userId)
        {
            throw new NotSupportedException();
        }

        public string NextAvailableEmployeeCard(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void IntegrateWithPointOfSale(Guid employeeId, Guid userId, bool isIntegrated)
        {
            throw new NotSupportedException();
        }

        public int RetrieveActiveEmployeeCount(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void ChangeEmployeeTypeClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification)
        {
            throw new NotSupportedException();
        }

        public void UpdateNonCompletedRostersToNewClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification)
        {
            throw new NotSupportedException();
        }

        public void SetDefaultClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public bool HasClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public EmployeeTypeClassification RetrieveDefaultClassification(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public EmployeeTypeClassification RetrieveClassification(Guid employeeId, Guid employeeTypeId, Guid classificationId)
        {
            throw new NotSupportedException();
        }

        public EmployeeTypeClassification RetrieveClassification(Guid rosterDetailId, CostType costType)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications()
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId, int atAge)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Area assignment changes throw here; RetrieveEmployeeAreas is the only area call that
        /// reaches the service.
        /// </summary>
        public void AddEmployeeArea(Guid employeeId, Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeArea(Guid employeeId, Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeAreas(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Card deletion throws in both overloads; AddEmployeeCard is the only card-changing call
        /// that reaches the service.
        /// </summary>
        public void DeleteEmployeeCard(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeCard(Guid employeeId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This (Guid, string) overload throws; the (string, Guid) overload near the top is the one
        /// that queries the service.
        /// </summary>
        public bool EmployeeCardExists(Guid employeeId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public Collection<string> RetrieveEmployeeCards(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Area> RetrieveEmployeeAreasIgnoreLimitFlag(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public EmployeeAreaLookupDictionary RetrieveEmployeeAreaLookup(Guid groupId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public EmployeeAreaLookupDictionary RetrieveCurrentEmployeesAreaLookup(Guid groupId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// None of the RetrieveList overloads reach the service; RetrieveSummaryList is the
        /// employee list call that does.
        /// </summary>
        public IEnumerable<Employee> RetrieveList(Guid groupId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveListBySiteId(Guid siteId, Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public Collection<Employee> RetrieveActiveEmployeeList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Update and Create both throw, so employee records cannot be written through this class.
        /// </summary>
        public void Update(Guid id, Employee employee)
        {
            throw new NotSupportedException();
        }

        public void Create(Employee employee)
        {
            throw new NotSupportedException();
        }

        public void AddEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public void RemoveEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public void UpdateEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }
    }
}

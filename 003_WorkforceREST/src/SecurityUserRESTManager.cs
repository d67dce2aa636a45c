/*
 * Reads security users, their reportable employees and duty managers from the web API and maps the
 * results to core types through AutoMapper. Each method that queries the server builds a RestSharp
 * request for the secusers or duty_managers resources and runs it through a new WorkforceApi
 * created for that call. The returned DTO or DTO list is then mapped. No request state is shared
 * between methods, so calls can be made in any order.
 */
using System;
using System.Collections.Generic;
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
    public class SecurityUserRESTManager : ISecurityUserManager
    {
        #region ISecurityUserManager Members

        public bool IsSupportLoginEnabled { get; set; }

        public IEnumerable<SecurityUser> RetrieveNotificationList(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public void SetUserNotificationAreas(Guid userId, IEnumerable<Area> list)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Area> RetrieveUserNotificationAreas(Guid userId)
        {
            throw new NotImplementedException();
        }

        public bool HasApprovedLeaveRequests(Guid securityUserId)
        {
            throw new NotImplementedException();
        }

        public void ResetEmployeeLink(Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public void LinkToEmployee(Guid securityUserId, Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public void AddUserDepartment(Guid id, Guid departmentId)
        {
            throw new NotImplementedException();
        }

        public void Create(SecurityUser user)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid id)
        {
            throw new NotImplementedException();
        }

        public void RemoveUserDepartment(Guid id, Guid departmentId)
        {
            throw new NotImplementedException();
        }

        public void RemoveUserDepartments(Guid id)
        {
            throw new NotImplementedException();
        }

        public SecurityUser Retrieve(string userName, string password)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks up a single security user by id.
        /// </summary>
        public SecurityUser Retrieve(Guid id)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "secusers/{userId}";
            request.AddParameter("userId", id, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            SecurityUserDTO response = restClient.Execute<SecurityUserDTO>(request);
            // A DTO whose Id equals Guid.Empty counts as not found. The method returns null
            // instead of mapping it, so callers must check for null.
            if (response.Id == Guid.Empty)
                return null;

            return AutoMapper.Mapper.Map<SecurityUser>(response);
        }

        public SecurityUser RetrieveByPointOfSaleId(Guid id)
        {
            throw new NotImplementedException();
        }

        public SecurityUser RetrieveByPointOfSaleUserId(int userId)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId, bool showAll)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns only the ids of the employees this user can report on. The server returns
        /// employee DTOs, which are mapped to Employee objects and then reduced to their Id values
        /// in the order received.
        /// </summary>
        public IEnumerable<Guid> RetrieveReportUsers(Guid securityUserId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "secusers/{userId}/reportable_employees";
            request.AddParameter("userId", securityUserId, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            List<EmployeeDTO> response = restClient.Execute<List<EmployeeDTO>>(request);
            // Mapping to Employee first means each id is read from the mapped object rather than
            // from the DTO.
            IEnumerable<Employee> users = AutoMapper.Mapper.Map<IEnumerable<Employee>>(response);
            List<Guid> guidList = new List<Guid>();
            foreach (Employee employee in users)
            {
                guidList.Add(employee.Id);
            }
            return guidList;
        }

        /// <summary>
        /// Returns the security users the server lists as duty managers for the given employee. The
        /// id goes in the URL path, not in a query value.
        /// </summary>
        public IEnumerable<SecurityUser> RetrieveDutyManagers(Guid employeeId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "duty_managers/{employeeId}";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            List<SecurityUserDTO> response = restClient.Execute<List<SecurityUserDTO>>(request);

            return AutoMapper.Mapper.Map<IEnumerable<SecurityUser>>(response);
        }

        public IEnumerable<Guid> RetrieveUserDepartments(Guid siteId, Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Guid> RetrieveUserDepartments(Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public void Update(Guid id, SecurityUser user)
        {
            throw new NotImplementedException();
        }

        public void Update(Guid id, string newPassword)
        {
            throw new NotImplementedException();
        }

        public bool Exists(string userName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Asks for the whole secusers collection with no filter or query values, so the result
        /// holds every user the server returns.
        /// </summary>
        public IEnumerable<SecurityUser> RetrieveList()
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "secusers";
            WorkforceApi restClient = new WorkforceApi();
            List<SecurityUserDTO> response = restClient.Execute<List<SecurityUserDTO>>(request);

            return AutoMapper.Mapper.Map<IEnumerable<SecurityUser>>(response);
        }

        public IEnumerable<SecurityUser> RetrieveList(System.Guid employeeId)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Guid> RetrieveLinkedEmployeeIds()
        {
            throw new NotImplementedException();
        }

        public SecurityUser RetrieveFromPayrollNumber(string payrollNumber, int applicationId)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

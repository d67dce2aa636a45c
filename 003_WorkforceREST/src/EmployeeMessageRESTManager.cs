/*
 * Implements IEmployeeMessageManager over the Workforce REST API. It builds RestSharp requests,
 * runs them through WorkforceApi and converts between DTOs and core types with AutoMapper.
 * Recipient lookup and saving, the per-employee full and unread list reads, and
 * EmployeeHasUnreadMessages reach the service; the other members throw NotSupportedException.
 * EmployeeHasUnreadMessages is built on RetrieveUnreadMessageList, so it fetches the whole unread
 * list. Both list reads use the same employee messages resource and differ in the search query
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AutoMapper;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.REST.DTO;
using RestSharp;

namespace Workforce.REST
{
    public class EmployeeMessageRESTManager : IEmployeeMessageManager
    {
        /// <summary>
        /// The arguments come in the order messageId, then employeeId, while the URL puts the
        /// employee first; the named segments keep the two Guids apart.
        /// </summary>
        public EmployeeMessageRecipient RetrieveRecipientRecord(Guid messageId, Guid employeeId)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "employees/{employeeId}/messages/{messageId}/recipient";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("messageId", messageId, ParameterType.UrlSegment);

            var api = new WorkforceApi();
            var dto = api.Execute<EmployeeMessageRecipientDTO>(request);
            return Mapper.Map<EmployeeMessageRecipient>(dto);
        }

        public IEnumerable<EmployeeMessageRecipient> RetrieveRecipients(Guid messageId)
        {
            throw new NotSupportedException();
        }

        public void DeleteMessage(EmployeeMessage message)
        {
            throw new NotSupportedException();
        }

        public bool EmployeeHasUnreadMessages(Guid employeeId, Guid groupId)
        {
            // Any() is true once the mapped unread collection has at least one element, and an
            // empty list gives false.
            return RetrieveUnreadMessageList(employeeId, groupId).Any();
        }

        public EmployeeMessage RetrieveMessage(Guid messageId)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeMessage> RetrieveMessageList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeMessage> RetrieveMessageList(Guid employeeId, Guid groupId)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // Same resource as RetrieveUnreadMessageList: search=all here versus search=unread
            // there selects the set. For example, employee E and group G produce a request like
            // employees/E/messages?search=all&groupId=G.
            request.Resource = "employees/{employeeId}/messages";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("search", "all", ParameterType.QueryString);
            request.AddParameter("groupId", groupId, ParameterType.QueryString);

            var api = new WorkforceApi();
            var dtoList = api.Execute<List<EmployeeMessageDTO>>(request);
            return Mapper.Map<Collection<EmployeeMessage>>(dtoList);
        }

        public Collection<EmployeeMessage> RetrieveMessageListWithoutIgnored(Guid employeeId, Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void RetrieveMessageRecipientList(EmployeeMessage message)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeMessage> RetrieveUnreadMessageList(Guid employeeId, Guid groupId)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "employees/{employeeId}/messages";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("search", "unread", ParameterType.QueryString);
            request.AddParameter("groupId", groupId, ParameterType.QueryString);

            var api = new WorkforceApi();
            var dtoList = api.Execute<List<EmployeeMessageDTO>>(request);
            return Mapper.Map<Collection<EmployeeMessage>>(dtoList);
        }

        public void SaveMessage(EmployeeMessage message)
        {
            throw new NotSupportedException();
        }

        public void SaveRecipient(EmployeeMessage message, EmployeeMessageRecipient recipient)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Method = Method.PUT;
            request.Resource = "employees/{employeeId}/messages/{id}/recipient";
            // The recipient's Id fills the employeeId segment, so the URL matches the one
            // RetrieveRecipientRecord reads only when that Id is the employee's Guid.
            request.AddParameter("employeeId", recipient.Id, ParameterType.UrlSegment);
            request.AddParameter("id", message.Id, ParameterType.UrlSegment);
            var api = new WorkforceApi();

            // The recipient is mapped to EmployeeMessageRecipientDTO before serialization, so the
            // JSON body has the DTO's shape, not the core type's.
            request.AddBody(Mapper.Map<EmployeeMessageRecipientDTO>(recipient));
            api.Execute(request);
        }

        public void RetractMessage(SecurityUser user, EmployeeMessage message)
        {
            throw new NotSupportedException();
        }
    }
}

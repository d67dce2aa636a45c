/*
 * Sends an employee's fingerprint enrolments to the Workforce REST service and reads them back,
 * mapping between the core Fingerprint type and FingerprintDTO with the static AutoMapper Mapper.
 * Each working method builds a JSON RestRequest under employees/{employeeId} and runs it through a
 * new WorkforceApi, sharing no state with the others. The rest throw NotSupportedException.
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
    public class FingerprintRESTManager: IFingerprintManager
    {
        /// <summary>
        /// Stores one finger with a PUT whose path holds finger.FingerId and whose JSON body is the
        /// mapped DTO; finger must not be null, because its FingerId is read first.
        /// </summary>
        public void Create(Guid employeeId, Fingerprint finger)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json, Method = Method.PUT };
            request.Resource = "employees/{employeeId}/fingerprints/{fingerId}";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("fingerId", finger.FingerId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            // The body only has to be attached before Execute; creating the WorkforceApi first
            // does not affect the request.
            request.AddBody(Mapper.Map<FingerprintDTO>(finger));
            api.Execute(request);
        }

        public void Delete(Guid employeeId, int fingerId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json, Method = Method.DELETE };
            request.Resource = "employees/{employeeId}/fingerprints/{fingerId}";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("fingerId", fingerId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            api.Execute(request);
        }

        /// <summary>
        /// Returns the Mask field of the enrolment response directly. There is no null check, so a
        /// null response makes this throw NullReferenceException instead of returning a value.
        /// </summary>
        public int RetrieveEnrolledFingerMask(Guid employeeId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/{employeeId}/enrolled_fingerprints";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<FingerprintEnrollmentDTO>(request);
            return result.Mask;
        }

        public Collection<Fingerprint> RetrieveFingerprints(Guid employeeId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "employees/{employeeId}/fingerprints";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<FingerprintDTO>>(request);
            return Mapper.Map<Collection<Fingerprint>>(result);
        }

        /// <summary>
        /// The employee-wide Delete and both Retrieve overloads throw; the two-argument Delete is
        /// the removal that reaches the service.
        /// </summary>
        public void Delete(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public Fingerprint Retrieve(Guid employeeId, int fingerId)
        {
            throw new NotSupportedException();
        }

        public Fingerprint Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }
    }
}

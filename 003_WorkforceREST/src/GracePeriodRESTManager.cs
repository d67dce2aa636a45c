/*
 * Reads grace periods from the grace_periods resource of the Workforce REST service and maps them
 * to the core GracePeriod type with the static AutoMapper Mapper. Both reads send a JSON GET
 * through a new WorkforceApi; every other member throws NotSupportedException.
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
    public class GracePeriodRESTManager: IGracePeriodManager
    {
        /// <summary>
        /// The Guid is sent as the referenceNumber query value, and the single DTO result goes to
        /// the mapper with no null check.
        /// </summary>
        public GracePeriod RetrieveByReference(Guid referenceId)
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "grace_periods";
            request.AddParameter("referenceNumber", referenceId, ParameterType.QueryString);
            WorkforceApi api = new WorkforceApi();
            GracePeriodDTO result = api.Execute<GracePeriodDTO>(request);
            return Mapper.Map<GracePeriod>(result);
        }

        /// <summary>
        /// Same resource with no query value; the response is read as a list and mapped to a
        /// Collection.
        /// </summary>
        public Collection<GracePeriod> RetrieveList()
        {
            RestRequest request = new RestRequest { RequestFormat = DataFormat.Json };
            request.Resource = "grace_periods";
            WorkforceApi api = new WorkforceApi();
            var result = api.Execute<List<GracePeriodDTO>>(request);
            return Mapper.Map<Collection<GracePeriod>>(result);
        }

        /// <summary>
        /// Creating, deleting, updating, linking and id lookup all throw, so only the two reads
        /// above reach the service.
        /// </summary>
        public void Create(GracePeriod gracePeriod)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid referenceId, GracePeriodReferenceCode referenceCode)
        {
            throw new NotSupportedException();
        }

        public GracePeriod Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, GracePeriod gracePeriod)
        {
            throw new NotSupportedException();
        }

        public void LinkGracePeriod(GracePeriod gracePeriod)
        {
            throw new NotSupportedException();
        }
    }
}

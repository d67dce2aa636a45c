/*
 * Fetches a kiosk's proxy settings from the web API and maps the returned DTO to the core Proxy
 * type through AutoMapper. Only Retrieve issues a request, building it with a new WorkforceApi for
 * each call and keeping no state.
 */
using System;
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
    public class ProxyRESTManager : IProxyManager
    {
        #region IProxyManager Members

        public void Create(Proxy proxy)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid kioskId)
        {
            throw new NotImplementedException();
        }

        public Proxy Retrieve(Guid kioskId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "kiosks/{KioskId}/proxy";
            request.AddParameter("KioskId", kioskId, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            ProxyDTO response = restClient.Execute<ProxyDTO>(request);
            // A null DTO from Execute is passed back as null rather than handed to the mapper, so
            // callers must check for a missing proxy.
            if (response == null)
                return null;

            return AutoMapper.Mapper.Map<Proxy>(response);
        }

        public bool Update(Guid kioskId, Proxy proxy)
        {
            throw new NotImplementedException();
        }

        public void Save(Guid kioskId, Proxy proxy)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}

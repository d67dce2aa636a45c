/*
 * Reads a kiosk's UareU device record from the Workforce REST server. It fetches a UareUDTO
 * through WorkforceApi.Execute<T> and maps it to the core UareU type with AutoMapper, passing a
 * null result through as null.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RestSharp;
using Workforce.REST.DTO;
using AutoMapper;

namespace Workforce.REST
{
    public class UareURESTManager : IUareuManager
    {
        #region IUareuManager Members

        public void Create(Workforce.LorlaTor.Core.UareU device)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid id)
        {
            throw new NotImplementedException();
        }

        public void DeleteKioskUareU(Guid kioskId)
        {
            throw new NotImplementedException();
        }

        public Workforce.LorlaTor.Core.UareU RetrieveKioskUareU(Guid kioskId)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "kiosks/{KioskId}/uareu";
            // The parameter name must match the {KioskId} placeholder exactly, capital K included,
            // for RestSharp to substitute the value.
            request.AddParameter("KioskId", kioskId, ParameterType.UrlSegment);
            var client = new WorkforceApi();
            var uareu = client.Execute<UareUDTO>(request);
            if (uareu == null)
            {
                return null;
            }
            return Mapper.Map<UareU>(uareu);
        }

        public Workforce.LorlaTor.Core.UareU Retrieve(Guid id)
        {
            throw new NotImplementedException();
        }

        public void Update(Guid id, Workforce.LorlaTor.Core.UareU device)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

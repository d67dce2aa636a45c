/*
 * Reads day types from the Workforce REST service on behalf of IDayTypeManager. Each read builds a
 * JSON RestSharp request, executes it with a new WorkforceApi, and maps the DayTypeDTO results to
 * core DayType objects with AutoMapper. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using System.Collections.ObjectModel;
using RestSharp;
using Workforce.REST.DTO;
using AutoMapper;

namespace Workforce.REST
{
    public class DayTypeRESTManager : IDayTypeManager
    {
        /// <summary>
        /// Gets a single day type from day_types/{id}, filling the placeholder with the integer id,
        /// and maps the DTO straight to DayType.
        /// </summary>
        public DayType Retrieve(int id)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;            
            request.Resource = "day_types/{id}";
            request.AddParameter("id", id, ParameterType.UrlSegment);

            WorkforceApi api = new WorkforceApi();
            DayTypeDTO dayType = api.Execute<DayTypeDTO>(request);

            return Mapper.Map<DayType>(dayType);
        }

        public Collection<DayType> RetrieveList()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Serves the kiosk leave request list from the kiosks/{id}/day_types resource and maps the
        /// returned array into a Collection&lt;DayType&gt;. The guard at the top keeps every other
        /// list type out of this path.
        /// </summary>
        public Collection<DayType> RetrieveList(DayTypeListType listType)
        {
            if (listType != DayTypeListType.KioskLeaveRequest)
                throw new NotImplementedException();

            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "kiosks/{id}/day_types";
            request.AddParameter("id", Guid.Empty, ParameterType.UrlSegment);

            WorkforceApi api = new WorkforceApi();
            List<DayTypeDTO> list = api.Execute<List<DayTypeDTO>>(request);

            return Mapper.Map<Collection<DayType>>(list);
        }

        public void Update(int id, DayType dayType)
        {
            throw new NotImplementedException();
        }

        public Collection<DayType> RetrieveActiveList()
        {
            throw new NotImplementedException();
        }

        public Collection<DayType> RetrieveActiveList(DayTypeListType listType)
        {
            throw new NotImplementedException();
        }

        public void Create(DayType dayType)
        {
            throw new NotImplementedException();
        }
    }
}

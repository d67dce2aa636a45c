/*
 * Reads break-time setups from the Workforce REST service on behalf of IBreakTimeSetupManager.
 * Each read builds a RestSharp request with a JSON format, runs it through a new WorkforceApi
 * instance, and maps the returned DTOs to core BreakTimeSetup objects with AutoMapper's static
 * Mapper. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.REST.DTO;
using AutoMapper;
using RestSharp;

namespace Workforce.REST
{
    public class BreakTimeSetupRESTManager : IBreakTimeSetupManager
    {
        public void Persist(BreakTimeSetup setup)
        {
            throw new NotImplementedException();
        }

        public void Remove(Guid id)
        {
            throw new NotImplementedException();
        }

        public BreakTimeSetup Retrieve(Guid id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets every setup from the break_time_setup resource as a JSON array, then maps the list
        /// to core setups in one AutoMapper call, detail rows included.
        /// </summary>
        public IEnumerable<BreakTimeSetup> RetrieveList()
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;            
            request.Resource = "break_time_setup";
            
            WorkforceApi api = new WorkforceApi();
            List<BreakTimeSetupDTO> list = api.Execute<List<BreakTimeSetupDTO>>(request);
            return Mapper.Map<IEnumerable<BreakTimeSetup>>(list);
        }

        public BreakTimeSetup RetrieveBreakTimeSetup(Guid employeeId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // The {employeeId} placeholder is filled by the UrlSegment parameter below, so the two
            // names must match exactly.
            request.Resource = "employees/{employeeId}/break_time_setup";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);

            WorkforceApi api = new WorkforceApi();
            BreakTimeSetupDTO breakTimeSetUp = api.Execute<BreakTimeSetupDTO>(request);
            // A null reply yields null instead of a mapped object, so callers must handle null for
            // an employee with no setup returned.
            if (breakTimeSetUp == null)
                return null;

            return Mapper.Map<BreakTimeSetup>(breakTimeSetUp);
        }

        public int EmployeeTypeCount(Guid id)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Reads site targets from the web API for an employee, an area or a group, and maps the DTOs to
 * core SiteTarget objects through AutoMapper. Each querying method builds a RestSharp request with
 * the owner's id in the URL path and runs it through a new WorkforceApi created for that call.
 * RetrieveBestSiteTarget adds no logic of its own and just passes the area's id on to the area
 * lookup. No state is shared between calls.
 */
using System;
using System.Collections.ObjectModel;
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
    public class SiteTargetRESTManager : ISiteTargetReader
    {
        #region ISiteTargetReader Members

        /// <summary>
        /// Reads employee.Id, so employee must not be null. The employee's own endpoint returns a
        /// single target.
        /// </summary>
        public SiteTarget RetrieveSiteTargetForEmployee(Employee employee)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "employees/{EmployeeId}/sitetarget";
            request.AddParameter("EmployeeId", employee.Id, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            SiteTargetDTO response = restClient.Execute<SiteTargetDTO>(request);

            return AutoMapper.Mapper.Map<SiteTarget>(response);
        }

        /// <summary>
        /// Returns exactly what RetrieveSiteTargetForArea returns for area.Id, so the two calls
        /// give the same result. area must not be null.
        /// </summary>
        public SiteTarget RetrieveBestSiteTarget(Area area)
        {
            return RetrieveSiteTargetForArea(area.Id);
        }

        public SiteTarget RetrieveSiteTargetForArea(Guid areaId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource = "areas/{AreaId}/sitetarget";
            request.AddParameter("AreaId", areaId, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            SiteTargetDTO response = restClient.Execute<SiteTargetDTO>(request);

            return AutoMapper.Mapper.Map<SiteTarget>(response);
        }

        public Collection<SiteTarget> RetrieveSiteTargets()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Here the id names a group rather than a site. The server's list of targets for that
        /// group is mapped into a Collection.
        /// </summary>
        public Collection<SiteTarget> RetrieveList(System.Guid groupId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
                // set the endpoint uri
            request.Resource="groups/{id}/site_targets";
            request.AddParameter("id", groupId, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            System.Collections.Generic.List<SiteTargetDTO> response = restClient.Execute<System.Collections.Generic.List<SiteTargetDTO>>(request);

            return AutoMapper.Mapper.Map<Collection<SiteTarget>>(response);
        }

        public void Create(SiteTarget siteTarget)
        {
            throw new NotImplementedException();
        }

        public void Update(Guid id, SiteTarget siteTarget)
        {
            throw new NotImplementedException();
        }

        public void UpdateHireachy(Guid siteId, SiteTarget siteTarget)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}

/*
 * Reads areas, sites, departments and group configuration from a Workforce REST API using
 * RestSharp, as an implementation of IAreaManager. Each working retrieval builds a RestRequest
 * from a resource template with URL segment parameters, sends it through a fresh WorkforceApi
 * client, and receives the deserialized DTOs. Area DTOs become domain Area objects through
 * AutoMapper's static Mapper, while configuration entries are copied pair by pair into a
 * BaseConfiguration. No state is carried between requests; the security user and the flag are only
 * held on the instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RENDALOR;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RestSharp;
using System.Runtime.Serialization.Json;
using Workforce.REST.DTO;
using AutoMapper;

namespace Workforce.REST
{
    public class AreaRESTManager : IAreaManager
    {
        SecurityUser mSecurityUser;

        public bool IsReadSiteTargetEnabled { get; set; }

        public void SetSecurityUser(SecurityUser securityUser)
        {
            mSecurityUser = securityUser;
        }

        public IEnumerable<Guid> PopulateChildren(Guid siteId, IEnumerable<Guid> input)
        {
            throw new NotImplementedException();
        }

        public decimal RevenueForDay(Guid siteId, Guid areaId, DateTime date, bool isEstimated)
        {
            throw new NotImplementedException();
        }

        public Area Lookup(int siteId, int locationNumber)
        {
            throw new NotImplementedException();
        }

        public Area Lookup(int siteId)
        {
            throw new NotImplementedException();
        }

        public void SetRevenueSite(Guid siteId, Guid revenueSiteId)
        {
            throw new NotImplementedException();
        }

        public void SetRevenueLocation(Guid id, Guid revenueLocationId)
        {
            throw new NotImplementedException();
        }

        public bool HasCompletedRosterInSite(Guid siteId)
        {
            throw new NotImplementedException();
        }

        public bool HasEmployeeAreas(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public bool HasCompletedRoster(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public bool Exists(Guid siteId, string areaName)
        {
            throw new NotImplementedException();
        }

        public void AddAreaEmployeeType(Guid areaId, EmployeeType employeeType)
        {
            throw new NotImplementedException();
        }

        public void RemoveAreaEmployeeType(Guid areaId, EmployeeType employeeType)
        {
            throw new NotImplementedException();
        }

        public void RemoveAreaEmployeeType(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public Collection<EmployeeType> RetrieveEmployeeTypes(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public Collection<RevenueStream> RetrieveAreaRevenueStreams(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public void AddAreaRevenueStream(Guid areaId, RevenueStream revenueStream)
        {
            throw new NotImplementedException();
        }

        public void RemoveAreaRevenueStream(Guid areaId, RevenueStream revenueStream)
        {
            throw new NotImplementedException();
        }

        public void RemoveAreaRevenueStream(Guid areaId)
        {
            throw new NotImplementedException();
        }

        public void Create(Area area)
        {
            throw new NotImplementedException();
        }

        public void CreateGroup(Area area)
        {
            throw new NotImplementedException();
        }


        public void Delete(Guid id)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid siteId, string name)
        {
            throw new NotImplementedException();
        }

        public void Delete(Area area)
        {
            throw new NotImplementedException();
        }

        public Area RetrieveSite(Guid id)
        {
            throw new NotImplementedException();
        }

        public Collection<Area> RetrieveHierachy(Guid groupId)
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Fetches the named configuration of a group as a list of key/value DTOs and builds a new
        /// BaseConfiguration from them; for example, a group Guid and the name "rostering" request
        /// groups/{that Guid}/configuration/rostering.
        /// </summary>
        public RENDALOR.Configuration.IConfiguration RetrieveConfiguration(Guid groupId, string name)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // The brace placeholders are filled by the UrlSegment parameters added next, so the
            // parameter names must match the placeholder names exactly.
            request.Resource = "groups/{groupId}/configuration/{name}";
            request.AddParameter("groupId", groupId, ParameterType.UrlSegment);
            request.AddParameter("name", name, ParameterType.UrlSegment);


            // Each call constructs its own WorkforceApi instead of reusing a client held in a
            // field.
            var client = new WorkforceApi();


            // Execute returns the deserialized list itself, which the loop below enumerates
            // directly.
            var response = client.Execute<List<ConfigKeyDTO>>(request);

            BaseConfiguration config = new BaseConfiguration();

            foreach (var item in response)
            {
                // Properties are added in the order the API returned them.
                config.AddProperty(item.Key, item.Value);
            }


            return config;
        }


        /// <summary>
        /// Fetches a single area by id from areas/{id} and maps the one AreaDTO onto a domain Area.
        /// </summary>
        public Area Retrieve(Guid id)
        {

            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "areas/{id}";
            request.AddParameter("id", id, ParameterType.UrlSegment);


            var client = new WorkforceApi();


            var response = client.Execute<AreaDTO>(request);

            
            // Because this uses AutoMapper's static API, a map from AreaDTO to Area must already
            // be registered in its configuration before this runs; AutoMapper throws when the map
            // is missing.
            return  Mapper.Map<Area>(response);
        }

        public Area Retrieve(Guid siteId, string name)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Lists the departments of a site from sites/{siteId}/departments, following the same
        /// request, deserialize and map steps as RetrieveAreaList with only the final path segment
        /// changed.
        /// </summary>
        public Collection<Area> RetrieveDepartments(Guid siteId)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "sites/{siteId}/departments";
            request.AddParameter("siteId", siteId, ParameterType.UrlSegment);


            var client = new WorkforceApi();

            var response = client.Execute<List<AreaDTO>>(request);

            // AutoMapper converts the list element by element using the AreaDTO-to-Area map and
            // returns the results in a new Collection<Area>, keeping the order of the response.
            return Mapper.Map<Collection<Area>>(response);
             
        }

        public Collection<Area> RetrieveActiveAreaList(Guid siteId)
        {
            throw new NotImplementedException();
        }

        public Collection<Area> RetrieveFilteredAreaList(Guid siteId, Predicate<Area> match)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists every area the API returns for a site under sites/{siteId}/areas, mapped to domain
        /// Area objects.
        /// </summary>
        public Collection<Area> RetrieveAreaList(Guid siteId)
        {

            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "sites/{siteId}/areas";
            request.AddParameter("siteId", siteId, ParameterType.UrlSegment);


            var client = new WorkforceApi();


            var response = client.Execute<List<AreaDTO>>(request);


            return Mapper.Map<Collection<Area>>(response);
             
        }

        public IEnumerable<Area> RetrieveAreaListFromParent(Guid parentId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists the sites of a group, which the API returns as AreaDTO records, so they map to
        /// Area just like areas and departments do.
        /// </summary>
        public Collection<Area> RetrieveSiteList(Guid groupId)
        {

            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "groups/{id}/sites";
            // The placeholder is named id, so the segment parameter must also be named "id" even
            // though the value passed is groupId.
            request.AddParameter("id", groupId, ParameterType.UrlSegment);


            var client = new WorkforceApi();


            var response = client.Execute<List<AreaDTO>>(request);


            return Mapper.Map<Collection<Area>>(response);
  
        }

        public Collection<Area> RetrieveGroupList()
        {
            throw new NotImplementedException();
        }

        public void Update(Guid id, Area area)
        {
            throw new NotImplementedException();
        }

        public int RetrieveSiteCount(Guid groupId)
        {
            throw new NotImplementedException();
        }

        public Collection<Area> RetrieveEmployeeAreas(Guid employeeId, Guid groupId)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Wraps the web API's kiosk, server version, server time and roster summary endpoints behind the
 * kiosk manager interface. Each working method builds a RestSharp request with a resource
 * template, fills its URL segments and query values, and runs it through a new WorkforceApi
 * created for that call. The JSON results come back as DTOs and are turned into core types through
 * AutoMapper's static Mapper, which must already hold maps for those DTO and core type pairs. No
 * state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RENDALOR.Configuration;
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
    public class KioskRESTManager : IKioskManager
    {
        public void Create(Kiosk kiosk)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid siteId, string name)
        {
            throw new NotImplementedException();
        }

        public void Delete(Guid id)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Returns the server's API version string. The transport error is checked first, so a
        /// failed connection throws instead of being read as a status code. After that the status
        /// decides the result: 200 gives the body, 404 gives "1.0", 403 throws, and any other
        /// status gives an empty string, which callers have to handle.
        /// </summary>
        public string RetrieveServerVersion()
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "api_version";
            WorkforceApi restClient = new WorkforceApi();
            IRestResponse response = restClient.Execute(request);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }
            // The body is a JSON string, so it arrives wrapped in double quotes. For example, a
            // body of "2.1" with its quotes becomes 2.1 once the '"' characters are passed to
            // StripChars.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Strip quotes before returning the string version
                return StringUtilities.StripChars(response.Content, new char[] { '"' });
            }
            // If we receive a 404, then we're talking to an old API (ie. version 1.0)
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return "1.0";
            }
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                throw new Exception("Username/Password not accepted.");
            }
            // Reached for any status other than 200, 404 and 403, such as 500, and also when no
            // status was set.
            return string.Empty;
        }

        /// <summary>
        /// Follows the same steps as RetrieveServerVersion, except that a 404 is not special here.
        /// Every status other than 200 and 403 returns DateTime.MinValue, so callers should treat
        /// that value as "no time available".
        /// </summary>
        public DateTime RetrieveServerUTCTime()
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "server_time_utc";
            WorkforceApi restClient = new WorkforceApi();
            IRestResponse response = restClient.Execute(request);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Deserialize the response
                RestSharp.Deserializers.JsonDeserializer deserializer = new RestSharp.Deserializers.JsonDeserializer();
                ServerTimeResponseDTO timeResponse = deserializer.Deserialize<ServerTimeResponseDTO>(response);
                // DateTime.Parse uses the current culture. It throws on a null or badly formatted
                // Time. If the string carries a zone marker or an offset, the value is converted
                // to local time, so the returned Kind depends on the server's format.
                return DateTime.Parse(timeResponse.Time);
            }
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                throw new Exception("Username/Password not accepted.");
            }
            return DateTime.MinValue;
        }


        /// <summary>
        /// The weekending date is sent as yyyy-MM-dd, so any time of day on it is dropped. The
        /// result is the server's list mapped one-to-one into RosterDetailSummary items.
        /// </summary>
        public IEnumerable<RosterDetailSummary> RetrieveRosterSummary(Guid employeeId, DateTime weekending, bool isScheduled)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "kiosks/{kioskId}/employees/{employeeId}/roster_summary";
            request.AddParameter("kioskId", Guid.Empty, ParameterType.UrlSegment);
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            request.AddParameter("weekending", weekending.ToString("yyyy-MM-dd"), ParameterType.QueryString);
            // RestSharp writes the bool through its string form, so the query carries True or
            // False.
            request.AddParameter("is_scheduled", isScheduled, ParameterType.QueryString);
            WorkforceApi restClient = new WorkforceApi();
            List<RosterDetailSummaryDTO> response = restClient.Execute<List<RosterDetailSummaryDTO>>(request);

            return AutoMapper.Mapper.Map<IEnumerable<RosterDetailSummary>>(response);
        }


        /// <summary>
        /// Each returned string is parsed with DateTime.Parse in server order. A single unparsable
        /// entry throws, and the dates already parsed are discarded with it.
        /// </summary>
        public IEnumerable<DateTime> RetrieveEmployeeRosterDates(Guid employeeId)
        {
            var rosterDates = new List<DateTime>();
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "kiosks/{kioskId}/employees/{employeeId}/roster_dates";
            request.AddParameter("kioskId", Guid.Empty, ParameterType.UrlSegment);
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            List<string> response = restClient.Execute<List<string>>(request);
            foreach (string data in response)
            {
                rosterDates.Add(DateTime.Parse(data));
            }
            return rosterDates;
        }


        public Kiosk Retrieve(Guid id)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "kiosks/{kioskId}";
            request.AddParameter("kioskId", id, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            KioskDTO response = restClient.Execute<KioskDTO>(request);

            return AutoMapper.Mapper.Map<Kiosk>(response);
        }


        /// <summary>
        /// The search=name query selects the name filter on the kiosks collection. Several kiosks
        /// can share a name, so the result is a sequence and may be empty.
        /// </summary>
        public IEnumerable<Kiosk> Retrieve(string name)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "kiosks";
            request.AddParameter("search", "name", ParameterType.QueryString);
            request.AddParameter("name", name, ParameterType.QueryString);
            WorkforceApi restClient = new WorkforceApi();
            List<KioskDTO> response = restClient.Execute<List<KioskDTO>>(request);

            return AutoMapper.Mapper.Map<IEnumerable<Kiosk>>(response);
        }


        public System.Collections.ObjectModel.Collection<Kiosk> RetrieveList(Guid siteId)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Uses the same kiosks collection as Retrieve(string), but with search=group to filter by
        /// group id. The result is mapped into a Collection rather than a lazy sequence.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Kiosk> RetrieveListByGroup(Guid groupId)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "kiosks";
            request.AddParameter("search", "group", ParameterType.QueryString);
            request.AddParameter("group", groupId, ParameterType.QueryString);
            WorkforceApi restClient = new WorkforceApi();
            List<KioskDTO> response = restClient.Execute<List<KioskDTO>>(request);

            return AutoMapper.Mapper.Map<Collection<Kiosk>>(response);
        }


        public void Update(Guid id, Kiosk kiosk)
        {
            throw new NotImplementedException();
        }


        public void DeleteKioskAreas(Guid kioskId)
        {
            throw new NotImplementedException();
        }

        public void DeleteKioskArea(Guid kioskId, Guid areaId)
        {
            throw new NotImplementedException();
        }

        public void AddKioskArea(Guid kioskId, Guid areaId)
        {
            throw new NotImplementedException();
        }

        public void ConfigureKiosk(IConfiguration config, string configurationName, Guid groupId)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Reads kiosk.Id, so kiosk must not be null. Each key/value pair returned by the server is
        /// added to a new BaseConfiguration in the order received. The result is returned as
        /// IConfiguration.
        /// </summary>
        public IConfiguration RetrieveKioskConfiguration(Kiosk kiosk)
        {
            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            // set the endpoint uri
            request.Resource = "kiosks/{KioskId}/configuration";
            request.AddParameter("KioskId", kiosk.Id, ParameterType.UrlSegment);
            WorkforceApi restClient = new WorkforceApi();
            List<ConfigKeyDTO> response = restClient.Execute<List<ConfigKeyDTO>>(request);
            BaseConfiguration config = new BaseConfiguration();
            foreach (ConfigKeyDTO key in response)
            {
                config.AddProperty(key.Key, key.Value);
            }
            return config;
        }
        public int KioskCount(Guid groupId)
        {
            throw new NotImplementedException();
        }
    }
}

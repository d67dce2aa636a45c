/*
 * Holds the connection settings for the Workforce REST server and sends requests to it. Host, port
 * and credentials live in static fields shared by every instance. Each Execute builds a new
 * RestClient from their current values, and the constructor runs the AutoMapper setup the manager
 * classes rely on before they map DTOs.
 */
using System;
using RestSharp;
using RestSharp.Deserializers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;

using AutoMapper;
using RENDALOR;
using RENDALOR.Configuration.JsonNetConfiguration;

namespace Workforce.REST
{
    public class WorkforceApi
    {
        /// <summary>
        /// These settings are process-wide; set them before issuing requests, since each call reads
        /// them afresh.
        /// </summary>
        public static string Version = "1.0";
        public static int PortNumber = 8731;
        public static string HostName = "127.0.0.1";
        public static string Username = string.Empty;
        public static string Password = string.Empty;

        /// <summary>
        /// Configures AutoMapper on every construction, and the manager classes construct one per
        /// request, so this runs on each call.
        /// </summary>
        public WorkforceApi()
        {
            AutoMapperConfigurator.Configure();
        }

        private string GetBaseUrl()
        {
            return string.Format("https://{0}:{1}", HostName, PortNumber);
        }

        public IRestResponse Execute(RestRequest request)
        {
            var client = new RestClient();
            // Credentials are sent as plain request headers named username and password on every
            // request.
            client.AddDefaultHeader("username", Username);
            client.AddDefaultHeader("password", Password);
            client.BaseUrl = new Uri(GetBaseUrl());
            // Existing handlers are cleared so that only the JsonDeserializer handles
            // application/json content.
            client.ClearHandlers();
            client.AddHandler("application/json",new JsonDeserializer());
            return client.Execute(request); 

        }

        public T Execute<T>(RestRequest request) where T : new()
        {
            var client = new RestClient();

            client.AddDefaultHeader("username", Username);
            client.AddDefaultHeader("password", Password);
            client.BaseUrl = new Uri(GetBaseUrl());
            client.ClearHandlers();
            client.AddHandler("application/json", new JsonDeserializer());
            var response = client.Execute(request);
            // Checks run in order: a 200 is deserialized, a transport error is rethrown, and a 500
            // becomes an Exception carrying the response body. Any other status, such as 404 or
            // 401, falls through to default(T), which is null for class types.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Extract content of response
                JsonDeserializer jsonDeserializer = new JsonDeserializer();
                var data = jsonDeserializer.Deserialize<T>(response);
                
                return data;
            }
            else if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }
            else if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                throw new Exception(response.Content);
            } 
            return default(T);

        }
    }
}

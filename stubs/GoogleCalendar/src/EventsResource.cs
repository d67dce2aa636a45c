/*
 * STAND-IN for EventsResource of the Google.Apis.Calendar.v3 package: get, insert, update and
 * delete of events kept as <folder>/<calendar id>/<event id>.json. Like the real service, a
 * missing event gives a GoogleApiException (404) and inserting an existing id one (409).
 * Each call returns a request that does its work on Execute().
 */
using System;
using System.IO;
using System.Net;
using Google.Apis.Calendar.v3.Data;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3
{
    public class EventsResource
    {
        private readonly string folder;

        public EventsResource(string folder)
        {
            this.folder = folder;
        }

        public Request<Event> Get(string calendarId, string eventId)
        {
            return new Request<Event>(() => Read(calendarId, eventId));
        }

        public Request<Event> Insert(Event body, string calendarId)
        {
            return new Request<Event>(() =>
            {
                if (File.Exists(PathOf(calendarId, body.Id)))
                    throw Error(HttpStatusCode.Conflict, "The requested identifier already exists.");
                return Write(calendarId, body);
            });
        }

        public Request<Event> Update(Event body, string calendarId, string eventId)
        {
            return new Request<Event>(() =>
            {
                Read(calendarId, eventId);
                body.Id = eventId;
                return Write(calendarId, body);
            });
        }

        public Request<string> Delete(string calendarId, string eventId)
        {
            return new Request<string>(() =>
            {
                Read(calendarId, eventId);
                File.Delete(PathOf(calendarId, eventId));
                return string.Empty;
            });
        }

        private string PathOf(string calendarId, string eventId)
        {
            return Path.Combine(folder, calendarId, eventId + ".json");
        }

        private Event Read(string calendarId, string eventId)
        {
            string path = PathOf(calendarId, eventId);
            if (!File.Exists(path))
                throw Error(HttpStatusCode.NotFound, "Not Found");
            return JsonConvert.DeserializeObject<Event>(File.ReadAllText(path),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        private Event Write(string calendarId, Event body)
        {
            Directory.CreateDirectory(Path.Combine(folder, calendarId));
            File.WriteAllText(PathOf(calendarId, body.Id), JsonConvert.SerializeObject(body, Formatting.Indented,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            return body;
        }

        private static GoogleApiException Error(HttpStatusCode status, string message)
        {
            return new GoogleApiException("calendar", message) { HttpStatusCode = status };
        }

        public class Request<TResponse>
        {
            private readonly Func<TResponse> execute;

            public Request(Func<TResponse> execute)
            {
                this.execute = execute;
            }

            public TResponse Execute()
            {
                return execute();
            }
        }
    }
}

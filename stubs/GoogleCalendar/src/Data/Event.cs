/*
 * STAND-IN for Event of the Google.Apis.Calendar.v3 package: the fields Workforce.Google sets,
 * under Google's JSON names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    public class Event
    {
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        [JsonProperty("summary")]
        public virtual string Summary { get; set; }

        [JsonProperty("start")]
        public virtual EventDateTime Start { get; set; }

        [JsonProperty("end")]
        public virtual EventDateTime End { get; set; }

        [JsonProperty("attendees")]
        public virtual IList<EventAttendee> Attendees { get; set; }
    }
}

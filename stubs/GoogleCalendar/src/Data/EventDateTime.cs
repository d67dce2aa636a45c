/*
 * STAND-IN for EventDateTime of the Google.Apis.Calendar.v3 package: a whole day (Date,
 * yyyy-MM-dd) or a moment (DateTime).
 */
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    public class EventDateTime
    {
        [JsonProperty("date")]
        public virtual string Date { get; set; }

        [JsonProperty("dateTime")]
        public virtual System.DateTime? DateTime { get; set; }
    }
}

/*
 * STAND-IN for EventAttendee of the Google.Apis.Calendar.v3 package.
 */
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    public class EventAttendee
    {
        [JsonProperty("email")]
        public virtual string Email { get; set; }

        [JsonProperty("displayName")]
        public virtual string DisplayName { get; set; }
    }
}

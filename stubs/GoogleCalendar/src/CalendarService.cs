/*
 * STAND-IN for CalendarService of the Google.Apis.Calendar.v3 package, which is not served here.
 * It never reaches Google: the credential in the initializer is kept unused, and the calendars'
 * events are JSON files (Google's field names) under the folder that the environment variable
 * GOOGLE_CALENDAR_DIR names (default: google-calendar in the temp folder), one sub-folder per
 * calendar id, one <event id>.json per event. Only the members Workforce.Google calls are here.
 */
using System;
using System.IO;
using Google.Apis.Services;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService
    {
        public const string FolderVariable = "GOOGLE_CALENDAR_DIR";

        public CalendarService(BaseClientService.Initializer initializer)
        {
            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "google-calendar");
            Events = new EventsResource(folder);
        }

        public EventsResource Events { get; private set; }

        public class Scope
        {
            public static string Calendar = "https://www.googleapis.com/auth/calendar";
        }
    }
}

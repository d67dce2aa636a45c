using System;
using System.IO;
using Newtonsoft.Json.Linq;
using RENDALOR.Configuration;
using Workforce.Google;
using Workforce.LorlaTor.Core;
using Xunit;

namespace Google.Tests
{
    // Leave goes to the Google Calendar stand-in (stubs/GoogleCalendar), which keeps each event as
    // <GOOGLE_CALENDAR_DIR>/<calendar id>/<event id>.json; service.p12 is a throwaway self-signed key.
    public class CalendarHelperTests : IDisposable
    {
        private const string CalendarId = "leave@group.calendar.google.com";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "google-tests-" + Guid.NewGuid().ToString("N"));
        private readonly SecurityUser user = new SecurityUser { Email = "manager@example.com" };

        public CalendarHelperTests()
        {
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_DIR", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_DIR", null);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private static IConfiguration Settings(bool enabled)
        {
            var configuration = new BaseConfiguration();
            configuration.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiEnabled, enabled);
            configuration.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiSenderEmail, "calendar@example.com");
            configuration.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiServiceEmail, "workforce@tests.iam.gserviceaccount.com");
            configuration.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiServiceKey, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.p12"));
            configuration.AddProperty(SiteSettingConfigSwitches.GoogleCalendarId, CalendarId);
            return configuration;
        }

        private static CalendarEmployee AnnualLeave()
        {
            var day = new CalendarEmployee();
            day.Id = Guid.NewGuid();
            day.CalendarDate = new DateTime(2024, 5, 6);
            day.Employee = new SimpleEmployee { Id = Guid.NewGuid(), FirstName = "Anna", LastName = "Smith", Email = "anna.smith@example.com" };
            day.NotAvailable.IsFullDay = true;
            day.NotAvailable.DayType = new DayType(1, "Annual Leave") { IsLeave = true };
            return day;
        }

        private string EventFile(CalendarEmployee day)
        {
            return Path.Combine(folder, CalendarId, day.Id.ToString("N") + ".json");
        }

        [Fact]
        public void FullDayLeaveSentCreatesTheEvent()
        {
            var day = AnnualLeave();

            CalendarHelper.SendCalendar(Settings(true), user, day, 1);

            var saved = JObject.Parse(File.ReadAllText(EventFile(day)));
            Assert.Equal(day.Id.ToString("N"), (string)saved["id"]);
            Assert.Equal("2024-05-06", (string)saved["start"]["date"]);
            Assert.Equal("2024-05-07", (string)saved["end"]["date"]);
            Assert.Equal("Smith, Anna Annual Leave", (string)saved["summary"]);
            Assert.Equal("anna.smith@example.com", (string)saved["attendees"][0]["email"]);
            Assert.Equal("Smith, Anna", (string)saved["attendees"][0]["displayName"]);
        }

        [Fact]
        public void LeaveSentAgainUpdatesTheEvent()
        {
            var day = AnnualLeave();
            CalendarHelper.SendCalendar(Settings(true), user, day, 1);

            day.NotAvailable.IsFullDay = false;
            day.NotAvailable.StartTime = 900;
            day.NotAvailable.EndTime = 1330;
            day.NotAvailable.DayType = new DayType(2, "Sick Leave") { IsLeave = true };
            CalendarHelper.SendCalendar(Settings(true), user, day, 1);

            Assert.Single(Directory.GetFiles(Path.Combine(folder, CalendarId)));
            var saved = JObject.Parse(File.ReadAllText(EventFile(day)));
            Assert.Equal("Smith, Anna Sick Leave", (string)saved["summary"]);
            Assert.Equal(new DateTime(2024, 5, 6, 9, 0, 0), (DateTime)saved["start"]["dateTime"]);
            Assert.Equal(new DateTime(2024, 5, 6, 13, 30, 0), (DateTime)saved["end"]["dateTime"]);
            Assert.Null(saved["start"]["date"]);
        }

        [Fact]
        public void NonLeaveDayTypeRemovesTheEvent()
        {
            var day = AnnualLeave();
            CalendarHelper.SendCalendar(Settings(true), user, day, 1);
            Assert.True(File.Exists(EventFile(day)));

            day.NotAvailable.DayType = new DayType(3, "Unavailable") { IsLeave = false };
            CalendarHelper.SendCalendar(Settings(true), user, day, 1);

            Assert.False(File.Exists(EventFile(day)));
        }

        [Fact]
        public void NothingIsWrittenWhenTheCalendarIsOff()
        {
            CalendarHelper.SendCalendar(Settings(false), user, AnnualLeave(), 1);

            Assert.False(Directory.Exists(folder));
        }
    }
}

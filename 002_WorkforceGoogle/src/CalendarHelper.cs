/*
 * Pushes employee leave entries to a shared Google Calendar and takes them off again. Both public
 * methods read the same configuration switches. They do nothing unless the API is enabled and a
 * sender email is set, and then build a service-account client that acts as that sender. Each
 * entry maps to one event whose id comes from the CalendarEmployee id, so SendCalendar can
 * overwrite an earlier event and RemoveCalendar can delete it without storing any Google-side id.
 * SendCalendar hands non-leave entries to RemoveCalendar.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Apis.Calendar.v3;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;

namespace Workforce.Google
{
    public static class CalendarHelper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(CalendarHelper));

        /// <summary>
        /// Deletes the event for this entry. The user appears only in the log line, which is
        /// written even when the integration is off.
        /// </summary>
        public static void RemoveCalendar(IConfiguration configuration, SecurityUser user, CalendarEmployee calendar)
        {
            log.DebugFormat("Sending Calendar Removal Request for email {0} and calendar {1}", user.Email, calendar.Id);

            var sender_email = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarApiSenderEmail, string.Empty);

            if (configuration.GetBoolean(SiteSettingConfigSwitches.GoogleCalendarApiEnabled) && !string.IsNullOrEmpty(sender_email))
            {
                var serviceEmail = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarApiServiceEmail);
                var serviceKey = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarApiServiceKey);
                var calendarId = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarId);

                // The service key setting is opened as a certificate file with a fixed password,
                // and the credential takes its key from that certificate.
                var certificate = new X509Certificate2(serviceKey, "notasecret", X509KeyStorageFlags.Exportable);
                // Setting User makes the service account act for the sender email, with read-write
                // calendar scope.
                var credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(serviceEmail)
                {
                    Scopes = new[] { CalendarService.Scope.Calendar },
                    User = sender_email
                }.FromCertificate(certificate));

                CalendarService calendartService = new CalendarService(new global::Google.Apis.Services.BaseClientService.Initializer
                    {
                        HttpClientInitializer = credential,
                        ApplicationName = "Workforce Management"
                    });

                // Any failure, such as the event not existing, is swallowed, so removal never
                // throws to the caller.
                try
                {
                    // This uses the same id form as SendCalendar: the Guid as 32 lowercase hex
                    // digits without hyphens.
                    var eventDelete = calendartService.Events.Delete(calendarId, calendar.Id.ToString("N").ToLower());
                    eventDelete.Execute();
                }
                catch { }
            }
        }

        public static void SendCalendar(IConfiguration configuration, SecurityUser user, CalendarEmployee calendar, int days)
        {
            log.DebugFormat("Sending Calendar Addition Request for email {0} and calendar {1}", user.Email, calendar.Id);

            // Only Create Events for Leave Types
            if (!calendar.NotAvailable.DayType.IsLeave)
            {
                RemoveCalendar(configuration, user, calendar);
                return;
            }

            var sender_email = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarApiSenderEmail, string.Empty);

            if (configuration.GetBoolean(SiteSettingConfigSwitches.GoogleCalendarApiEnabled) && !string.IsNullOrEmpty(sender_email))
            {
                var serviceEmail = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarApiServiceEmail);
                var serviceKey = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarApiServiceKey);
                var calendarId = configuration.GetString(SiteSettingConfigSwitches.GoogleCalendarId);

                var certificate = new X509Certificate2(serviceKey, "notasecret", X509KeyStorageFlags.Exportable);
                var credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(serviceEmail)
                {
                    Scopes = new[] { CalendarService.Scope.Calendar },
                    User = sender_email
                }.FromCertificate(certificate));

                CalendarService calendartService = new CalendarService(new global::Google.Apis.Services.BaseClientService.Initializer
                    {
                        HttpClientInitializer = credential,
                        ApplicationName = "Workforce Management"
                    });


                // Both times fall on CalendarDate. The timed branch uses them as they are, while
                // the full-day branch keeps only the start date.
                var startDate = DateUtilities.EncodeTime(calendar.CalendarDate, calendar.NotAvailable.StartTime);
                var endDate = DateUtilities.EncodeTime(calendar.CalendarDate, calendar.NotAvailable.EndTime);

                var newEvent = new Event
                {
                    Id = calendar.Id.ToString("N").ToLower()
                };

                if (calendar.NotAvailable.IsFullDay)
                {
                    // Google treats an all-day end date as exclusive. Start day D with days = 3
                    // gives an end of D+3 and covers D, D+1 and D+2. With days = 0 the end equals
                    // the start.
                    newEvent.Start = new EventDateTime() { Date = startDate.ToString("yyyy-MM-dd") };
                    newEvent.End = new EventDateTime() { Date = startDate.AddDays(days).ToString("yyyy-MM-dd") };

                    newEvent.Summary = calendar.Employee + " " + calendar.NotAvailable.DayType.Description;
                }
                else
                {
                    // Timed events stay within CalendarDate, and days is ignored.
                    newEvent.Start = new EventDateTime() { DateTime = startDate };
                    newEvent.End = new EventDateTime() { DateTime = endDate };

                    newEvent.Summary = calendar.Employee + " " + calendar.NotAvailable.DayType.Description;
                }

                // Only an employee with an email is added as an attendee.
                if (!string.IsNullOrEmpty(calendar.Employee.Email))
                {
                    newEvent.Attendees = new List<EventAttendee>
                    {
                        new EventAttendee()
                        {
                            Email = calendar.Employee.Email,
                            DisplayName = calendar.Employee.ToString()
                        }
                    };
                }

                // Get serves as an existence check. If it succeeds, Update replaces the whole
                // event. If either call raises a GoogleApiException, the event is inserted with
                // its fixed id. Other exception types reach the caller.
                try
                {
                    var eventGet = calendartService.Events.Get(calendarId, newEvent.Id);
                    var eventGetResult = eventGet.Execute();

                    var eventUpdate = calendartService.Events.Update(newEvent, calendarId, newEvent.Id);
                    var eventResult = eventUpdate.Execute();
                }
                catch (global::Google.GoogleApiException)
                {
                    var eventRequest = calendartService.Events.Insert(newEvent, calendarId);
                    var eventResult = eventRequest.Execute();
                }
            }
        }
    }
}

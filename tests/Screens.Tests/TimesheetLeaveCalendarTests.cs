using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using WorkforceManagement.Views.TimeAttendanceRosterEditor;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The timesheet screen saves a shift on an employee's calendar leave day: with Google Calendar
    /// switched on in the settings the leave reaches the calendar (stubs/GoogleCalendar's folder).
    /// </summary>
    [Collection("Program")]
    public class TimesheetLeaveCalendarTests : IDisposable
    {
        private const string CalendarId = "leave@group.calendar.google.com";
        private static readonly DateTime Day = new DateTime(2024, 7, 9);

        private readonly ProgramFixture m_program;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "timesheet-calendar-" + Guid.NewGuid().ToString("N"));

        public TimesheetLeaveCalendarTests(ProgramFixture program)
        {
            m_program = program;
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_DIR", m_folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_DIR", null);
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        [Fact]
        public void AShiftSavedOnALeaveDaySendsTheLeaveToTheCalendar()
        {
            var site = new Area(Guid.NewGuid(), "Bay Hotel") { GroupId = m_program.GroupId };
            Guid areaId = Guid.NewGuid(), employeeId = Guid.NewGuid(), rosterId = Guid.NewGuid(), shiftId = Guid.NewGuid(), leaveId = Guid.NewGuid();
            int dayTypeId = new Random().Next(100000, 900000);
            Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType) VALUES (@p0, @p0, @p1, @p2, @p3)", site.Id, site.GroupId, site.Description, (int)AreaType.Site);
            Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType) VALUES (@p0, @p1, @p1, @p2, 'Bar', @p3)", areaId, site.Id, site.GroupId, (int)AreaType.Department);
            Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId) VALUES (@p0, @p1, 'Ben', 'Jones', @p2)", employeeId, site.GroupId, areaId);
            Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate, RosterStatusCodeId) VALUES (@p0, @p1, @p2, @p3, 2)", rosterId, areaId, Day.AddDays(-1), Day.AddDays(5));
            Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime, ActualStartTime, ActualEndTime)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p4, @p5)", shiftId, rosterId, employeeId, Day, Day.AddHours(9), Day.AddHours(17));
            Execute("INSERT INTO DayType (Id, Description, IsLeave, IsLeavePaid) VALUES (@p0, @p1, 1, 1)", dayTypeId, "Annual Leave " + dayTypeId);
            Execute("INSERT INTO CalendarEmployee (Id, EmployeeId, CalendarDate, DayTypeId, IsFullDay, Status) VALUES (@p0, @p1, @p2, @p3, 1, 1)", leaveId, employeeId, Day, dayTypeId);

            IConfiguration configuration = m_program.Container.Resolve<IConfiguration>();
            var settings = new Dictionary<string, object>
            {
                { SiteSettingConfigSwitches.GoogleCalendarApiEnabled, true },
                { SiteSettingConfigSwitches.GoogleCalendarApiSenderEmail, "calendar@example.com" },
                { SiteSettingConfigSwitches.GoogleCalendarApiServiceEmail, "workforce@tests.iam.gserviceaccount.com" },
                { SiteSettingConfigSwitches.GoogleCalendarApiServiceKey, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.p12") },
                { SiteSettingConfigSwitches.GoogleCalendarId, CalendarId }
            };
            foreach (var setting in settings)
                configuration.SetProperty(setting.Key, setting.Value);

            var shown = new List<RosterDetail>();
            TimeAttendanceRosterPresenter attached = null;
            m_program.Container.RegisterInstance<IBreakWarningsView>(TestViews.Quiet<IBreakWarningsView>().Object);
            m_program.Container.RegisterInstance<ITimeAttendanceRosterEditorView>(TestViews.Quiet<ITimeAttendanceRosterEditorView>()
                .On("AttachPresenter", a => { attached = (TimeAttendanceRosterPresenter)a[0]; return null; })
                .On("AddRosterDetail", a => { shown.Add((RosterDetail)a[0]); return null; })
                .On("Clear", a => { shown.Clear(); return null; })
                .On("Display", a =>
                {
                    RosterDetail shift = shown.Single(o => o.Id == shiftId);
                    attached.SetEndTime(shift, attached.ConvertToDateTime("1600"));
                    attached.Save();
                    return null;
                }).Object);
            try
            {
                using (var presenter = m_program.Container.Resolve<TimeAttendanceRosterPresenter>())
                {
                    presenter.Display(site, Day);
                }
            }
            finally
            {
                foreach (var setting in settings)
                    configuration.ClearProperty(setting.Key);
            }

            string eventFile = Path.Combine(m_folder, CalendarId, leaveId.ToString("N") + ".json");
            Assert.True(File.Exists(eventFile), eventFile);
            Assert.Contains("Annual Leave " + dayTypeId, File.ReadAllText(eventFile));
        }

        private static void Execute(string sql, params object[] values)
        {
            using (DbConnection connection = new BaseDBManager().GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        parameter.Value = values[i];
                        command.Parameters.Add(parameter);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}

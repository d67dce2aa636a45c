using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement.Views.TimeAttendanceRosterEditor;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The timesheet screen on a day of a site: a shift's actual start changed with a reason (the
    /// site audits changes), approved and saved with its audit; a shift whose times the checks
    /// refuse is not approved; the site's FaceID clock's records read in.
    /// </summary>
    [Collection("Program")]
    public class TimesheetScreenTests : IDisposable
    {
        private static readonly DateTime Day = new DateTime(2024, 6, 4);

        private readonly ProgramFixture m_program;
        private readonly Area m_site;
        private readonly Guid m_areaId = Guid.NewGuid();
        private readonly Guid m_rosterId = Guid.NewGuid();
        private readonly Guid m_employeeId = Guid.NewGuid();
        private readonly List<RosterDetail> m_shown = new List<RosterDetail>();
        private readonly List<string> m_warnings = new List<string>();
        private readonly string m_stateFile = Path.Combine(Path.GetTempPath(), "hwdev-" + Guid.NewGuid().ToString("N") + ".txt");

        public TimesheetScreenTests(ProgramFixture program)
        {
            m_program = program;
            m_site = new Area(Guid.NewGuid(), "Harbour Hotel") { GroupId = program.GroupId };
            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType) VALUES (@p0, @p0, @p1, @p2, @p3)",
                m_site.Id, m_site.GroupId, m_site.Description, (int)AreaType.Site);
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType) VALUES (@p0, @p1, @p1, @p2, 'Kitchen', @p3)",
                m_areaId, m_site.Id, m_site.GroupId, (int)AreaType.Department);
            Sql.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId) VALUES (@p0, @p1, 'Alice', 'Smith', @p2)",
                m_employeeId, m_site.GroupId, m_areaId);
            Sql.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate, RosterStatusCodeId) VALUES (@p0, @p1, @p2, @p3, 2)",
                m_rosterId, m_areaId, Day.AddDays(-1), Day.AddDays(5));
            Environment.SetEnvironmentVariable("HWDEV_STATE_FILE", m_stateFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HWDEV_STATE_FILE", null);
            File.Delete(m_stateFile);
        }

        /// <summary>
        /// A shift of the employee on the day, scheduled 9 to 5 and worked as given.
        /// </summary>
        private Guid InsertShift(DateTime actualStart, DateTime actualEnd)
        {
            Guid id = Guid.NewGuid();
            Sql.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime, ActualStartTime, ActualEndTime)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", id, m_rosterId, m_employeeId, Day, Day.AddHours(9), Day.AddHours(17), actualStart, actualEnd);
            return id;
        }

        /// <summary>
        /// Shows the screen on the day with a test view that does what the user does.
        /// </summary>
        private void Display(Action<TimeAttendanceRosterPresenter> user)
        {
            TimeAttendanceRosterPresenter attached = null;
            m_program.Container.RegisterInstance<IBreakWarningsView>(TestViews.Quiet<IBreakWarningsView>().Object);
            m_program.Container.RegisterInstance<ITimeAttendanceRosterEditorView>(TestViews.Quiet<ITimeAttendanceRosterEditorView>()
                .On("get_CurrentRowX", a => 0)
                .On("get_CurrentRowY", a => 0)
                .On("AttachPresenter", a => { attached = (TimeAttendanceRosterPresenter)a[0]; return null; })
                .On("AddRosterDetail", a => { m_shown.Add((RosterDetail)a[0]); return null; })
                .On("Clear", a => { m_shown.Clear(); return null; })
                .On("DisplayWarning", a => { m_warnings.Add((string)a[0]); return null; })
                .On("Display", a => { user(attached); return null; }).Object);

            using (var presenter = m_program.Container.Resolve<TimeAttendanceRosterPresenter>())
            {
                presenter.Display(m_site, Day);
            }
        }

        [Fact]
        public void AShiftsStartChangedWithAReasonIsApprovedAndSavedWithItsAudit()
        {
            IConfiguration configuration = m_program.Container.Resolve<IConfiguration>();
            var reasons = m_program.Container.Resolve<ITimeAttendanceAdjustmentManager>();
            Guid reasonId = reasons.Create("Late bus " + Guid.NewGuid().ToString("N").Substring(0, 8));
            AdjustmentReasonPresenter picker = null;
            m_program.Container.RegisterInstance<IAdjustmentReasonView>(TestViews.Quiet<IAdjustmentReasonView>()
                .On("AttachPresenter", a => { picker = (AdjustmentReasonPresenter)a[0]; return null; })
                .On("Display", a =>
                {
                    picker.Reason = new BaseCode { Id = reasonId };
                    return true;
                }).Object);
            Guid shiftId = InsertShift(Day.AddHours(9), Day.AddHours(17));

            bool approved = false;
            configuration.SetProperty(SiteSettingConfigSwitches.ActualAuditEnabled, true);
            try
            {
                Display(presenter =>
                {
                    RosterDetail shift = m_shown.Single(o => o.Id == shiftId);
                    presenter.SetStartTime(shift, presenter.ConvertToDateTime("0930"));
                    approved = presenter.ApproveRosterDetail(shift);
                    presenter.Save();
                });
            }
            finally
            {
                configuration.ClearProperty(SiteSettingConfigSwitches.ActualAuditEnabled);
                reasons.Delete(reasonId);
            }

            Assert.True(approved, string.Join("; ", m_warnings));
            RosterDetail saved = m_program.Container.Resolve<ITimeAttendanceRosterManager>().Retrieve(shiftId);
            Assert.Equal(Day.AddHours(9.5), saved.Actual.Clock.Start);
            Assert.True(saved.IsApproved);
            Assert.Equal(m_program.User.Id, saved.ApprovingUser.Id);

            TimeAttendanceAdjustment adjustment = reasons.RetrieveAdjustments().Single(o => o.RosterDetailId == shiftId && o.AdjustmentReason.Id == reasonId);
            Assert.Equal(new[] { Day.AddHours(9), Day.AddHours(9.5) }, new[] { adjustment.Initial.Clock.Start, adjustment.Adjusted.Clock.Start });
            Assert.Contains(reasons.RetrieveAdjustments(), o => o.RosterDetailId == shiftId && o.AdjustmentType == TimeAttendanceAdjustmentType.Approved);
        }

        [Fact]
        public void AShiftThatFinishesBeforeItStartsIsNotApproved()
        {
            Guid shiftId = InsertShift(Day.AddHours(17), Day.AddHours(9));

            var problems = new List<string>();
            bool approved = true;
            Display(presenter =>
            {
                RosterDetail shift = m_shown.Single(o => o.Id == shiftId);
                problems.AddRange(presenter.Verify(shift));
                approved = presenter.ApproveRosterDetail(shift) || presenter.RequiresSave;
            });

            Assert.Contains("Clock off before Clock On", problems);
            Assert.False(approved);
        }

        [Fact]
        public void TheSiteFaceIdClocksRecordsAreReadIn()
        {
            var kiosks = m_program.Container.Resolve<IKioskManager>();
            var kiosk = new Kiosk { Name = "Staff door " + Guid.NewGuid().ToString("N").Substring(0, 8), Site = m_site };
            kiosk.DeviceType.Id = 5;
            kiosks.Create(kiosk);
            IConfiguration kioskConfiguration = kiosks.RetrieveKioskConfiguration(kiosk);
            kioskConfiguration.SetProperty(KioskConfigurationSwitches.IPAddress, "10.1.2.3");
            kiosks.ConfigureKiosk(kioskConfiguration, kiosk.ConfigurationName, m_site.GroupId);
            int faceId = new Random().Next(100000, 900000);
            m_program.Container.Resolve<IAlvotoFaceIdManager>().Save(new AlvotoFaceIdEmployee
            {
                FaceId = faceId, Employee = new Employee { Id = m_employeeId, GroupId = m_site.GroupId }, GroupId = m_site.GroupId,
                FaceData = AlvotoFaceIdEmployee.DefaultFaceData()
            });
            File.WriteAllLines(m_stateFile, new[]
            {
                "record time=\"2024-06-04 08:57:00\" id=\"" + faceId + "\" workcode=\"1\" status=\"0\"",
                "record time=\"2024-06-04 17:04:00\" id=\"" + faceId + "\" workcode=\"2\" status=\"0\""
            });

            Exception error = null;
            bool polled = false;
            Display(presenter =>
            {
                // The worker reports to the thread pool, not to xunit's context, which this thread blocks below.
                SynchronizationContext.SetSynchronizationContext(null);
                var done = new ManualResetEvent(false);
                var worker = new BackgroundWorker { WorkerReportsProgress = true };
                worker.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
                presenter.PollKiosks(worker);
                polled = done.WaitOne(TimeSpan.FromSeconds(30));
            });

            Assert.True(polled);
            Assert.Null(error);
            Assert.Equal(2L, Convert.ToInt64(Sql.Scalar("SELECT COUNT(*) FROM TimeAttendanceLog WHERE PayrollNumber=@p0 AND TerminalName=@p1 AND ActivityDateTime IN (@p2, @p3)",
                faceId.ToString(), kiosk.Name, Day.AddHours(8).AddMinutes(57), Day.AddHours(17).AddMinutes(4))));
            Assert.NotEqual(DateTime.MinValue, kiosks.Retrieve(kiosk.Id).LastPoll);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using Newtonsoft.Json.Linq;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Services.Tests;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.RosterCompleted;
using WorkforceManagement.Views.RosterExporter;
using WorkforceManagement.Views.RosterSummaryView;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The roster screens of a week: the roster by employee (a shift changed there through the
    /// shift editor), a completed roster and its reactivation, the week's summary of a site, and
    /// the roster published by email, SMS and upload to the stand-ins of their hosts; each driven
    /// through its presenter as its form does.
    /// </summary>
    [Collection("Program")]
    public class RosterPublishingScreensTests
    {
        private readonly ProgramFixture m_program;

        public RosterPublishingScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        private IConfiguration Configuration
        {
            get { return m_program.Container.Resolve<IConfiguration>(); }
        }

        /// <summary>
        /// Rows for a week of a new site of the logged-in group (a week of its own, so that the
        /// group's week holds these rows alone): the site with a bar and a kitchen under it, a
        /// roster of the week in each, and employees who may work in the site and its areas.
        /// </summary>
        private sealed class SiteWeek
        {
            public readonly Guid GroupId, SiteId = Guid.NewGuid(), BarId = Guid.NewGuid(), KitchenId = Guid.NewGuid();
            public readonly Guid BarRosterId = Guid.NewGuid(), KitchenRosterId = Guid.NewGuid();
            public readonly Guid EmployeeTypeId = Guid.NewGuid(), LevelId = Guid.NewGuid();
            public readonly DateTime Weekending;

            public SiteWeek(Guid groupId, DayOfWeek startDayOfWeek, RosterStatus status)
            {
                GroupId = groupId;
                Weekending = DateUtilities.Weekending(new DateTime(2040, 1, 1).AddDays(7 * (Math.Abs(Guid.NewGuid().GetHashCode()) % 5000)), startDayOfWeek);
                Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType) VALUES (@p0, @p0, @p1, @p2, 1)", SiteId, GroupId, "Harbour Hotel " + SiteId.ToString("N").Substring(0, 6));
                Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType) VALUES (@p0, @p1, @p1, @p2, 'Bar', 2)", BarId, SiteId, GroupId);
                Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType) VALUES (@p0, @p1, @p1, @p2, 'Kitchen', 2)", KitchenId, SiteId, GroupId);
                Roster(BarRosterId, BarId, status);
                Roster(KitchenRosterId, KitchenId, status);

                // The casual bar attendant's pay, for the week's costs.
                Guid awardId = Guid.NewGuid(), wageRateId = Guid.NewGuid();
                Sql.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, 'Hospitality award')", awardId);
                Sql.Execute(@"INSERT INTO WageRate (Id, Description, DerivationMethodCodeId, IsActive, WorkTypeId, WageAwardId)
                      VALUES (@p0, 'Hospitality casual', @p1, 1, 0, @p2)", wageRateId, (int)WageRateDerivationMethod.Classification, awardId);
                Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 1, 25.5, 'Level 1')", LevelId, wageRateId);
                Sql.Execute("INSERT INTO EmployeeType (Id, Description, WageRateId) VALUES (@p0, 'Casual bar attendant', @p1)", EmployeeTypeId, wageRateId);
            }

            public void Roster(Guid rosterId, Guid areaId, RosterStatus status)
            {
                Sql.Execute(@"INSERT INTO Roster (Id, AreaId, Description, WeekStartingDate, WeekendingDate, RosterStatusCodeId, IsActivated)
                      VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", rosterId, areaId, "Roster " + rosterId.ToString("N").Substring(0, 6),
                    Weekending.AddDays(-6), Weekending, (int)status, status == RosterStatus.Completed);
            }

            /// <summary>
            /// A current casual bar attendant of the site who may work in the areas given.
            /// </summary>
            public Guid Employee(string firstName, string lastName, string email, string mobile, params Guid[] areaIds)
            {
                Guid id = Guid.NewGuid();
                Sql.Execute(@"INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, EmployStatusCodeId, Email, CanReceiveEmail, MobilePhone, CanReceiveSms)
                      VALUES (@p0, @p1, @p2, @p3, @p4, 2, @p5, 1, @p6, 1)", id, GroupId, firstName, lastName, SiteId, email, mobile);
                Sql.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 1)", id, EmployeeTypeId, LevelId);
                foreach (Guid areaId in new[] { SiteId }.Concat(areaIds))
                {
                    Sql.Execute("INSERT INTO EmployeeArea (EmployeeId, AreaId) VALUES (@p0, @p1)", id, areaId);
                }
                return id;
            }

            /// <summary>
            /// A shift from the start hour to the end hour on the day (0 = the week's first day),
            /// scheduled and worked as a casual bar attendant.
            /// </summary>
            public Guid Shift(Guid rosterId, Guid employeeId, int day, int start, int end)
            {
                Guid id = Guid.NewGuid();
                DateTime date = Weekending.AddDays(day - 6);
                Sql.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime, ActualStartTime, ActualEndTime, IsApproved,
                          SchedEmployeeTypeId, SchedClassificationCodeId, ActualEmployeeTypeId, ActualClassificationCodeId)
                      VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p4, @p5, 1, @p6, @p7, @p6, @p7)",
                    id, rosterId, employeeId, date, date.AddHours(start), date.AddHours(end), EmployeeTypeId, LevelId);
                return id;
            }

            public void WeeklyStatus(WeeklyStatusCode code)
            {
                Sql.Execute("INSERT INTO WeeklyStatus (WeekendingDate, GroupId, WeeklyStatusId) VALUES (@p0, @p1, @p2)", Weekending, GroupId, (int)code);
            }
        }

        private SiteWeek Week(RosterStatus status)
        {
            return new SiteWeek(m_program.GroupId, Configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek), status);
        }

        private Area Site(SiteWeek week)
        {
            return m_program.Container.Resolve<IAreaManager>().RetrieveSite(week.SiteId);
        }

        /// <summary>
        /// A shift as "employee day start-end area", the day counted from the week's first day.
        /// </summary>
        private static string Shown(SiteWeek week, RosterDetail detail)
        {
            return string.Format("{0} {1} {2:HH:mm}-{3:HH:mm} {4}", detail.Employee.FirstName, (detail.RosterDetailDate - week.Weekending.AddDays(-6)).Days,
                detail.Scheduled.Clock.Start, detail.Scheduled.Clock.End, detail.Area.Description);
        }

        #region Roster by employee

        [Fact]
        public void WeekIsShownByEmployeeAndFilteredByEmployee()
        {
            SiteWeek week = Week(RosterStatus.Scheduled);
            Guid ann = week.Employee("Ann", "Lee", null, null, week.BarId, week.KitchenId);
            Guid bob = week.Employee("Bob", "Ng", null, null, week.KitchenId);
            // Cy may work anywhere and Dee only where she is listed, and neither is listed anywhere.
            Guid cy = week.Employee("Cy", "Oh", null, null), dee = week.Employee("Dee", "Pye", null, null);
            Sql.Execute("DELETE FROM EmployeeArea WHERE EmployeeId IN (@p0, @p1)", cy, dee);
            Sql.Execute("UPDATE Employee SET LimitByArea=1 WHERE Id=@p0", dee);
            week.Shift(week.BarRosterId, ann, 0, 9, 17);
            week.Shift(week.KitchenRosterId, ann, 1, 12, 20);
            week.Shift(week.KitchenRosterId, bob, 2, 10, 14);
            var employees = new List<Employee>();
            var shown = new List<string>();
            var visible = new List<string>();
            List<string> week1 = null, visible1 = null;
            RosterEditorEmployeePresenter attached = null;
            var view = TestViews.Quiet<IRosterEditorEmployeeView>()
                .On("AttachPresenter", a => { attached = (RosterEditorEmployeePresenter)a[0]; return null; })
                .On("SetEmployees", a => { employees.Clear(); employees.AddRange((IEnumerable<Employee>)a[0]); return null; })
                .On("Filter", a => { shown.Clear(); visible = employees.Where(o => attached.IsVisible(o)).Select(o => o.FirstName).ToList(); return null; })
                .On("AddDetail", a => { shown.Add(Shown(week, (RosterDetail)a[0])); return null; })
                .On("Display", a =>
                {
                    week1 = shown.ToList();
                    visible1 = visible;
                    attached.SetSelectedEmployee(employees.Single(o => o.Id == bob));
                    return null;
                });
            m_program.Container.RegisterInstance<IRosterEditorEmployeeView>(view.Object);

            using (var presenter = m_program.Container.Resolve<RosterEditorEmployeePresenter>())
            {
                presenter.Display(Site(week), week.Weekending);
            }

            Assert.Equal(new[] { "Ann", "Bob", "Cy", "Dee" }, employees.Select(o => o.FirstName));
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, visible1);
            Assert.Equal(new[] { "Ann 0 09:00-17:00 Bar", "Ann 1 12:00-20:00 Kitchen", "Bob 2 10:00-14:00 Kitchen" }, week1.OrderBy(o => o));
            Assert.Equal(new[] { "Bob" }, visible);
        }

        [Fact]
        public void ShiftChangedThroughTheShiftEditorIsSavedAndShownAgain()
        {
            SiteWeek week = Week(RosterStatus.Scheduled);
            Guid ann = week.Employee("Ann", "Lee", null, null, week.BarId);
            // A cellar under the bar: the editor opened on the site alone finds areas at any depth.
            Guid cellarId = Guid.NewGuid(), cellarRosterId = Guid.NewGuid();
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType) VALUES (@p0, @p1, @p2, @p3, 'Cellar', 3)", cellarId, week.SiteId, week.BarId, week.GroupId);
            week.Roster(cellarRosterId, cellarId, RosterStatus.Scheduled);
            Guid shiftId = week.Shift(cellarRosterId, ann, 3, 9, 17);
            DateTime thursday = week.Weekending.AddDays(-3);
            var shown = new List<RosterDetail>();
            string warning = null;
            RosterDetailEditorPresenter editorAttached = null;
            var editorView = TestViews.Quiet<IRosterDetailEditorView>()
                .On("AttachPresenter", a => { editorAttached = (RosterDetailEditorPresenter)a[0]; return null; })
                .On("DisplayWarning", a => { warning = (string)a[0]; return null; })
                .On("Display", a =>
                {
                    editorAttached.SetStartTime(editorAttached.RosterDetail, thursday.AddHours(10));
                    editorAttached.Save();
                    return null;
                });
            m_program.Container.RegisterInstance<IRosterDetailEditorView>(editorView.Object);
            List<Employee> employees = null;
            bool modified = false;
            RosterEditorEmployeePresenter attached = null;
            var view = TestViews.Quiet<IRosterEditorEmployeeView>()
                .On("AttachPresenter", a => { attached = (RosterEditorEmployeePresenter)a[0]; return null; })
                .On("SetEmployees", a => { employees = ((IEnumerable<Employee>)a[0]).ToList(); return null; })
                .On("AddDetail", a => { shown.Add((RosterDetail)a[0]); return null; })
                .On("Display", a =>
                {
                    // A double-click on Ann's Thursday, as the form opens the shift editor.
                    using (var editor = m_program.Container.Resolve<RosterDetailEditorPresenter>())
                    {
                        modified = editor.Display(employees.Single(o => o.Id == ann), thursday, week.Weekending, attached.WorkableAreas, Site(week), null, null);
                    }
                    shown.Clear();
                    attached.RefreshRosterDetail();
                    return null;
                });
            m_program.Container.RegisterInstance<IRosterEditorEmployeeView>(view.Object);

            using (var presenter = m_program.Container.Resolve<RosterEditorEmployeePresenter>())
            {
                presenter.Display(Site(week), week.Weekending);
            }

            Assert.True(modified);
            Assert.Null(warning);
            Assert.Equal(thursday.AddHours(10), shown.Single(o => o.Id == shiftId).Scheduled.Clock.Start);
            Assert.Equal(thursday.AddHours(10), m_program.Container.Resolve<ITimeAttendanceRosterManager>().Retrieve(shiftId).Scheduled.Clock.Start);
        }

        #endregion

        #region Completed roster

        /// <summary>
        /// Opens the completed roster, reactivates it answering the prompts in turn, and gives
        /// the warnings shown and whether the screen was closed.
        /// </summary>
        private Tuple<List<string>, bool> Reactivate(Guid rosterId, params bool[] answers)
        {
            var warnings = new List<string>();
            bool closed = false;
            int prompt = 0;
            RosterCompletedPresenter attached = null;
            var view = TestViews.Quiet<IRosterCompletedView>()
                .On("AttachPresenter", a => { attached = (RosterCompletedPresenter)a[0]; return null; })
                .On("DisplayPrompt", a => answers[prompt++])
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("CloseView", a => { closed = true; return null; })
                .On("Display", a => { attached.Reactivate(); return closed; });
            m_program.Container.RegisterInstance<IRosterCompletedView>(view.Object);

            using (var presenter = m_program.Container.Resolve<RosterCompletedPresenter>())
            {
                presenter.Display(rosterId);
            }

            Assert.Equal(answers.Length, prompt);
            return Tuple.Create(warnings, closed);
        }

        private static RosterStatus StatusOf(Guid rosterId)
        {
            return (RosterStatus)Convert.ToInt32(Sql.Scalar("SELECT RosterStatusCodeId FROM Roster WHERE Id=@p0", rosterId));
        }

        [Fact]
        public void CompletedRosterShowsItsShiftsAndIsReactivated()
        {
            SiteWeek week = Week(RosterStatus.Completed);
            week.WeeklyStatus(WeeklyStatusCode.Rostering);
            Guid ann = week.Employee("Ann", "Lee", null, null, week.BarId);
            week.Shift(week.BarRosterId, ann, 0, 9, 17);
            var records = new List<RosterCompletedRecord>();
            string area = null;
            bool closed = false;
            RosterCompletedPresenter attached = null;
            var view = TestViews.Quiet<IRosterCompletedView>()
                .On("AttachPresenter", a => { attached = (RosterCompletedPresenter)a[0]; return null; })
                .On("AddRecord", a => { records.Add((RosterCompletedRecord)a[0]); return null; })
                .On("set_AreaDescription", a => { area = (string)a[0]; return null; })
                .On("DisplayPrompt", a => true)
                .On("CloseView", a => { closed = true; return null; })
                .On("Display", a => { attached.Reactivate(); return true; });
            m_program.Container.RegisterInstance<IRosterCompletedView>(view.Object);

            using (var presenter = m_program.Container.Resolve<RosterCompletedPresenter>())
            {
                presenter.Display(week.BarRosterId);
            }

            Assert.Equal("Bar", area);
            RosterCompletedRecord record = records.Single();
            Assert.Equal(new object[] { "Lee, Ann", 8m, week.Weekending.AddDays(-6).DayOfWeek }, new object[] { record.Employee, record.HoursWorked, record.DayofWeek });
            Assert.True(closed);
            Assert.Equal(RosterStatus.BeingWorked, StatusOf(week.BarRosterId));
            Assert.Equal(RosterStatus.Completed, StatusOf(week.KitchenRosterId));
        }

        [Fact]
        public void ReactivationIsRefusedOnceSentToPayrollAndAsksBeforeResettingTheFinancials()
        {
            SiteWeek sent = Week(RosterStatus.Completed);
            sent.WeeklyStatus(WeeklyStatusCode.SentToPayroll);
            Tuple<List<string>, bool> refused = Reactivate(sent.BarRosterId, true);
            Assert.Equal(new[] { "Week has already been sent to payroll. So cannot be reactivated" }, refused.Item1);
            Assert.False(refused.Item2);
            Assert.Equal(RosterStatus.Completed, StatusOf(sent.BarRosterId));

            SiteWeek processed = Week(RosterStatus.Completed);
            processed.WeeklyStatus(WeeklyStatusCode.BeingProcessed);
            Assert.False(Reactivate(processed.BarRosterId, true, false).Item2);
            Assert.Equal(RosterStatus.Completed, StatusOf(processed.BarRosterId));
            Assert.True(Reactivate(processed.BarRosterId, true, true).Item2);
            Assert.Equal(RosterStatus.BeingWorked, StatusOf(processed.BarRosterId));
            Assert.Equal((int)WeeklyStatusCode.SalesLocked, Convert.ToInt32(Sql.Scalar("SELECT WeeklyStatusId FROM WeeklyStatus WHERE GroupId=@p0 AND WeekendingDate=@p1", processed.GroupId, processed.Weekending)));

            // A week with no weekly status yet is reactivated and the screen closed.
            SiteWeek unprocessed = Week(RosterStatus.Completed);
            Assert.True(Reactivate(unprocessed.BarRosterId, true).Item2);
            Assert.Equal(RosterStatus.BeingWorked, StatusOf(unprocessed.BarRosterId));
        }

        #endregion

        #region Roster summary

        /// <summary>
        /// The summary of the site's week as the view shows it: the weekly status, the active
        /// areas and the active employees.
        /// </summary>
        private Tuple<string, int, int> Summary(SiteWeek week)
        {
            string status = null;
            int areas = -1, employees = -1;
            var view = TestViews.Quiet<IRosterSummaryView>()
                .On("set_WeeklyStatus", a => { status = (string)a[0]; return null; })
                .On("set_ActiveAreaCount", a => { areas = (int)a[0]; return null; })
                .On("set_ActiveEmployeeCount", a => { employees = (int)a[0]; return null; });
            m_program.Container.RegisterInstance<IRosterSummaryView>(view.Object);

            using (var presenter = m_program.Container.Resolve<RosterSummaryPresenter>())
            {
                presenter.DisplayRoster(week.SiteId, week.Weekending);
            }
            return Tuple.Create(status, areas, employees);
        }

        [Fact]
        public void SummaryShowsTheSitesWeekWithItsActiveAreasAndEmployees()
        {
            SiteWeek week = Week(RosterStatus.Completed);
            Guid departmentId = Guid.NewGuid();
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType) VALUES (@p0, @p1, @p2, @p3, 'Cellar', 3)", departmentId, week.SiteId, week.BarId, week.GroupId);
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType, IsActive) VALUES (@p0, @p1, @p2, @p3, 'Old cellar', 3, 0)", Guid.NewGuid(), week.SiteId, week.BarId, week.GroupId);
            week.Employee("Ann", "Lee", null, null, week.BarId);
            week.WeeklyStatus(WeeklyStatusCode.SentToPayroll);

            Tuple<string, int, int> summary = Summary(week);

            Assert.Equal("Rosters Completed, Sent to Payroll", summary.Item1);
            Assert.Equal(1, summary.Item2);
            Assert.Equal(m_program.Container.Resolve<IEmployeeManager>().RetrieveActiveEmployeeList(m_program.GroupId).Count, summary.Item3);
        }

        [Fact]
        public void SummaryStatusFollowsTheWeeksRosters()
        {
            Assert.Equal("Being Scheduled", Summary(Week(RosterStatus.Scheduled)).Item1);

            SiteWeek worked = Week(RosterStatus.Scheduled);
            Sql.Execute("UPDATE Roster SET IsActivated=1, RosterStatusCodeId=@p1 WHERE Id=@p0", worked.BarRosterId, (int)RosterStatus.BeingWorked);
            Assert.Equal("Being Worked", Summary(worked).Item1);

            Assert.Equal("Rosters Completed", Summary(Week(RosterStatus.Completed)).Item1);

            SiteWeek none = Week(RosterStatus.Scheduled);
            Sql.Execute("DELETE FROM Roster WHERE Id IN (@p0, @p1)", none.BarRosterId, none.KitchenRosterId);
            Assert.Equal("No Schedules/Rosters created!", Summary(none).Item1);
        }

        #endregion

        #region Publishing rosters

        /// <summary>
        /// The program's settings with the given ones first, as the settings file beside the
        /// program and the site settings give them.
        /// </summary>
        private IConfiguration Settings(Action<BaseConfiguration> set)
        {
            var settings = new BaseConfiguration();
            set(settings);
            var configuration = new CompositeConfiguration(Configuration);
            configuration.AddConfiguration(settings);
            return configuration;
        }

        /// <summary>
        /// Publishes the site's week by the export type as the screen does (the type chosen, then
        /// Export) and gives the rows that the list shows afterwards and the messages shown.
        /// </summary>
        private Dictionary<Guid, Tuple<RosterExportStatus, string>> Publish(SiteWeek week, IConfiguration configuration, RosterExportType exportType, List<string> messages)
        {
            // The logged-in group, whose name the screen reads.
            Sql.Execute("INSERT INTO Area (Id, GroupId, Description, AreaType) SELECT @p0, @p0, 'Workforce', 0 WHERE NOT EXISTS (SELECT 1 FROM Area WHERE Id=@p0)", week.GroupId);
            var rows = new Dictionary<Guid, Tuple<RosterExportStatus, string>>();
            RosterExportPresenter attached = null;
            bool exportEnabled = false;
            var view = TestViews.Quiet<IRosterExportView>()
                .On("AttachPresenter", a => { attached = (RosterExportPresenter)a[0]; return null; })
                .On("set_IsExportEnabled", a => { exportEnabled = (bool)a[0]; return null; })
                .On("Clear", a => { rows.Clear(); return null; })
                .On("AddRecord", a => { rows[((Employee)a[0]).Id] = Tuple.Create((RosterExportStatus)a[1], (string)a[2]); return null; })
                .On("DisplayInformation", a => { messages.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    attached.SetExportType(exportType);
                    if (exportEnabled)
                    {
                        attached.Export();
                    }
                    return false;
                });
            IUnityContainer screen = m_program.Container.CreateChildContainer();
            screen.RegisterInstance(configuration);
            screen.RegisterInstance<IRosterExportView>(view.Object);

            using (var presenter = screen.Resolve<RosterExportPresenter>())
            {
                presenter.Display(Site(week), week.Weekending);
            }
            return rows;
        }

        [Fact]
        public void RosterIsEmailedToEachEmployeeAndOneWithoutAnAddressIsNotSent()
        {
            SiteWeek week = Week(RosterStatus.Completed);
            Guid ann = week.Employee("Ann", "Lee", "ann.lee@example.com", null, week.BarId);
            Guid bob = week.Employee("Bob", "Ng", "bob.ng@example.com", null, week.KitchenId);
            Guid cid = week.Employee("Cid", "Roe", null, null, week.BarId);
            week.Shift(week.BarRosterId, ann, 0, 9, 17);
            week.Shift(week.KitchenRosterId, bob, 2, 12, 20);
            week.Shift(week.BarRosterId, cid, 4, 18, 23);

            using (var smtp = new StandIn("smtp_sink.py"))
            {
                IConfiguration configuration = Settings(o =>
                {
                    o.SetProperty(SiteSettingConfigSwitches.SmtpServer, "127.0.0.1");
                    o.SetProperty(SiteSettingConfigSwitches.SmtpPort, smtp.Port);
                    o.SetProperty(SiteSettingConfigSwitches.EmailFromAddress, "rosters@harbourhotel.example.com");
                });

                var rows = Publish(week, configuration, RosterExportType.Email, new List<string>());

                Assert.Equal(RosterExportStatus.Sent, rows[ann].Item1);
                Assert.Equal(RosterExportStatus.Sent, rows[bob].Item1);
                Assert.Equal(RosterExportStatus.NotSent, rows[cid].Item1);
                string[] mails = smtp.Received("*.eml").Select(Mail.Read).ToArray();
                Assert.Equal(2, mails.Length);
                string annMail = mails.Single(o => o.Contains("X-Sink-Rcpt-To: <ann.lee@example.com>"));
                Assert.Contains("09:00", annMail);
                Assert.DoesNotContain("12:00", annMail);
                Assert.Contains("12:00", mails.Single(o => o.Contains("X-Sink-Rcpt-To: <bob.ng@example.com>")));

                // Published again: those sent are not sent twice.
                Publish(week, configuration, RosterExportType.Email, new List<string>());
                Assert.Equal(2, smtp.Received("*.eml").Length);
            }
        }

        [Fact]
        public void RosterIsTextedThroughZenAndUploadedToTheWebServer()
        {
            SiteWeek week = Week(RosterStatus.Completed);
            Guid ann = week.Employee("Ann", "Lee", null, "0400 111 222", week.BarId);
            week.Shift(week.BarRosterId, ann, 1, 9, 17);
            string folder = Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid().ToString("N"));

            using (var zen = new StandIn("zen_services.py"))
            using (var web = new StandIn("roster_upload.py"))
            try
            {
                IConfiguration configuration = Settings(o =>
                {
                    o.SetProperty(SiteSettingConfigSwitches.SmsProvider, SmsProvider.ZenGlobal);
                    o.SetProperty(SiteSettingConfigSwitches.ZenSmsUrl, zen.Address + "/sms");
                    o.SetProperty(SiteSettingConfigSwitches.RosterUploadUrl, web.Address);
                    o.SetProperty(SiteSettingConfigSwitches.RosterUrlDomain, folder);
                });

                Assert.Equal(RosterExportStatus.Sent, Publish(week, configuration, RosterExportType.Sms, new List<string>())[ann].Item1);
                string[] sms = ((string)JObject.Parse(File.ReadAllText(zen.Received("*.json").Single()))["fields"]["dataUnit"]).Split('|');
                Assert.Equal("0400111222", sms[1]);
                Assert.Contains("09:00 - 17:00 Bar", sms[2]);

                Assert.Equal(RosterExportStatus.Sent, Publish(week, configuration, RosterExportType.Web, new List<string>())[ann].Item1);
                Assert.Contains("Lee", File.ReadAllText(Directory.GetFiles(Path.Combine(web.Folder, "1")).Single()));
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RostersArePublishedOnlyOnceCompletedAndSmsOnlyWithAProvider()
        {
            SiteWeek scheduled = Week(RosterStatus.Scheduled);
            Guid ann = scheduled.Employee("Ann", "Lee", "ann.lee@example.com", "0400 111 222", scheduled.BarId);
            scheduled.Shift(scheduled.BarRosterId, ann, 0, 9, 17);
            var messages = new List<string>();
            IConfiguration noSms = Settings(o => o.SetProperty(SiteSettingConfigSwitches.SmsProvider, SmsProvider.None));

            var rows = Publish(scheduled, noSms, RosterExportType.Email, messages);
            Assert.Equal(RosterExportStatus.None, rows[ann].Item1);
            Assert.Null(Sql.Scalar("SELECT Status FROM RosterExport WHERE EmployeeId=@p0", ann));

            SiteWeek completed = Week(RosterStatus.Completed);
            Publish(completed, noSms, RosterExportType.Sms, messages);
            Assert.Equal(new[] { "Please configure an Sms provider in the site settings" }, messages);
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Select;
using Select.Presentation;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Commands;
using Workforce.Views.EmployeeEditor;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The employee screens: the list, the employee record and what it opens (calendar,
    /// availability, FaceID kiosk, type change wizard, classification picker, the generic picker),
    /// the clocking settings and the standard working week, each through its presenter in a session
    /// of a new group whose payroll product is MYOB PowerPay, with test views in place of the forms.
    /// </summary>
    [Collection("Program")]
    public class EmployeeScreensTests
    {
        private readonly ProgramFixture m_program;
        private readonly Guid m_groupId = Guid.NewGuid();
        private readonly IUnityContainer m_session;
        private readonly Area m_site;
        private readonly Area m_kitchen;
        private readonly WorkType m_fullTime;
        private readonly Guid m_awardId = Guid.NewGuid();
        private readonly Guid m_rateId = Guid.NewGuid();
        private readonly Guid m_level1Id = Guid.NewGuid();
        private readonly Guid m_level2Id = Guid.NewGuid();
        private readonly Guid m_cookId = Guid.NewGuid();
        private readonly Guid m_chefId = Guid.NewGuid();

        public EmployeeScreensTests(ProgramFixture program)
        {
            m_program = program;
            m_session = program.SessionWithProduct(PayrollInterfaceType.MyobPowerPay, m_groupId);

            Guid siteId = Guid.NewGuid();
            Guid kitchenId = Guid.NewGuid();
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, ADesc, AreaType, IsActive) VALUES (@p0, @p0, @p1, @p1, 'Main Street', 'MS', 1, 1)", siteId, m_groupId);
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, ADesc, AreaType, IsActive) VALUES (@p0, @p1, @p1, @p2, 'Kitchen', 'K', 2, 1)", kitchenId, siteId, m_groupId);
            m_site = Resolve<IAreaManager>().Retrieve(siteId);
            m_kitchen = Resolve<IAreaManager>().Retrieve(kitchenId);

            // A work type with a standard working week, an award with a wage rate of two levels, and
            // two employee types paid under it.
            int workTypeId = 1000000 + Math.Abs(Guid.NewGuid().GetHashCode() % 1000000000);
            Sql.Execute("INSERT INTO WorkType (Id, Code, Description, RequiresStandardWorkingWeek) VALUES (@p0, 'FT', 'Full Time', 1)", workTypeId);
            m_fullTime = Resolve<IWorkTypeManager>().Retrieve(workTypeId);
            Sql.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, 'Hospitality')", m_awardId);
            Sql.Execute("INSERT INTO WageRate (Id, Description, DerivationMethodCodeId, IsActive, WorkTypeId, WageAwardId) VALUES (@p0, 'Hospitality rates', 54, 1, @p1, @p2)", m_rateId, workTypeId, m_awardId);
            Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 1, 24, 'Level 1')", m_level1Id, m_rateId);
            Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 2, 26, 'Level 2')", m_level2Id, m_rateId);
            Sql.Execute("INSERT INTO EmployeeType (Id, Description, IsActive, WorkTypeId, WageRateId) VALUES (@p0, 'Cook', 1, @p1, @p2)", m_cookId, workTypeId, m_rateId);
            Sql.Execute("INSERT INTO EmployeeType (Id, Description, IsActive, WorkTypeId, WageRateId) VALUES (@p0, 'Chef', 1, @p1, @p2)", m_chefId, workTypeId, m_rateId);
        }

        private T Resolve<T>()
        {
            return m_session.Resolve<T>();
        }

        /// <summary>
        /// A test view of T that answers every member returning nothing; a test adds the members
        /// it reads or that drive the presenter.
        /// </summary>
        private static Fake<T> Quiet<T>()
        {
            var fake = new Fake<T>();
            foreach (var method in typeof(T).GetMethods().Concat(typeof(IDisposable).GetMethods()).Where(o => o.ReturnType == typeof(void)))
            {
                fake.On(method.Name, a => null);
            }

            return fake;
        }

        /// <summary>
        /// Runs the action with the session as the program's container, as the screens opened
        /// through IoC are resolved from it.
        /// </summary>
        private void InSession(Action action)
        {
            IUnityContainer program = IoC.Container;
            IoC.Container = m_session;
            try
            {
                action();
            }
            finally
            {
                IoC.Container = program;
            }
        }

        private Employee NewEmployee(string surname)
        {
            var employee = new Employee
            {
                GroupId = m_groupId, FirstName = "Sam", LastName = surname, DefaultArea = m_kitchen, WorkType = m_fullTime,
                EmployeeStatusCode = EmploymentStatus.Current, DateOfBirth = new DateTime(1990, 1, 1), StartDate = DateTime.Today
            };
            employee.WageAward.Id = m_awardId;
            Resolve<IEmployeeManager>().Create(employee);
            return employee;
        }

        /// <summary>
        /// The employee record's test view: Display runs what the user does with the presenter;
        /// the warnings, classifications shown and the kiosk command's visibility are kept.
        /// </summary>
        private Fake<IEmployeeDetailsView> RecordView(Action<EmployeeDetailsPresenter> user, List<string> warnings, List<EmployeeTypeClassification> shown, bool[] kioskCommand)
        {
            EmployeeDetailsPresenter attached = null;
            return Quiet<IEmployeeDetailsView>()
                .On("AttachPresenter", a => { attached = (EmployeeDetailsPresenter)a[0]; return null; })
                .On("get_IsEmployeeStatusChangeable", a => true)
                .On("get_PayrollCode", a => attached.Employee.PayrollCode ?? string.Empty)
                .On("set_IsSendDetailsToKioskCommandVisible", a => { kioskCommand[0] = (bool)a[0]; return null; })
                .On("get_IsSendDetailsToKioskCommandVisible", a => kioskCommand[0])
                .On("get_FaceIdAuthorityEnabled", a => false)
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("ClearClassifications", a => { shown.Clear(); return null; })
                .On("AddEmployeeTypeClassification", a => { shown.Add((EmployeeTypeClassification)a[0]); return null; })
                .On("Display", a => { user(attached); return true; });
        }

        private EmployeeTypeClassification Classification(Guid employeeTypeId, Guid wageClassificationId)
        {
            return new EmployeeTypeClassification
            {
                EmployeeType = Resolve<IEmployeeTypeManager>().Retrieve(employeeTypeId),
                WageClassification = Resolve<IWageRateManager>().RetrieveWageClassification(wageClassificationId)
            };
        }

        [Fact]
        public void EmployeesAreListedAndOneIsDeleted()
        {
            Employee kept = NewEmployee("Keep");
            Employee removed = NewEmployee("Remove");
            var listed = new List<Employee>();
            var gone = new List<Employee>();
            EmployeeDetailsListPresenter attached = null;
            bool sendToKioskVisible = true;
            m_session.RegisterInstance<IEmployeeDetailsListView>(Quiet<IEmployeeDetailsListView>()
                .On("AttachPresenter", a => { attached = (EmployeeDetailsListPresenter)a[0]; return null; })
                .On("set_IsSendToKioskCommandVisible", a => { sendToKioskVisible = (bool)a[0]; return null; })
                .On("AddEmployee", a => { listed.Add((Employee)a[0]); return null; })
                .On("RemoveEmployee", a => { gone.Add((Employee)a[0]); return null; })
                .On("Display", a => { attached.Delete(listed.Single(o => o.Id == removed.Id)); return null; }).Object);

            using (var presenter = Resolve<EmployeeDetailsListPresenter>())
            {
                presenter.Display();
            }

            Assert.Equal(new[] { "Keep", "Remove" }, listed.Select(o => o.LastName).OrderBy(o => o));
            Assert.Equal(removed.Id, gone.Single().Id);
            Assert.Null(Resolve<IEmployeeManager>().Retrieve(removed.Id));
            Assert.NotNull(Resolve<IEmployeeManager>().Retrieve(kept.Id));
            Assert.False(sendToKioskVisible);
        }

        [Fact]
        public void TheListOffersSendingToKiosksOnlyWhenTheRegistrationAllowsKiosks()
        {
            bool visible = false;
            IConfiguration settings = Resolve<IConfiguration>();
            settings.SetProperty(SiteSettingConfigSwitches.RegistrationMaxKioskCount, 2);
            m_session.RegisterInstance<IEmployeeDetailsListView>(Quiet<IEmployeeDetailsListView>()
                .On("set_IsSendToKioskCommandVisible", a => { visible = (bool)a[0]; return null; }).Object);

            using (var presenter = Resolve<EmployeeDetailsListPresenter>())
            {
                presenter.Display();
            }

            Assert.True(visible);
        }

        [Fact]
        public void AnEmployeeIsMadeFromTheListWithTypeAwardAndStandardWeek()
        {
            var listed = new List<Employee>();
            var warnings = new List<string>();
            var shown = new List<EmployeeTypeClassification>();
            m_session.RegisterInstance<IEmployeeDetailsListView>(Quiet<IEmployeeDetailsListView>()
                .On("AddEmployee", a => { listed.Add((Employee)a[0]); return null; }).Object);
            m_session.RegisterInstance<IEmployeeDetailsView>(RecordView(record =>
            {
                record.SetSurName("Nguyen");
                record.SetPrefferedNames("Lan");
                record.SetDefaultArea(m_kitchen);
                record.SetWorkType(m_fullTime);
                record.SetWageAward(new WageAward { Id = m_awardId, Description = "Hospitality" });
                record.SetStatus(EmploymentStatus.Active);
                record.SetPayrollCode("LN01");
                record.Save();
                record.AddEmployeeTypeClassification(Classification(m_cookId, m_level2Id));
                record.SetDefaultClassification(shown.Single());
            }, warnings, shown, new bool[1]).Object);

            InSession(() =>
            {
                using (var presenter = Resolve<EmployeeDetailsListPresenter>())
                {
                    presenter.Display();
                    presenter.Add();
                }
            });

            Employee made = Resolve<IEmployeeManager>().Retrieve(listed.Single().Id);
            Assert.Equal(new object[] { "Nguyen", "Lan", m_kitchen.Id, m_fullTime.Id, m_awardId, EmploymentStatus.Active },
                new object[] { made.LastName, made.FirstName, made.DefaultArea.Id, made.WorkType.Id, made.WageAward.Id, made.EmployeeStatusCode });
            Assert.Equal("LN01", Resolve<IPayrollInterface>().EmployeeCodeManager.EmployeeCode(made.Id));
            EmployeeTypeClassification classification = Resolve<IEmployeeManager>().RetrieveDefaultClassification(made.Id);
            Assert.Equal(new object[] { m_cookId, m_level2Id }, new object[] { classification.EmployeeType.Id, classification.WageClassification.Id });
            Assert.Equal(7, Resolve<ICalendarManager>().RetrieveEmployeeStandardWeek(m_groupId, DateTime.Today).Count(o => o.EmployeeId == made.Id));
            Assert.Empty(warnings);
        }

        [Fact]
        public void TheRecordRefusesADuplicateClassificationAnInvalidPayrollCodeAndAnInvalidCard()
        {
            Employee employee = NewEmployee("Rules");
            Resolve<IPayrollInterface>().EmployeeCodeManager.UpdateCode(NewEmployee("Other").Id, "TAKEN");
            var warnings = new List<string>();
            var errors = new List<string>();
            DateTime terminated = DateTime.MinValue;
            m_session.RegisterInstance<IEmployeeDetailsView>(RecordView(record =>
            {
                record.AddEmployeeTypeClassification(Classification(m_chefId, m_level1Id));
                record.AddEmployeeTypeClassification(Classification(m_chefId, m_level1Id));
                errors.Add(record.VerifyPayrollCode("TOOLONG1"));
                errors.Add(record.VerifyPayrollCode("TAKEN"));
                errors.Add(Assert.Throws<ArgumentException>(() => record.AddCard("12a")).Message);
                record.SetStatus(EmploymentStatus.Terminated);
                terminated = record.Employee.TerminationDate;
            }, warnings, new List<EmployeeTypeClassification>(), new bool[1]).Object);

            using (var presenter = Resolve<EmployeeDetailsPresenter>())
            {
                presenter.Display(Resolve<IEmployeeManager>().Retrieve(employee.Id));
            }

            Assert.Single(Resolve<IEmployeeManager>().RetrieveEmployeeClassifications(employee.Id));
            Assert.Equal("Error trying to link a Wage Category to the Employee.\nEmployee has already been linked to this Employee Type and Wage Category", warnings.Single());
            Assert.Equal(new[]
            {
                "Employee code is too long.\nPlease provide some text, no longer than 6 characters.",
                "Payroll code is already in use",
                "Card number should only contain number [0-9] characters"
            }, errors);
            Assert.Equal(DateUtilities.Weekending(DateTime.Today, Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)), terminated);
        }

        [Fact]
        public void TheRecordSendsTheEmployeeToTheFaceIdClock()
        {
            string stateFile = Path.Combine(Path.GetTempPath(), "hwdev-" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("HWDEV_STATE_FILE", stateFile);
            var kiosk = new Kiosk { Name = "Front door", Description = "FaceID", Site = m_site };
            kiosk.DeviceType.Id = 5;
            IKioskManager kiosks = Resolve<IKioskManager>();
            kiosks.Create(kiosk);
            IConfiguration kioskSettings = kiosks.RetrieveKioskConfiguration(kiosk);
            kioskSettings.SetProperty(KioskConfigurationSwitches.IPAddress, "192.0.2.10");
            kiosks.ConfigureKiosk(kioskSettings, kiosk.ConfigurationName, m_groupId);
            Employee employee = NewEmployee("Clock");
            string card = (10000 + Math.Abs(Guid.NewGuid().GetHashCode() % 80000)).ToString();
            bool sent = false;
            var kioskCommand = new bool[1];
            m_session.RegisterInstance<IEmployeeDetailsView>(RecordView(record =>
            {
                record.AddCard(card);
                record.Save();
                sent = record.SendDetailsToKiosk();
            }, new List<string>(), new List<EmployeeTypeClassification>(), kioskCommand).Object);

            InSession(() =>
            {
                using (var presenter = Resolve<EmployeeDetailsPresenter>())
                {
                    presenter.Display(Resolve<IEmployeeManager>().Retrieve(employee.Id));
                }
            });

            Assert.True(kioskCommand[0]);
            Assert.True(sent);
            int faceId = Resolve<IAlvotoFaceIdManager>().Retrieve(employee.Id).FaceId;
            Assert.Contains(File.ReadAllLines(stateFile), o => o.StartsWith("employee id=\"" + faceId + "\"") && o.Contains("card_num=\"" + card + "\""));
        }

        [Fact]
        public void TheCalendarShowsTheMonthsLeaveWithHowAvailableTheEmployeeIs()
        {
            Employee employee = NewEmployee("Leave");
            int dayTypeId = 1000000 + Math.Abs(Guid.NewGuid().GetHashCode() % 1000000000);
            Sql.Execute("INSERT INTO DayType (Id, Description, IsActive, IsLeave, IsLeavePaid) VALUES (@p0, @p1, 1, 1, 1)", dayTypeId, "Annual " + dayTypeId);
            var month = new DateTime(2030, 3, 1);
            foreach (var day in new[] { Tuple.Create(4, EmployeeLeaveRequestApprovalStatus.Approved), Tuple.Create(12, EmployeeLeaveRequestApprovalStatus.Unapproved) })
            {
                var leave = new CalendarEmployee { CalendarDate = month.AddDays(day.Item1), Status = day.Item2 };
                leave.EmployeeId = employee.Id;
                leave.NotAvailable.DayType.Id = dayTypeId;
                leave.NotAvailable.IsFullDay = true;
                Resolve<ICalendarManager>().UpdateInsertEmployeeCalendar(leave);
            }

            var shown = new List<string>();
            EmployeeCalendarPresenter attached = null;
            m_session.RegisterInstance<IEmployeeCalendarView>(Quiet<IEmployeeCalendarView>()
                .On("AttachPresenter", a => { attached = (EmployeeCalendarPresenter)a[0]; return null; })
                .On("ClearCalendar", a => { shown.Add("month"); return null; })
                .On("AddCalendarEmployee", a => { shown.Add(((CalendarEmployee)a[0]).CalendarDate.Day + " " + a[1]); return null; })
                .On("Display", a => { attached.Next(); return null; }).Object);

            using (var presenter = Resolve<EmployeeCalendarPresenter>())
            {
                presenter.Display(employee.Id, month);
            }

            Assert.Equal(new[] { "month", "5 Full", "13 LeaveRequest", "month" }, shown);
        }

        [Fact]
        public void AvailabilityIsEnteredAndSaved()
        {
            Employee employee = NewEmployee("Available");
            bool editable = false;
            EmployeeAvailabilityPresenter attached = null;
            m_session.RegisterInstance<IEmployeeAvailabilityView>(Quiet<IEmployeeAvailabilityView>()
                .On("AttachPresenter", a => { attached = (EmployeeAvailabilityPresenter)a[0]; return null; })
                .On("set_IsEditEnabled", a => { editable = (bool)a[0]; return null; })
                .On("Display", a =>
                {
                    // 1 January 0001 is a Monday.
                    attached.Availability.Availability(DayOfWeek.Monday).Add(new RosterTimeSpan(900, 1230, DateTime.MinValue));
                    attached.Save();
                    return true;
                }).Object);
            m_session.RegisterInstance<IEmployeeDetailsView>(RecordView(o => o.DisplayAvailability(), new List<string>(), new List<EmployeeTypeClassification>(), new bool[1]).Object);

            InSession(() =>
            {
                using (var record = Resolve<EmployeeDetailsPresenter>())
                {
                    record.Display(Resolve<IEmployeeManager>().Retrieve(employee.Id));
                }
            });

            Assert.True(editable);
            Assert.Equal("Unavailable 09:00-12:30", Resolve<IEmployeeAvailabilityManager>().RetrieveAvailability(employee.Id).ToString(DayOfWeek.Monday));
        }

        [Fact]
        public void TheKioskDialogOffersTheSitesFaceIdKiosksWithTheirAddress()
        {
            IKioskManager kiosks = Resolve<IKioskManager>();
            var faceId = new Kiosk { Name = "FaceID", Description = "Clock", Site = m_site };
            faceId.DeviceType.Id = 5;
            var other = new Kiosk { Name = "Touch screen", Description = "Kiosk", Site = m_site };
            other.DeviceType.Id = 1;
            kiosks.Create(faceId);
            kiosks.Create(other);
            IConfiguration settings = kiosks.RetrieveKioskConfiguration(faceId);
            settings.SetProperty(KioskConfigurationSwitches.IPAddress, "192.0.2.20");
            kiosks.ConfigureKiosk(settings, faceId.ConfigurationName, m_groupId);
            var sites = new List<Area>();
            var devices = new List<Kiosk>();
            string address = null;
            EmployeeDevicePresenter attached = null;
            m_session.RegisterInstance<IEmployeeDeviceView>(Quiet<IEmployeeDeviceView>()
                .On("AttachPresenter", a => { attached = (EmployeeDevicePresenter)a[0]; return null; })
                .On("InitialiseSites", a => { sites.AddRange((IEnumerable<Area>)a[0]); return null; })
                .On("InitialiseDevices", a => { devices.AddRange((IEnumerable<Kiosk>)a[0]); return null; })
                .On("set_IPAddress", a => { address = (string)a[0]; return null; })
                .On("set_FaceId", a => null)
                .On("Display", a =>
                {
                    attached.SiteId = sites.Single().Id;
                    attached.InitialiseKioskList();
                    attached.DeviceId = devices.Single().Id;
                    attached.UpdateIPAddress();
                    return true;
                }).Object);

            using (var presenter = Resolve<EmployeeDevicePresenter>())
            {
                Assert.True(presenter.Display());
                Assert.Equal(faceId.Id, presenter.DeviceId);
            }

            Assert.Equal("Main Street", sites.Single().Description);
            Assert.Equal("FaceID", devices.Single().Name);
            Assert.Equal("192.0.2.20", address);
        }

        [Fact]
        public void ClockingSettingsAreSavedThroughTheEditEmployeeCommand()
        {
            Employee employee = NewEmployee("Clocking");
            string card = (10000 + Math.Abs(Guid.NewGuid().GetHashCode() % 80000)).ToString();
            string name = null;
            string refused = null;
            EmployeePresenter presenter = null;
            m_session.RegisterInstance<IEmployeeView>(Quiet<IEmployeeView>()
                .On("set_Presenter", a => { presenter = (EmployeePresenter)a[0]; return null; })
                .On("set_EmployeeName", a => { name = (string)a[0]; return null; })
                .On("Display", a =>
                {
                    presenter.AddCard(card);
                    presenter.SetGracePeriodEnabled(true);
                    presenter.SetGracePeriodClockOn(5);
                    refused = Assert.Throws<ArgumentOutOfRangeException>(() => presenter.SetGracePeriodClockOff(11)).ParamName;
                    return true;
                }).Object);

            var command = Resolve<EditEmployee>();
            command.EmployeeId = employee.Id;
            Assert.True(command.Execute().IsOk());

            Employee saved = Resolve<IEmployeeManager>().Retrieve(employee.Id);
            Assert.Equal("Clocking, Sam", name);
            Assert.Equal(new[] { card }, saved.Cards);
            Assert.Equal(new object[] { GracePeriodReferenceCode.Employee, 5 }, new object[] { saved.GracePeriod.ReferenceCode, saved.GracePeriod.ClockOn });
            Assert.Equal("Grace period should be between 0 and 10 minutes", refused);
        }

        [Fact]
        public void AStandardDayIsChangedSavedAndAppliedToTheCalendar()
        {
            Employee employee = NewEmployee("Weekly");
            Resolve<ICalendarManager>().InitialiseStandardWorkingWeek(employee, 1);
            var listed = new List<Employee>();
            EmployeeStandardWeekPresenter attached = null;
            DateTime weekEnding = DateTime.MinValue;
            m_session.RegisterInstance<IEmployeeStandardWeekView>(Quiet<IEmployeeStandardWeekView>()
                .On("AttachPresenter", a => { attached = (EmployeeStandardWeekPresenter)a[0]; return null; })
                .On("set_Date", a => { weekEnding = (DateTime)a[0]; return null; })
                .On("get_Date", a => weekEnding)
                .On("AddEmployee", a => { listed.Add((Employee)a[0]); return null; })
                .On("Display", a =>
                {
                    Employee shown = listed.Single(o => o.Id == employee.Id);
                    attached.SetEmployeeStandardDay(shown, WorkingHoursCategory.RDO, DayOfWeek.Monday);
                    attached.Save();
                    attached.ApplyToCalendar(shown);
                    return null;
                }).Object);

            using (var presenter = Resolve<EmployeeStandardWeekPresenter>())
            {
                presenter.Display(DateTime.Today);
            }

            Assert.Equal(WorkingHoursCategory.RDO.Id, Resolve<ICalendarManager>().RetrieveEmployeeStandardWeek(m_groupId, weekEnding)
                .Single(o => o.EmployeeId == employee.Id && o.DayOfWeek == DayOfWeek.Monday).Category.Id);
            CalendarEmployee monday = Resolve<ICalendarManager>().RetrieveEmployeeCalendars(m_groupId, weekEnding.AddDays(-6), weekEnding)
                .Single(o => o.EmployeeId == employee.Id && o.CalendarDate.DayOfWeek == DayOfWeek.Monday);
            Assert.Equal(WorkingHoursCategory.RDO.Id, monday.Category.Id);
        }

        [Fact]
        public void TheEmployeeTypeIsChangedThroughTheWizard()
        {
            Employee employee = NewEmployee("Promoted");
            Resolve<IEmployeeManager>().AddEmployeeClassification(employee.Id, new EmployeeTypeClassification(m_cookId, m_level1Id, true));
            var current = new List<EmployeeTypeClassification>();
            var offered = new List<Guid>();
            List<SQLFilterResult> records = null;
            EmployeeTypeChangeWizardPresenter attached = null;
            m_session.RegisterInstance<ISelectView>(Quiet<ISelectView>()
                .On("SetRecords", a => { records = ((IEnumerable<SQLFilterResult>)a[0]).ToList(); return null; })
                .On("get_SelectedRecords", a => records.Where(o => (Guid)o.FieldByName("Id").Value == m_chefId).ToList())
                .On("Display", a => true).Object);
            m_session.RegisterInstance<IEmployeeTypeChangeWizardView>(Quiet<IEmployeeTypeChangeWizardView>()
                .On("AttachPresenter", a => { attached = (EmployeeTypeChangeWizardPresenter)a[0]; return null; })
                .On("AddEmployeeTypeClassification", a => { current.Add((EmployeeTypeClassification)a[0]); return null; })
                .On("PromptForClassificationId", a =>
                {
                    offered.AddRange(((IEnumerable<EmployeeTypeClassification>)a[0]).Select(o => o.WageClassification.Id));
                    return m_level2Id;
                })
                .On("Display", a =>
                {
                    attached.ChangeWageAward(Resolve<IWageAwardManager>().RetrieveList().Single(o => o.Id == m_awardId));
                    attached.Next();
                    attached.Map(current.Single());
                    attached.Next();
                    attached.Save();
                    return true;
                }).Object);

            InSession(() =>
            {
                using (var presenter = Resolve<EmployeeTypeChangeWizardPresenter>())
                {
                    presenter.Display(Resolve<IEmployeeManager>().Retrieve(employee.Id));
                }
            });

            Assert.Equal(new[] { m_level1Id, m_level2Id }.OrderBy(o => o), offered.OrderBy(o => o));
            EmployeeTypeClassification changed = Resolve<IEmployeeManager>().RetrieveEmployeeClassifications(employee.Id).Single();
            Assert.Equal(new object[] { m_chefId, m_level2Id, true }, new object[] { changed.EmployeeType.Id, changed.WageClassification.Id, changed.IsFirst });
        }

        [Fact]
        public void TheGenericPickerSearchesTheEmployeeTypesOfTheWorkTypeAndAward()
        {
            var searches = new List<string[]>();
            string caption = null;
            RENDALORSelectPresenter attached = null;
            List<SQLFilterResult> records = null;
            m_session.RegisterInstance<ISelectView>(Quiet<ISelectView>()
                .On("AttachPresenter", a => { attached = (RENDALORSelectPresenter)a[0]; return null; })
                .On("set_Caption", a => { caption = (string)a[0]; return null; })
                .On("SetRecords", a =>
                {
                    records = ((IEnumerable<SQLFilterResult>)a[0]).ToList();
                    searches.Add(records.Select(o => (string)o.FieldByName("Description").Value).ToArray());
                    return null;
                })
                .On("get_SelectedRecords", a => records)
                .On("Display", a => { attached.Search("oo"); return true; }).Object);

            PromptEmployeeType prompt = null;
            InSession(() =>
            {
                prompt = Resolve<PromptEmployeeType>();
                prompt.WorkTypeId = m_fullTime.Id;
                prompt.WageAwardId = m_awardId;
                Assert.True(prompt.Execute().IsOk());
            });

            Assert.Equal("Select Employee Type Record", caption);
            Assert.Equal(new[] { new[] { "Chef", "Cook" }, new[] { "Cook" } }, searches);
            Assert.Equal(m_cookId, ((EmployeeType)prompt.Result.ReturnValue).Id);
        }

        [Fact]
        public void TheClassificationPickerOffersTheEmployeesClassificationsAndKeepsTheOneChosen()
        {
            Employee employee = NewEmployee("Picker");
            Resolve<IEmployeeManager>().AddEmployeeClassification(employee.Id, new EmployeeTypeClassification(m_cookId, m_level1Id, true));
            Resolve<IEmployeeManager>().AddEmployeeClassification(employee.Id, new EmployeeTypeClassification(m_chefId, m_level2Id, false));
            var offered = new List<EmployeeTypeClassification>();
            EmployeeTypeClassificationSelectPresenter attached = null;
            EmployeeTypeClassification first = null;
            m_session.RegisterInstance<IEmployeeTypeClassificationSelectView>(Quiet<IEmployeeTypeClassificationSelectView>()
                .On("AttachPresenter", a => { attached = (EmployeeTypeClassificationSelectPresenter)a[0]; return null; })
                .On("AddClassification", a => { offered.Add((EmployeeTypeClassification)a[0]); return null; })
                .On("Display", a =>
                {
                    first = attached.SelectedClassification;
                    attached.SelectedClassification = offered.Single(o => o.EmployeeType.Id == m_chefId);
                    return true;
                }).Object);

            using (var presenter = Resolve<EmployeeTypeClassificationSelectPresenter>())
            {
                Assert.True(presenter.Display(employee.Id));
                Assert.Equal(m_level2Id, presenter.SelectedClassification.WageClassification.Id);
            }

            Assert.Equal(new[] { "Chef", "Cook" }, offered.Select(o => o.EmployeeType.Description).OrderBy(o => o));
            Assert.Same(offered[0], first);
        }
    }
}

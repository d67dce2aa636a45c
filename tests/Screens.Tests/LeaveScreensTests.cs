using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The leave screens through their presenters, each with a test view: day and leave types, a
    /// day type, leave entitlements and one entitlement, leave requests, the leave wizard and the
    /// leave planner.
    /// </summary>
    [Collection("Program")]
    public class LeaveScreensTests
    {
        private readonly ProgramFixture m_program;

        public LeaveScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        public static string Unique(string name)
        {
            return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static DayType NewLeaveType(IUnityContainer container, bool isPaid)
        {
            var dayType = new DayType { Description = Unique("Leave"), IsLeave = true, IsLeavePaid = isPaid };
            container.Resolve<IDayTypeManager>().Create(dayType);
            return dayType;
        }

        /// <summary>
        /// A current employee of the logged-in group whose default area is a new area of a new site.
        /// </summary>
        public static Employee NewEmployee(ProgramFixture program)
        {
            var area = new Area { GroupId = program.GroupId, SiteId = Guid.NewGuid(), Description = Unique("Bar"), IsActive = true };
            program.Container.Resolve<IAreaManager>().Create(area);
            var employee = new Employee { GroupId = program.GroupId, FirstName = "Ada", LastName = Unique("Lovelace"), EmployeeStatusCode = EmploymentStatus.Current };
            employee.DefaultArea = area;
            program.Container.Resolve<IEmployeeManager>().Create(employee);
            return employee;
        }

        private T Open<T>()
        {
            return m_program.Container.Resolve<T>();
        }

        [Fact]
        public void DayTypesSavePaidLeaveAndShowInactiveOnRequest()
        {
            var manager = Open<IDayTypeManager>();
            DayType annual = NewLeaveType(m_program.Container, false);
            var retired = new DayType { Description = Unique("Retired"), IsLeave = true, Active = false };
            manager.Create(retired);

            LeaveSettingPresenter presenter = null;
            var listed = new List<DayType>();
            var view = TestViews.Quiet<ILeaveSettingsView>()
                .On("AttachPresenter", a => { presenter = (LeaveSettingPresenter)a[0]; return null; })
                .On("AddDayType", a => { listed.Add((DayType)a[0]); return null; })
                .On("Display", a =>
                {
                    presenter.UpdateDayTypeIsLeavePaid(listed.Single(o => o.Id == annual.Id), true);
                    Assert.True(presenter.RequiresSave);
                    presenter.Save();

                    DayType hidden = listed.Single(o => o.Id == retired.Id);
                    Assert.False(presenter.IsVisible(hidden));
                    presenter.SetShowAll(true);
                    Assert.True(presenter.IsVisible(hidden));
                    return null;
                });

            // The screen needs the group's payroll product, which the Registration screen saves.
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.Xero);
            session.RegisterInstance(view.Object);

            using (var settings = session.Resolve<LeaveSettingPresenter>())
            {
                settings.DisplayDayTypes(DayTypeListType.AllDayTypes);
            }

            Assert.True(manager.RetrieveList(DayTypeListType.Leave).Single(o => o.Id == annual.Id).IsLeavePaid);
        }

        [Fact]
        public void DayTypeIsCreatedAndADuplicateDescriptionIsRefused()
        {
            string description = Unique("Long service");
            string message = null;
            bool saved = false;
            LeaveEditorPresenter editor = null;
            var view = TestViews.Quiet<ILeaveEditorView>()
                .On("AttachPresenter", a => { editor = (LeaveEditorPresenter)a[0]; return null; })
                .On("Display", a =>
                {
                    editor.SetDescription(description);
                    editor.SetPaidLeave(true);
                    editor.SetActive(true);
                    saved = editor.Save();
                    return saved;
                })
                .On("DisplayMessage", a => { message = (string)a[0]; return null; });
            m_program.Container.RegisterInstance(view.Object);

            using (var presenter = Open<LeaveEditorPresenter>())
            {
                presenter.Display(new DayType { IsLeave = true });
            }

            Assert.True(saved);
            DayType created = Open<IDayTypeManager>().RetrieveActiveList(DayTypeListType.Leave).Single(o => o.Description == description);
            Assert.True(created.IsLeavePaid);

            using (var presenter = Open<LeaveEditorPresenter>())
            {
                presenter.Display(new DayType { IsLeave = true });
            }

            Assert.False(saved);
            Assert.StartsWith("Day type with the entered description already exists", message);
        }

        [Fact]
        public void EntitlementListDeletesOnlyEntitlementsNoEmployeeHas()
        {
            var entitlements = Open<ILeaveEntitlementManager>();
            DayType annual = NewLeaveType(m_program.Container, true);
            var unused = new LeaveEntitlement { Description = Unique("Unused"), DayType = annual, RuleType = LeaveEntitlementRuleType.HoursPerYear, RuleAmount = 152 };
            var held = new LeaveEntitlement { Description = Unique("Held"), DayType = annual, RuleType = LeaveEntitlementRuleType.HoursPerYear, RuleAmount = 76 };
            entitlements.Persist(unused);
            entitlements.Persist(held);
            Open<IEmployeeManager>().AddEntitlement(NewEmployee(m_program).Id, new EmployeeLeaveEntitlement { Entitlement = held, StartDate = new DateTime(2030, 1, 1) });

            LeaveEntitlementListPresenter presenter = null;
            List<LeaveEntitlement> shown = null;
            var view = TestViews.Quiet<ILeaveEntitlementListView>()
                .On("AttachPresenter", a => { presenter = (LeaveEntitlementListPresenter)a[0]; return null; })
                .On("SetLeaveEntitlementList", a => { shown = ((IEnumerable<LeaveEntitlement>)a[0]).ToList(); return null; })
                .On("Display", a =>
                {
                    LeaveEntitlement listed = shown.Single(o => o.Id == unused.Id);
                    Assert.Equal(annual.Description, listed.DayType.Description);
                    Assert.True(presenter.IsLinked(shown.Single(o => o.Id == held.Id)));
                    Assert.False(presenter.IsLinked(listed));
                    presenter.Delete(listed);
                    return null;
                });
            m_program.Container.RegisterInstance(view.Object);

            using (var list = Open<LeaveEntitlementListPresenter>())
            {
                list.Display();
            }

            Assert.DoesNotContain(shown, o => o.Id == unused.Id);
            Assert.Null(entitlements.Retrieve(unused.Id));
        }

        [Fact]
        public void EntitlementIsAddedThenEditedWithTheDaysWhoseHoursApply()
        {
            DayType annual = NewLeaveType(m_program.Container, true), sick = NewLeaveType(m_program.Container, true);
            string description = Unique("Accrues on shifts");
            LeaveEntitlement shown = null;
            LeaveEntitlementEditorPresenter editor = null;
            var view = TestViews.Quiet<ILeaveEntitlementEditorView>()
                .On("AttachPresenter", a => { editor = (LeaveEntitlementEditorPresenter)a[0]; return null; })
                .On("get_Entitlement", a => shown)
                .On("set_Entitlement", a => { shown = (LeaveEntitlement)a[0]; return null; })
                .On("Display", a => { editor.Apply(); return true; });
            m_program.Container.RegisterInstance(view.Object);

            shown = new LeaveEntitlement { Description = description, DayType = annual, RuleType = LeaveEntitlementRuleType.OnlyCertainDaysApply, RuleAmount = 7.69m };
            shown.AddApplicableHour(sick);
            using (var presenter = Open<LeaveEntitlementEditorPresenter>())
            {
                presenter.AddNew();
            }

            var entitlements = Open<ILeaveEntitlementManager>();
            LeaveEntitlement saved = entitlements.RetrieveList().Single(o => o.Description == description);
            shown = null;
            using (var presenter = Open<LeaveEntitlementEditorPresenter>())
            {
                saved.RuleAmount = 8m;
                presenter.EditExisting(saved);
            }

            Assert.Equal(sick.Id, shown.ApplicableHours.Single().Id);
            LeaveEntitlement edited = entitlements.RetrieveList().Single(o => o.Description == description);
            Assert.Equal(new object[] { saved.Id, annual.Id, 8m, sick.Id }, new object[] { edited.Id, edited.DayType.Id, edited.RuleAmount, edited.ApplicableHours.Single().Id });
        }

        [Fact]
        public void LeaveRequestsAreApprovedIntoTheCalendarOrDeniedWithAReason()
        {
            Employee employee = NewEmployee(m_program);
            DayType annual = NewLeaveType(m_program.Container, true);
            var requests = Open<IEmployeeLeaveRequestManager>();
            DateTime monday = new DateTime(2031, 3, 3);
            var holiday = new EmployeeLeaveRequest { GroupId = m_program.GroupId, Employee = employee, DayType = annual, FromDateTime = monday, ToDateTime = monday.AddDays(1), RequestedDateTime = DateTime.Now, RequestReason = "Beach" };
            var party = new EmployeeLeaveRequest { GroupId = m_program.GroupId, Employee = employee, DayType = annual, FromDateTime = monday.AddDays(7), ToDateTime = monday.AddDays(7), RequestedDateTime = DateTime.Now, RequestReason = "Party" };
            requests.Save(holiday);
            requests.Save(party);

            bool confirmed = false;
            var denial = TestViews.Quiet<ILeaveRequestDenialView>()
                .On("Display", a => confirmed)
                .On("get_DenialReason", a => "Short staffed");
            m_program.Container.RegisterInstance(denial.Object);

            LeaveRequestListPresenter presenter = null;
            var shown = new List<EmployeeLeaveRequest>();
            var view = TestViews.Quiet<ILeaveRequestListView>()
                .On("AttachPresenter", a => { presenter = (LeaveRequestListPresenter)a[0]; return null; })
                .On("AddLeaveRequest", a => { shown.Add((EmployeeLeaveRequest)a[0]); return null; })
                .On("Display", a =>
                {
                    EmployeeLeaveRequest approved = shown.Single(o => o.Id == holiday.Id), denied = shown.Single(o => o.Id == party.Id);
                    Assert.True(presenter.Approve(approved));
                    Assert.False(presenter.Deny(denied));
                    Assert.Equal(EmployeeLeaveRequestApprovalStatus.Unapproved, denied.ApprovalStatus);
                    confirmed = true;
                    Assert.True(presenter.Deny(denied));

                    presenter.StatusFilterIndex = (int)EmployeeLeaveRequestApprovalStatus.Denied;
                    Assert.True(presenter.IsVisible(denied));
                    Assert.False(presenter.IsVisible(approved));
                    return true;
                });
            m_program.Container.RegisterInstance(view.Object);

            using (var list = Open<LeaveRequestListPresenter>())
            {
                list.Display();
            }

            List<EmployeeLeaveRequest> saved = requests.RetrieveList(m_program.GroupId, m_program.User).ToList();
            Assert.Equal(EmployeeLeaveRequestApprovalStatus.Approved, saved.Single(o => o.Id == holiday.Id).ApprovalStatus);
            EmployeeLeaveRequest read = saved.Single(o => o.Id == party.Id);
            Assert.Equal(new object[] { EmployeeLeaveRequestApprovalStatus.Denied, "Short staffed" }, new object[] { read.ApprovalStatus, read.DenialReason });

            var calendar = Open<ICalendarManager>();
            Assert.Equal(new[] { annual.Id, annual.Id }, new[] { monday, monday.AddDays(1) }.Select(o => calendar.RetrieveEmployeeCalendar(employee.Id, o).NotAvailable.DayType.Id));
            Assert.Null(calendar.RetrieveEmployeeCalendar(employee.Id, monday.AddDays(7)));
        }

        [Fact]
        public void FullTimeEmployeesLeaveIsApprovedOnItsStandardWeek()
        {
            Employee employee = NewEmployee(m_program);
            employee.WorkType = Open<IWorkTypeManager>().Retrieve((int)WorkTypeCode.FullTime);
            Open<IEmployeeManager>().Update(employee.Id, employee);
            var calendar = Open<ICalendarManager>();
            calendar.InitialiseStandardWorkingWeek(employee, Open<IConfiguration>().GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount));
            DateTime monday = new DateTime(2031, 4, 7);
            var request = new EmployeeLeaveRequest { GroupId = m_program.GroupId, Employee = employee, DayType = NewLeaveType(m_program.Container, true), FromDateTime = monday, ToDateTime = monday, RequestedDateTime = DateTime.Now };
            Open<IEmployeeLeaveRequestManager>().Save(request);
            LeaveRequestListPresenter presenter = null;
            var shown = new List<EmployeeLeaveRequest>();
            var view = TestViews.Quiet<ILeaveRequestListView>()
                .On("AttachPresenter", a => { presenter = (LeaveRequestListPresenter)a[0]; return null; })
                .On("AddLeaveRequest", a => { shown.Add((EmployeeLeaveRequest)a[0]); return null; })
                .On("Display", a => presenter.Approve(shown.Single(o => o.Id == request.Id)));
            m_program.Container.RegisterInstance(view.Object);

            using (var list = Open<LeaveRequestListPresenter>())
            {
                list.Display();
            }

            Assert.Equal(WorkingHoursCategory.Normal.Id, calendar.RetrieveEmployeeCalendar(employee.Id, monday).Category.Id);
        }

        [Fact]
        public void WizardGivesPaidLeaveCostedToTheEmployeesArea()
        {
            Employee employee = NewEmployee(m_program);
            DayType annual = NewLeaveType(m_program.Container, true);
            DateTime day = new DateTime(2031, 3, 4);

            LeaveWizardPresenter wizard = null;
            var types = new List<DayType>();
            string summary = null;
            var view = TestViews.Quiet<ILeaveView>()
                .Keeping("Text", "IsPaidInAdvance", "StartDayOfWeek", "Area", "EndLeave", "StartLeave", "IsEmployeeOnLeave", "IsFixedArea", "IsForMultipleDates",
                    "IsFullDayLeave", "IsLeavePaid", "LeavePaidInWeek", "LeaveCode", "LeaveDate", "IsCertificateRequired")
                .On("AttachPresenter", a => { wizard = (LeaveWizardPresenter)a[0]; return null; })
                .On("AddDayType", a => { types.Add((DayType)a[0]); return null; })
                .On("UpdateSummary", a => { summary = (string)a[0]; return null; })
                .On("Display", a =>
                {
                    wizard.SetEmployeeOnLeave(true);
                    wizard.SetLeaveCode(types.Single(o => o.Id == annual.Id));
                    wizard.SetLeavePaid(true);
                    return true;
                });
            m_program.Container.RegisterInstance(view.Object);

            Leave leave;
            using (var presenter = Open<LeaveWizardPresenter>())
            {
                leave = presenter.Edit(day, new Leave(), Open<IEmployeeManager>().Retrieve(employee.Id));
            }

            Assert.Equal(new object[] { annual.Id, true, true, employee.DefaultArea.Id }, new object[] { leave.DayType.Id, leave.IsPaid, leave.IsFullDay, leave.Area.Id });
            Assert.Contains("Is on PAID '" + annual.Description + "'", summary);
        }

        [Fact]
        public void PlannerShowsTheSiteForWhoMayEdit()
        {
            Guid siteId = Guid.NewGuid(), shown = Guid.Empty;
            var view = TestViews.Quiet<ILeavePlannerView>()
                .Keeping("CanEdit")
                .On("Display", a => { shown = (Guid)a[0]; return null; });
            m_program.Container.RegisterInstance(view.Object);

            using (var planner = Open<LeavePlannerPresenter>())
            {
                planner.Display(siteId);
            }

            Assert.Equal(siteId, shown);
            Assert.True(view.Object.CanEdit);
        }
    }
}

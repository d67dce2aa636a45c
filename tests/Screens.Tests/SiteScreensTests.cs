using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Commands;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using WorkforceManagement.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The sites and areas screens: a site, its departments and cost centres through their editors,
    /// the tree of a site with what an area keeps there, the area picker and an area's clocking
    /// settings, each through its presenter as the forms drive it.
    /// </summary>
    [Collection("Program")]
    public class SiteScreensTests
    {
        private readonly ProgramFixture m_program;

        public SiteScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        public static string NewName(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// A test view that answers every member with its type's default; On gives other answers.
        /// </summary>
        public static Fake<T> View<T>()
        {
            var view = new Fake<T>();
            foreach (var method in typeof(T).GetMethods())
            {
                Type type = method.ReturnType;
                view.On(method.Name, a => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
            }

            return view.On("Dispose", a => null);
        }

        /// <summary>
        /// Keeps the first argument of a call under the name given.
        /// </summary>
        public static Func<object[], object> Keep(Dictionary<string, object> kept, string name)
        {
            return a => { kept[name] = a[0]; return null; };
        }

        /// <summary>
        /// The session of a new group that pays through MYOB PowerPay and is licensed for the sites
        /// given, as the Registration screen saves them.
        /// </summary>
        private IUnityContainer Session(int maxSiteCount)
        {
            Guid groupId = Guid.NewGuid();
            var settings = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId);
            settings.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)PayrollInterfaceType.MyobPowerPay);
            settings.SetProperty(SiteSettingConfigSwitches.RegistrationMaxSiteCount, maxSiteCount);
            settings.Save();
            IUnityContainer session = m_program.Container.CreateChildContainer();
            Program.StartSession(session, groupId, m_program.User);
            return session;
        }

        /// <summary>
        /// A site made as the site editor makes it: open Monday to Friday for ten hours from 06:00.
        /// </summary>
        public static Area NewSite(IUnityContainer container, string name)
        {
            container.RegisterInstance<ISiteEditView>(View<ISiteEditView>()
                .On("get_Description", a => name).On("get_HoursOfOperation", a => 10m).On("get_StartHour", a => 6)
                .On("IsWorkingOnDayOfWeek", a => (DayOfWeek)a[0] != DayOfWeek.Saturday && (DayOfWeek)a[0] != DayOfWeek.Sunday)
                .On("Display", a => true).Object);
            using (var presenter = container.Resolve<SiteEditPresenter>())
            {
                return presenter.New();
            }
        }

        public static Area NewDepartment(IUnityContainer container, Area site, string name)
        {
            container.RegisterInstance<IDepartmentEditView>(View<IDepartmentEditView>()
                .On("get_Description", a => name).On("Display", a => true).Object);
            using (var presenter = container.Resolve<DepartmentEditPresenter>())
            {
                return presenter.New(site.Id, site.Id);
            }
        }

        private IAreaManager Areas
        {
            get { return m_program.Container.Resolve<IAreaManager>(); }
        }

        [Fact]
        public void SiteIsCreatedWithItsHoursDaysAndRevenueStreamAndRenamed()
        {
            string name = NewName("Harbour");
            Area site = NewSite(m_program.Container, name);

            Area read = Areas.RetrieveSite(site.Id);
            Assert.Equal(name, read.Description);
            Assert.Equal(AreaType.Site, read.AreaType);
            Assert.Equal(m_program.GroupId, read.GroupId);
            SiteTarget target = m_program.Container.Resolve<ISiteTargetReader>().RetrieveSiteTargetForArea(site.Id);
            Assert.Equal(600, target.OperationalMinutes);
            Assert.Equal(6, target.AreaStartOfDay.Hour);
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday }, target.DaysWorking.OrderBy(o => o).ToArray());
            Assert.Equal(name, m_program.Container.Resolve<IRevenueStreamManager>().RetrieveRevenueStreamList(site.Id).Description);

            var shown = new Dictionary<string, object>();
            string newName = NewName("Marina");
            m_program.Container.RegisterInstance<ISiteEditView>(View<ISiteEditView>()
                .On("set_Description", Keep(shown, "Description")).On("set_HoursOfOperation", Keep(shown, "Hours"))
                .On("get_Description", a => newName).On("get_HoursOfOperation", a => 12m).On("get_StartHour", a => 7)
                .On("IsWorkingOnDayOfWeek", a => true).On("Display", a => true).Object);
            using (var presenter = m_program.Container.Resolve<SiteEditPresenter>())
            {
                presenter.Edit(site.Id);
            }

            Assert.Equal(name, shown["Description"]);
            Assert.Equal(10m, shown["Hours"]);
            Assert.Equal(newName, Areas.Retrieve(site.Id).Description);
            Assert.Equal(7, Areas.Retrieve(site.Id).AreaStartOfDay.Hour);
            Assert.Equal(7, m_program.Container.Resolve<ISiteTargetReader>().RetrieveSiteTargetForArea(site.Id).DaysWorking.Count);
        }

        [Fact]
        public void SiteEditorRefusesANameAnAreaOfTheSiteHasAndHoursOutOfRange()
        {
            Area site = NewSite(m_program.Container, NewName("Harbour"));
            string kitchen = NewName("Kitchen");
            NewDepartment(m_program.Container, site, kitchen);

            SiteEditPresenter presenter = null;
            string description = kitchen;
            decimal hours = 10m;
            var answers = new List<bool>();
            m_program.Container.RegisterInstance<ISiteEditView>(View<ISiteEditView>()
                .On("get_Description", a => description).On("get_HoursOfOperation", a => hours)
                .On("Display", a =>
                {
                    answers.Add(presenter.IsExistingArea());
                    description = site.Description;
                    answers.Add(presenter.IsExistingArea());
                    answers.Add(presenter.IsValidHoursOfOperation());
                    hours = Area.MaxWorkingHours + 1;
                    answers.Add(presenter.IsValidHoursOfOperation());
                    return false;
                }).Object);
            using (presenter = m_program.Container.Resolve<SiteEditPresenter>())
            {
                Assert.Null(presenter.Edit(site.Id));
            }

            Assert.Equal(new[] { true, false, true, false }, answers);
            Assert.Equal(site.Description, Areas.Retrieve(site.Id).Description);
        }

        [Fact]
        public void DepartmentsAreAddedUnderTheSiteRenamedAndADuplicateNameIsFound()
        {
            Area site = NewSite(m_program.Container, NewName("Harbour"));
            string kitchen = NewName("Kitchen");
            string bar = NewName("Bar");
            Area department = NewDepartment(m_program.Container, site, kitchen);
            NewDepartment(m_program.Container, site, bar);

            Area read = Areas.RetrieveSite(site.Id);
            Assert.Equal(new[] { bar, kitchen }.OrderBy(o => o), read.Children.Select(o => o.Description));
            Assert.All(read.Children, o => Assert.Equal(AreaType.Department, o.AreaType));
            Assert.NotNull(m_program.Container.Resolve<ISiteTargetReader>().RetrieveSiteTargetForArea(department.Id));

            DepartmentEditPresenter presenter = null;
            string description = bar;
            bool existing = false;
            m_program.Container.RegisterInstance<IDepartmentEditView>(View<IDepartmentEditView>()
                .On("get_Description", a => description)
                .On("Display", a =>
                {
                    existing = presenter.IsExistingArea();
                    description = NewName("Restaurant");
                    return !presenter.IsExistingArea();
                }).Object);
            using (presenter = m_program.Container.Resolve<DepartmentEditPresenter>())
            {
                presenter.Edit(department.Id);
            }

            Assert.True(existing);
            Assert.Equal(description, Areas.Retrieve(department.Id).Description);
        }

        [Fact]
        public void CostCentreIsAddedUnderADepartmentWithItsDaysAndEmployeeTypes()
        {
            Area site = NewSite(m_program.Container, NewName("Harbour"));
            Area department = NewDepartment(m_program.Container, site, NewName("Kitchen"));
            var employeeType = new EmployeeType { Description = NewName("Chef") };
            m_program.Container.Resolve<IEmployeeTypeManager>().Create(employeeType);

            var canWork = new Dictionary<DayOfWeek, bool>();
            string name = NewName("Pastry");
            m_program.Container.RegisterInstance<ICostCenterEditView>(View<ICostCenterEditView>()
                .On("SetCanWorkOnDayOfWeek", a => { canWork[(DayOfWeek)a[0]] = (bool)a[1]; return null; })
                .On("get_Description", a => name).On("get_Abbreviation", a => "PASTRY").On("get_IsActive", a => true)
                .On("get_HoursOfOperation", a => 4m).On("get_StartHour", a => 8).On("get_IsSpecificEmployeeType", a => true)
                .On("IsWorkingOnDayOfWeek", a => (DayOfWeek)a[0] == DayOfWeek.Monday)
                .On("get_SelectedEmployeeTypes", a => new Collection<EmployeeType> { employeeType })
                .On("Display", a => true).Object);
            Area costCentre;
            using (var presenter = m_program.Container.Resolve<CostCenterEditPresenter>())
            {
                costCentre = presenter.New(department.Id, site.Id);
            }

            Assert.False(canWork[DayOfWeek.Sunday]);
            Assert.True(canWork[DayOfWeek.Monday]);
            Area read = Areas.RetrieveSite(site.Id).Children.Single().Children.Single();
            Assert.Equal(costCentre.Id, read.Id);
            Assert.Equal(AreaType.CostCenter, read.AreaType);
            Assert.Equal("PASTRY", read.Abbreviation);
            Assert.True(read.IsSpecificEmployeeType);
            Assert.Equal(employeeType.Id, Areas.RetrieveEmployeeTypes(costCentre.Id).Single().Id);
            SiteTarget target = m_program.Container.Resolve<ISiteTargetReader>().RetrieveSiteTargetForArea(costCentre.Id);
            Assert.Equal(240, target.OperationalMinutes);
            Assert.Equal(new[] { DayOfWeek.Monday }, target.DaysWorking.ToArray());
        }

        [Fact]
        public void SiteTreeShowsTheSiteAndKeepsWhatAnAreaHasThere()
        {
            IUnityContainer session = Session(0);
            Area site = NewSite(session, NewName("Harbour"));
            Area department = NewDepartment(session, site, NewName("Kitchen"));
            RevenueStream siteStream = session.Resolve<IRevenueStreamManager>().RetrieveRevenueStreamList(site.Id);

            SiteEditorPresenter presenter = null;
            var shown = new Dictionary<string, object>();
            var rows = new List<RevenueStream>();
            var answers = new List<object>();
            session.RegisterInstance<ISiteEditorView>(View<ISiteEditorView>()
                .On("DisplaySite", Keep(shown, "Site")).On("set_CanAddSites", Keep(shown, "CanAddSites"))
                .On("AddSiteRevenueStream", Keep(shown, "Streams")).On("set_PayrollCode", Keep(shown, "PayrollCode"))
                .On("AddNewRevenueStream", a => { rows.Add((RevenueStream)a[0]); return null; })
                .On("get_RevenueStreams", a => rows).On("get_TargetApplicationType", a => TargetType.Percentage).On("get_WageCost", a => 25m)
                .On("get_PayrollCode", a => "KITCH")
                .On("Display", a =>
                {
                    presenter.SelectArea(department);
                    answers.Add(presenter.ValidateDepartmentCode("KITCHEN"));
                    answers.Add(presenter.ValidateDepartmentCode("KITCH"));
                    presenter.NewRevenueStream();
                    rows.Last().Id = siteStream.Id;
                    presenter.UpdateRevenueStreamPercentage(rows.Last(), 0.5m);
                    Assert.Throws<InvalidOperationException>(() => presenter.UpdateRevenueStreamPercentage(rows.Last(), 10m));
                    answers.Add(presenter.Save());
                    presenter.SelectArea(department);
                    answers.Add(shown["PayrollCode"]);
                    return true;
                }).Object);
            using (presenter = session.Resolve<SiteEditorPresenter>())
            {
                presenter.DisplaySite(site.Id);
            }

            Assert.Equal(department.Id, ((Area)shown["Site"]).Children.Single().Id);
            Assert.Equal(siteStream.Id, ((RevenueStream)shown["Streams"]).Id);
            Assert.False((bool)shown["CanAddSites"]);
            Assert.Equal(new object[] { "Department code is too long.\nPlease provide some text, no longer than 6 characters.", string.Empty, true, "KITCH" }, answers);
            RevenueStream kept = session.Resolve<IAreaManager>().RetrieveAreaRevenueStreams(department.Id).Single();
            Assert.Equal(siteStream.Id, kept.Id);
            Assert.Equal(0.5m, kept.RevenuePercent);
            Assert.Equal(0.25m, session.Resolve<ISiteTargetReader>().RetrieveSiteTargetForArea(department.Id).TargetWageCostPercentage);
        }

        [Fact]
        public void SitesMayBeAddedOnlyUpToTheLicencedCount()
        {
            IUnityContainer session = Session(2);
            var canAddSites = new List<bool>();
            session.RegisterInstance<ISiteEditorView>(View<ISiteEditorView>()
                .On("set_CanAddSites", a => { canAddSites.Add((bool)a[0]); return null; }).Object);
            Area first = NewSite(session, NewName("Harbour"));
            using (var presenter = session.Resolve<SiteEditorPresenter>())
            {
                presenter.DisplaySite(first.Id);
            }

            NewSite(session, NewName("Marina"));
            using (var presenter = session.Resolve<SiteEditorPresenter>())
            {
                presenter.DisplaySite(first.Id);
            }

            Assert.Equal(new[] { true, false }, canAddSites);
        }

        [Fact]
        public void AreaPickerReturnsTheAreaPickedOfTheTypeAsked()
        {
            Area site = NewSite(m_program.Container, NewName("Harbour"));
            Area department = NewDepartment(m_program.Container, site, NewName("Kitchen"));

            AreaTreeSelectPresenter presenter = null;
            var selectionEnabled = new List<bool>();
            Area shown = null;
            m_program.Container.RegisterInstance<IAreaTreeSelectView>(View<IAreaTreeSelectView>()
                .On("set_IsSelectionEnabled", a => { selectionEnabled.Add((bool)a[0]); return null; })
                .On("AddHierachy", a => { shown = (Area)a[0]; return null; })
                .On("Display", a =>
                {
                    presenter.Select(shown);
                    presenter.Select(shown.Children.Single());
                    return true;
                }).Object);
            using (presenter = m_program.Container.Resolve<AreaTreeSelectPresenter>())
            {
                Assert.Equal(department.Id, presenter.Search(site.Id, AreaType.Department).Id);
            }

            Assert.Equal(site.Id, shown.Id);
            Assert.Equal(new[] { false, false, true }, selectionEnabled);
        }

        [Fact]
        public void AreaClockingSettingsAreKeptThroughTheEditAreaCommandAndOutOfRangeRefused()
        {
            Area site = NewSite(m_program.Container, NewName("Harbour"));
            Area department = NewDepartment(m_program.Container, site, NewName("Kitchen"));

            AreaPresenter presenter = null;
            m_program.Container.RegisterInstance<IAreaView>(View<IAreaView>()
                .On("set_Presenter", a => { presenter = (AreaPresenter)a[0] ?? presenter; return null; })
                .On("Display", a =>
                {
                    presenter.SetGracePeriodEnabled(true);
                    presenter.SetGracePeriodClockOn(5);
                    presenter.SetGracePeriodClockOff(3);
                    presenter.SetGracePeriodTotalBreak(2);
                    presenter.SetGracePeriodStartIncrement(15);
                    presenter.SetGracePeriodEndIncrement(15);
                    presenter.SetGracePeriodBreakLengthIncrement(5);
                    Assert.Throws<ArgumentOutOfRangeException>(() => presenter.SetGracePeriodClockOn(11));
                    Assert.Throws<ArgumentOutOfRangeException>(() => presenter.SetGracePeriodEndIncrement(61));
                    return true;
                }).Object);
            var command = m_program.Container.Resolve<EditArea>();
            command.AreaId = department.Id;
            command.Execute();

            GracePeriod read = Areas.Retrieve(department.Id).GracePeriod;
            Assert.Equal(department.Id, read.ReferenceId);
            Assert.Equal(new[] { 5, 3, 2, 15, 15, 5 }, new[] { read.ClockOn, read.ClockOff, read.TotalLength, read.StartIncrement, read.EndIncrement, read.BreakLengthIncrement });
        }
    }
}

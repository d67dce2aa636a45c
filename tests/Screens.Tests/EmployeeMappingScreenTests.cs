using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Services.Tests;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Solvevio;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The point of sale user screen: the Solvevio POS database's users read into Workforce and
    /// employees linked to them, through its presenter on a Solvevio database of this run.
    /// </summary>
    [Collection("Program")]
    public class EmployeeMappingScreenTests : IClassFixture<SolvevioDatabase>
    {
        private readonly ProgramFixture m_program;
        private readonly SolvevioDatabase m_pos;
        private readonly IUnityContainer m_container;

        public EmployeeMappingScreenTests(ProgramFixture program, SolvevioDatabase pos)
        {
            m_program = program;
            m_pos = pos;
            // The importer on this run's Solvevio database, as the data link file names it to the program.
            m_container = program.Container.CreateChildContainer();
            m_container.RegisterType<SolvevioDataImporter>(new InjectionConstructor(pos.ConnectionString,
                typeof(IRevenueSiteManager), typeof(IRevenueLocationManager), typeof(IRevenueGroupManager), typeof(IPointOfSaleUserManager)));
        }

        private static int NewUserId()
        {
            return 100000 + Math.Abs(Guid.NewGuid().GetHashCode() % 100000000);
        }

        private Employee NewEmployee(string lastName)
        {
            var employee = new Employee { GroupId = m_program.GroupId, FirstName = "Sam", LastName = lastName + " " + Guid.NewGuid().ToString("N").Substring(0, 6), EmployeeStatusCode = EmploymentStatus.Current };
            m_program.Container.Resolve<IEmployeeManager>().Create(employee);
            return employee;
        }

        [Fact]
        public void UsersAreReadFromSolvevioAndTwoEmployeesLinked()
        {
            int ann = NewUserId(), bob = NewUserId(), unnamed = NewUserId();
            m_pos.Execute("INSERT INTO Users (UserId, ShortName, SiteId, Active) VALUES (@p0, 'Ann', 1, 1), (@p1, 'Bob', 1, 1), (@p2, NULL, 1, 1)", ann, bob, unnamed);
            Employee first = NewEmployee("Lee"), second = NewEmployee("Stone");
            var employees = new List<Employee>();
            var users = new List<PointOfSaleUser>();
            EmployeeMappingPresenter attached = null;
            var view = TestViews.Quiet<IEmployeeMappingView>().Keeping("RemoteOnly")
                .On("AttachPresenter", a => { attached = (EmployeeMappingPresenter)a[0]; return null; })
                .On("AddEmployee", a => { employees.Add((Employee)a[0]); return null; })
                .On("AddUser", a => { users.Add((PointOfSaleUser)a[0]); return null; })
                .On("ClearRemoteUsers", a => { users.Clear(); return null; })
                .On("Display", a =>
                {
                    attached.ReloadSolvevioUsers();
                    attached.Link(employees.Single(o => o.Id == first.Id), users.Single(o => o.UserId == ann));
                    attached.Link(employees.Single(o => o.Id == second.Id), users.Single(o => o.UserId == bob));
                    return true;
                });
            m_container.RegisterInstance<IEmployeeMappingView>(view.Object);

            using (var presenter = m_container.Resolve<EmployeeMappingPresenter>())
            {
                presenter.Display();
            }

            Assert.Equal("Ann", users.Single(o => o.UserId == ann).ShortName);
            Assert.DoesNotContain(users, o => o.UserId == unnamed);
            IEmployeeManager manager = m_program.Container.Resolve<IEmployeeManager>();
            IPointOfSaleUserManager posUsers = m_program.Container.Resolve<IPointOfSaleUserManager>();
            Assert.Equal(ann, posUsers.RetrieveFromEmployeeId(first.Id).UserId);
            Assert.Equal(bob, posUsers.RetrieveFromEmployeeId(second.Id).UserId);
            Assert.True(manager.Retrieve(first.Id).IntegratedPointOfSale);
        }

        [Fact]
        public void LinkedAndRemovedUsersAreLeftOutUnlessAllAreShownAndThePickerGivesTheUserChosen()
        {
            int kept = NewUserId(), gone = NewUserId();
            IPointOfSaleUserManager posUsers = m_program.Container.Resolve<IPointOfSaleUserManager>();
            posUsers.Create(new PointOfSaleUser { UserId = gone, ShortName = "Gone", IsRemoved = true });
            var user = new PointOfSaleUser { UserId = kept, ShortName = "Kept" };
            posUsers.Create(user);
            Employee linked = NewEmployee("Linked");
            m_program.Container.Resolve<IEmployeeManager>().IntegrateWithPointOfSale(linked.Id, user.Id, true);

            var users = new List<PointOfSaleUser>();
            var employees = new List<Employee>();
            var selectedEmployees = new List<Guid>();
            EmployeeMappingPresenter attached = null;
            Func<object[], object> displayed = null;
            var view = TestViews.Quiet<IEmployeeMappingView>().Keeping("RemoteOnly")
                .On("AttachPresenter", a => { attached = (EmployeeMappingPresenter)a[0]; return null; })
                .On("AddUser", a => { users.Add((PointOfSaleUser)a[0]); return null; })
                .On("AddEmployee", a => { employees.Add((Employee)a[0]); return null; })
                .On("SelectEmployee", a => { selectedEmployees.Add((Guid)a[0]); return null; })
                .On("Display", a => displayed(a));
            m_container.RegisterInstance<IEmployeeMappingView>(view.Object);

            displayed = a =>
            {
                Employee shown = employees.Single(o => o.Id == linked.Id);
                PointOfSaleUser listed = users.Single(o => o.UserId == kept);
                Assert.False(attached.IsVisible(shown));
                Assert.False(attached.IsVisible(listed));
                Assert.False(attached.IsVisible(users.Single(o => o.UserId == gone)));
                attached.DisplayAll = true;
                Assert.True(attached.IsVisible(shown));
                Assert.True(attached.IsVisible(listed));
                return true;
            };
            using (var presenter = m_container.Resolve<EmployeeMappingPresenter>())
            {
                presenter.Display();
            }

            // The picker that an employee's details open: the users only, the one selected given back.
            employees.Clear();
            users.Clear();
            displayed = a =>
            {
                attached.SelectUser(users.Single(o => o.UserId == kept));
                return true;
            };
            PointOfSaleUser picked;
            using (var presenter = m_container.Resolve<EmployeeMappingPresenter>())
            {
                picked = presenter.Display(true);
            }

            Assert.True(view.Object.RemoteOnly);
            Assert.Empty(employees);
            Assert.Equal(kept, picked.UserId);
            Assert.Equal(new[] { user.Id }, selectedEmployees);
        }
    }
}

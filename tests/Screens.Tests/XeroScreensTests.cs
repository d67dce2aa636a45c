using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DevDefined.OAuth.Framework;
using Microsoft.Practices.Unity;
using PayrollInterfaces.Tests;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using Workforce.Views.Presenters;
using Workforce.Views.XeroPayrollExport;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The Xero screens of a group whose payroll product is Xero, against the Xero API stand-in: the
    /// export of a finalised week's timesheets, the import of Xero's pay items as item codes, and
    /// the links of the group's employees to Xero's.
    /// </summary>
    [Collection("Program")]
    public class XeroScreensTests : IClassFixture<XeroApiFixture>
    {
        private static readonly DateTime Weekending = new DateTime(2024, 7, 14);
        private static readonly IToken Token = new TokenBase { Token = "access-token", TokenSecret = "access-secret" };

        private readonly ProgramFixture m_program;
        private readonly Guid m_groupId = Guid.NewGuid();

        public XeroScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// A session of the test's group with Xero chosen and the week's pay allowed up to
        /// maxTargetPayAmount; the user's authorisation in Xero gives the test's access token.
        /// </summary>
        private IUnityContainer Session(decimal maxTargetPayAmount = 100000m)
        {
            var settings = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, m_groupId);
            settings.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)PayrollInterfaceType.Xero);
            settings.SetProperty(SiteSettingConfigSwitches.MaxTargetPayAmount, maxTargetPayAmount);
            settings.Save();

            IUnityContainer session = m_program.Container.CreateChildContainer();
            Program.StartSession(session, m_groupId, m_program.User);
            session.RegisterInstance(TestViews.Quiet<IXeroAuthenticationView>().On("GenerateXeroAccessToken", a => Token).Object);
            return session;
        }

        private static string Send(string method, string endpoint, string xml)
        {
            string response;
            Assert.True(XeroManager.SendRequest(XeroManager.XeroRequest(XeroManager.XeroSession(), Token, method, endpoint, xml), out response), response);
            return response;
        }

        private Employee NewEmployee(IUnityContainer session, Area area, string firstName)
        {
            var employee = new Employee { GroupId = m_groupId, FirstName = firstName, LastName = LeaveScreensTests.Unique("Xero"), EmployeeStatusCode = EmploymentStatus.Current, PayrollReporting = PayrollReporting.Normal };
            employee.DefaultArea = area;
            session.Resolve<IEmployeeManager>().Create(employee);
            return employee;
        }

        /// <summary>
        /// A finalised week as the weekly financials leave it: Ann worked Monday 7.6 and Tuesday 8
        /// ordinary hours, Bob 5 hours on Saturday, paid ordinary and the Saturday penalty; each is
        /// linked to a Xero employee and each pay item to a Xero earnings rate.
        /// </summary>
        private Dictionary<string, Guid> FinalisedWeek(IUnityContainer session)
        {
            var ids = new Dictionary<string, Guid> { { "AnnXero", Guid.NewGuid() }, { "BobXero", Guid.NewGuid() }, { "Ordinary", Guid.NewGuid() }, { "Saturday", Guid.NewGuid() } };
            var area = new Area { GroupId = m_groupId, SiteId = Guid.NewGuid(), Description = LeaveScreensTests.Unique("Bar"), IsActive = true };
            session.Resolve<IAreaManager>().Create(area);
            Employee ann = NewEmployee(session, area, "Ann");
            Employee bob = NewEmployee(session, area, "Bob");

            IPayrollInterface payroll = session.Resolve<IPayrollInterface>();
            payroll.EmployeeCodeManager.Create(ann.Id, ids["AnnXero"].ToString());
            payroll.EmployeeCodeManager.Create(bob.Id, ids["BobXero"].ToString());
            Guid wageRateId = Guid.NewGuid(), classificationId = Guid.NewGuid(), penaltyId = Guid.NewGuid();
            Sql.Execute("INSERT INTO WageRate (Id, Description) VALUES (@p0, 'Bar attendant')", wageRateId);
            Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Description, Rate) VALUES (@p0, @p1, 'Level 1', 25)", classificationId, wageRateId);
            var ordinary = new ItemCode(ids["Ordinary"], LeaveScreensTests.Unique("ORD")) { CategoryId = (int)ItemCodeCategory.Ordinary, ExportToXero = true };
            var saturday = new ItemCode(ids["Saturday"], LeaveScreensTests.Unique("SAT")) { CategoryId = (int)ItemCodeCategory.Overtime, ExportToXero = true };
            payroll.ItemCodeManager.Create(ordinary);
            payroll.ItemCodeManager.Create(saturday);
            payroll.ItemCodeManager.LinkCode(ordinary, new WageRate(wageRateId), new WageClassification(Guid.Empty), new Penalty(Guid.Empty), new DayType(), 0);
            payroll.ItemCodeManager.LinkCode(saturday, new WageRate(wageRateId), new WageClassification(Guid.Empty), new Penalty(penaltyId), new DayType(), 0);

            Activity(area, ann, 0, 7.6m, null, wageRateId, classificationId);
            Activity(area, ann, 1, 8m, null, wageRateId, classificationId);
            Activity(area, bob, 5, 5m, null, wageRateId, classificationId);
            Activity(area, bob, 5, 5m, penaltyId, wageRateId, classificationId);
            session.Resolve<IWeeklyStatusManager>().Create(new WeeklyStatus(m_groupId, Weekending) { WeeklyStatusCode = WeeklyStatusCode.Finalised });
            return ids;
        }

        private void Activity(Area area, Employee employee, int day, decimal hours, Guid? penaltyId, Guid wageRateId, Guid classificationId)
        {
            Guid rosterDetailId = Guid.NewGuid();
            Sql.Execute("INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate) VALUES (@p0, @p1, @p2, @p3)", rosterDetailId, Guid.NewGuid(), employee.Id, Weekending.AddDays(day - 6));
            Sql.Execute(@"INSERT INTO PayrollActivity (Id, AreaId, RosterDetailId, EmployeeId, ActualsInd, PayItemUnits, PayItemRate, PayItemAmount, WeekendingDate, GroupId, ClassificationId, PenaltyId, EmployeeTypeWageRateId)
                      VALUES (@p0, @p1, @p2, @p3, 1, @p4, 25, @p5, @p6, @p7, @p8, @p9, @p10)",
                Guid.NewGuid(), area.Id, rosterDetailId, employee.Id, hours, hours * 25, Weekending, m_groupId, classificationId, penaltyId, wageRateId);
        }

        /// <summary>
        /// The hours of the Xero employee's timesheets that the Xero stand-in keeps, per earnings
        /// rate, one number per day of the week.
        /// </summary>
        private static Dictionary<Guid, decimal[]> Timesheet(Guid xeroEmployeeId)
        {
            string response;
            Assert.True(XeroManager.SendRequest(XeroManager.XeroFilteredRequest(XeroManager.XeroSession(), Token, XeroConstants.TimesheetsEndpoint,
                string.Format("EmployeeID==Guid(\"{0}\")", xeroEmployeeId)), out response), response);
            var timesheets = XElement.Parse(response).Element("Timesheets").Elements("Timesheet").ToList();
            foreach (XElement timesheet in timesheets)
            {
                Assert.StartsWith("2024-07-08T00:00:00", (string)timesheet.Element("StartDate"));
                Assert.StartsWith("2024-07-14T00:00:00", (string)timesheet.Element("EndDate"));
            }

            return timesheets.SelectMany(o => o.Element("TimesheetLines").Elements("TimesheetLine")).ToDictionary(
                o => (Guid)o.Element("EarningsRateID"),
                o => o.Element("NumberOfUnits").Elements("NumberOfUnit").Select(u => decimal.Parse(u.Value, CultureInfo.InvariantCulture)).ToArray());
        }

        [Fact]
        public void ExportSendsEachEmployeesHoursOfTheFinalisedWeekPerEarningsRate()
        {
            IUnityContainer session = Session();
            Dictionary<string, Guid> week = FinalisedWeek(session);
            XeroPayrollExportPresenter presenter = null;
            var weeks = new List<WeeklyStatus>();
            var warnings = new List<string>();
            session.RegisterInstance(TestViews.Quiet<IXeroPayrollExportView>()
                .On("AttachPresenter", a => { presenter = (XeroPayrollExportPresenter)a[0]; return null; })
                .On("AddWeeklyStatus", a => { weeks.Add((WeeklyStatus)a[0]); return null; })
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    presenter.SetWeeklyStatus(weeks.Single());
                    presenter.SetExportType(ExportType.Payroll);
                    var messages = new Collection<PayrollMessage>();
                    bool exported = presenter.Export(ref messages);
                    Assert.Empty(messages);
                    return exported;
                }).Object);

            using (IPayrollExportPresenter export = session.Resolve<XeroPayrollExportPresenter>())
            {
                Assert.True(export.Display());
            }

            Assert.Empty(warnings);
            Assert.Equal(Weekending, weeks.Single().Weekending);
            var ann = Timesheet(week["AnnXero"]);
            Assert.Equal(new[] { week["Ordinary"] }, ann.Keys);
            Assert.Equal(new[] { 7.6m, 8m, 0m, 0m, 0m, 0m, 0m }, ann[week["Ordinary"]]);
            var bob = Timesheet(week["BobXero"]);
            Assert.Equal(new[] { 0m, 0m, 0m, 0m, 0m, 5m, 0m }, bob[week["Ordinary"]]);
            Assert.Equal(new[] { 0m, 0m, 0m, 0m, 0m, 5m, 0m }, bob[week["Saturday"]]);
        }

        [Fact]
        public void ExportOverTheMaximumPayrollTargetSendsNothing()
        {
            IUnityContainer session = Session(maxTargetPayAmount: 500m);
            Dictionary<string, Guid> week = FinalisedWeek(session);
            var warnings = new List<string>();
            session.RegisterInstance(TestViews.Quiet<IXeroPayrollExportView>().On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; }).Object);

            using (IPayrollExportPresenter export = session.Resolve<XeroPayrollExportPresenter>())
            {
                var messages = new Collection<PayrollMessage>();
                Assert.False(export.Export(ExportType.Payroll, Weekending, m_groupId, ref messages));
            }

            // 25.6 hours at $25.00 is $640.00.
            Assert.Equal("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: " + 640m.ToString("c"), warnings.Single());
            Assert.Empty(Timesheet(week["AnnXero"]));
        }

        [Fact]
        public void ImportMakesXerosPayItemsTheItemCodes()
        {
            IUnityContainer session = Session();
            Guid ordinary = Guid.NewGuid(), saturday = Guid.NewGuid(), union = Guid.NewGuid();
            string suffix = LeaveScreensTests.Unique(string.Empty);
            Send("POST", XeroConstants.PayItemsEndpoint, string.Format(
                "<PayItems><EarningsRates>" +
                "<EarningsRate><EarningsRateID>{0}</EarningsRateID><Name>Ordinary{3}</Name><EarningsType>ORDINARYTIMEEARNINGS</EarningsType><TypeOfUnits>Hours</TypeOfUnits></EarningsRate>" +
                "<EarningsRate><EarningsRateID>{1}</EarningsRateID><Name>Saturday{3}</Name><EarningsType>OVERTIMEEARNINGS</EarningsType><TypeOfUnits>Hours</TypeOfUnits></EarningsRate>" +
                "</EarningsRates><DeductionTypes>" +
                "<DeductionType><DeductionTypeID>{2}</DeductionTypeID><Name>Union{3}</Name><ReducesTax>false</ReducesTax></DeductionType>" +
                "</DeductionTypes></PayItems>", ordinary, saturday, union, suffix));
            XeroPayrollImportPresenter presenter = null;
            var canRunImport = new List<bool>();
            session.RegisterInstance(TestViews.Quiet<IXeroPayrollImportView>()
                .On("AttachPresenter", a => { presenter = (XeroPayrollImportPresenter)a[0]; return null; })
                .On("set_CanRunImport", a => { canRunImport.Add((bool)a[0]); return null; })
                .On("Display", a =>
                {
                    presenter.SetImportType(ImportType.ItemCodes);
                    return presenter.Import();
                }).Object);

            using (IPayrollImportPresenter import = session.Resolve<XeroPayrollImportPresenter>())
            {
                Assert.True(import.Display());
            }

            Assert.Equal(new[] { false, true }, canRunImport);
            IItemCodeManager itemCodes = session.Resolve<IPayrollInterface>().ItemCodeManager;
            ItemCode read = itemCodes.Retrieve(ordinary);
            Assert.Equal("Ordinary" + suffix, read.Code);
            Assert.Equal((int)ItemCodeCategory.Ordinary, read.CategoryId);
            Assert.True(read.ExportToXero);
            Assert.Equal((int)ItemCodeCategory.Overtime, itemCodes.Retrieve(saturday).CategoryId);
            read = itemCodes.Retrieve(union);
            Assert.True(read.IsDeduction);
            Assert.True(read.IsAfterTax);
            Assert.False(read.ExportToXero);
        }

        [Fact]
        public void EmployeeIsLinkedToOneActiveXeroEmployee()
        {
            IUnityContainer session = Session();
            var area = new Area { GroupId = m_groupId, SiteId = Guid.NewGuid(), Description = LeaveScreensTests.Unique("Bar"), IsActive = true };
            session.Resolve<IAreaManager>().Create(area);
            Employee ann = NewEmployee(session, area, "Ann");
            Employee bob = NewEmployee(session, area, "Bob");
            Guid annXero = Guid.NewGuid(), leftXero = Guid.NewGuid();
            Send("POST", XeroConstants.EmployeesEndpoint, string.Format(
                "<Employees><Employee><EmployeeID>{0}</EmployeeID><FirstName>Ann</FirstName><LastName>{2}</LastName><Status>ACTIVE</Status></Employee>" +
                "<Employee><EmployeeID>{1}</EmployeeID><FirstName>Les</FirstName><LastName>{2}</LastName><Status>TERMINATED</Status></Employee></Employees>",
                annXero, leftXero, ann.LastName));
            XeroPayrollLinkEmployeePresenter presenter = null;
            var employees = new List<Employee>();
            var xeroEmployees = new List<XeroLinkedEmployeeContainer>();
            Action<XeroPayrollLinkEmployeePresenter> link = null;
            session.RegisterInstance(TestViews.Quiet<IXeroPayrollLinkEmployeeView>()
                .On("AttachPresenter", a => { presenter = (XeroPayrollLinkEmployeePresenter)a[0]; return null; })
                .On("ResetWorkforceEmployees", a => { employees.Clear(); return null; })
                .On("ResetXeroEmployees", a => { xeroEmployees.Clear(); return null; })
                .On("AddEmployee", a => { employees.Add((Employee)a[0]); return null; })
                .On("AddXeroEmployee", a => { xeroEmployees.Add((XeroLinkedEmployeeContainer)a[0]); return null; })
                .On("Display", a => { link(presenter); return null; }).Object);
            IEmployeeCodeManager codes = session.Resolve<IPayrollInterface>().EmployeeCodeManager;

            link = p =>
            {
                Assert.DoesNotContain(xeroEmployees, o => o.Id == leftXero);
                XeroLinkedEmployeeContainer xero = xeroEmployees.Single(o => o.Id == annXero);
                Assert.True(p.IsVisible(xero));
                p.Link(xero, employees.Single(o => o.Id == ann.Id));
                p.Save();
                p.Refresh();
                Assert.False(p.IsVisible(xeroEmployees.Single(o => o.Id == annXero)));
                Assert.False(p.IsVisible(employees.Single(o => o.Id == ann.Id)));
            };
            using (var presenterOfLinks = session.Resolve<XeroPayrollLinkEmployeePresenter>())
            {
                presenterOfLinks.Display();
            }

            Assert.Equal(annXero.ToString(), codes.EmployeeCode(ann.Id));

            // The Xero employee linked anew to Bob is no longer Ann's.
            link = p =>
            {
                p.Link(xeroEmployees.Single(o => o.Id == annXero), employees.Single(o => o.Id == bob.Id));
                p.Save();
            };
            using (var presenterOfLinks = session.Resolve<XeroPayrollLinkEmployeePresenter>())
            {
                presenterOfLinks.Display();
            }

            Assert.Equal(annXero.ToString(), codes.EmployeeCode(bob.Id));
            Assert.Equal(string.Empty, codes.EmployeeCode(ann.Id));
        }
    }
}

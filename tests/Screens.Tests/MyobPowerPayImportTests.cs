using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The MYOB PowerPay import: a pay file read as the week's pay of its employees, departments and
    /// item codes, summed in the week's pay summary.
    /// </summary>
    [Collection("Program")]
    public class MyobPowerPayImportTests
    {
        private static readonly DateTime Weekending = new DateTime(2024, 5, 12);
        private readonly ProgramFixture m_program;

        public MyobPowerPayImportTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void PayFileBecomesTheWeeksPayAskingForTheDepartmentAndItemCodeItLacks()
        {
            Guid groupId = Guid.NewGuid();
            var settings = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId);
            settings.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)PayrollInterfaceType.MyobPowerPay);
            settings.SetProperty(SiteSettingConfigSwitches.RegistrationMaxSiteCount, 1);
            settings.Save();
            IUnityContainer session = m_program.Container.CreateChildContainer();
            Program.StartSession(session, groupId, m_program.User);

            // Named so that its location code (its first six letters and digits) is its own.
            Area site = SiteScreensTests.NewSite(session, Guid.NewGuid().ToString("N").Substring(0, 6) + " Harbour");
            Area bar = SiteScreensTests.NewDepartment(session, site, "Bar");
            Area office = SiteScreensTests.NewDepartment(session, site, "Office");
            IPayrollInterface payroll = session.Resolve<IPayrollInterface>();
            payroll.GenerateAreaCodes(site, new[] { bar });
            string employeeCode = "E" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            var ann = new Employee { GroupId = groupId, FirstName = "Ann", LastName = LeaveScreensTests.Unique("PowerPay"), EmployeeStatusCode = EmploymentStatus.Current, DefaultArea = bar };
            session.Resolve<IEmployeeManager>().Create(ann);
            payroll.EmployeeCodeManager.Create(ann.Id, employeeCode);
            string ordinary = LeaveScreensTests.Unique("ORD"), meal = LeaveScreensTests.Unique("MEAL");
            payroll.ItemCodeManager.Create(new ItemCode(Guid.Empty, ordinary) { CategoryId = (int)ItemCodeCategory.Ordinary });

            var prompted = new List<string>();
            var warnings = new List<string>();
            session.RegisterInstance(TestViews.Quiet<IMyobPowerPayImportView>()
                .On("PromptForDepartment", a => { prompted.Add((string)a[0]); return office; })
                .On("NewItemCode", a =>
                {
                    prompted.Add((string)a[0]);
                    payroll.ItemCodeManager.Create(new ItemCode(Guid.Empty, (string)a[0]) { CategoryId = (int)ItemCodeCategory.Allowance });
                    return null;
                })
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; }).Object);
            string file = Path.GetTempFileName();
            try
            {
                string location = payroll.LocationCodeManager.LocationCode(site.Id);
                File.WriteAllLines(file, new[]
                {
                    "Employee\tPay Date\tLocation\tDepartment\tJob\tItem\tUnit\tQuantity\tAmount",
                    string.Join("\t", employeeCode, "12/05/2024", location, payroll.DepartmentCodeManager.DepartmentCode(bar.Id).Code, "", ordinary, "HOURS", "38.00", "969.00"),
                    string.Join("\t", employeeCode, "12/05/2024", location, "GENERL", "J7", meal, "EACH", "2", "25.00"),
                });

                using (IPayrollImportPresenter import = session.Resolve<MyobPowerPayImportPresenter>())
                {
                    Assert.True(import.Display(file));
                }
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Empty(warnings);
            // A general department stands for the unallocated one, which the user gave the office.
            Assert.Equal(new[] { "UNALLO", meal }, prompted);
            Assert.Equal(office.Id, payroll.DepartmentCodeManager.Retrieve(payroll.LocationCodeManager.LocationId(site.Id), "UNALLO").AreaId);
            Assert.NotNull(payroll.PayPeriodManager.Retrieve(Weekending, groupId));
            var summary = payroll.PaySummaryManager.RetrieveList(groupId, Weekending, site);
            PayrollSummary worked = summary.Single(o => o.AreaId == bar.Id);
            Assert.Equal((int)ItemCodeCategory.Ordinary, worked.Category.Id);
            Assert.Equal(38m, worked.ActualHours);
            Assert.Equal(969m, worked.ActualAmount);
            PayrollSummary allowance = summary.Single(o => o.AreaId == office.Id);
            Assert.Equal((int)ItemCodeCategory.Allowance, allowance.Category.Id);
            Assert.Equal(0m, allowance.ActualHours);
            Assert.Equal(25m, allowance.ActualAmount);
        }
    }
}

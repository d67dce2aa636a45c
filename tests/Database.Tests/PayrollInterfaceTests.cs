using System;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The program's payroll interface: the product chosen in the group's settings, its location,
    /// department and employee codes, and the pay summaries of a week.
    /// </summary>
    [Collection("Database")]
    public class PayrollInterfaceTests
    {
        [Fact]
        public void PayrollInterfaceFollowsTheChosenProductAndKeepsItsCodesApart()
        {
            Guid groupId = Guid.NewGuid();
            Area site = Site(groupId, "Bondi Beach");
            Area kitchen = Area(site, "Kitchen");

            IPayrollInterface xero = PayrollInterface(groupId, PayrollInterfaceType.Xero);
            Assert.Equal(11, xero.Identification.ApplicationId);
            xero.GenerateAreaCodes(site, new[] { kitchen });
            Assert.Equal("BONDIB", xero.LocationCodeManager.LocationCode(site.Id));
            Assert.Equal("KITCHE", xero.DepartmentCodeManager.DepartmentCode(kitchen.Id).Code);

            IPayrollInterface myob = PayrollInterface(groupId, PayrollInterfaceType.MyobAccountRightPremier);
            Assert.Equal("MYOB AccountRight Premier", myob.Identification.Name);
            Assert.Equal(string.Empty, myob.LocationCodeManager.LocationCode(site.Id));
            Assert.Same(DepartmentCode.EmptyCode, myob.DepartmentCodeManager.DepartmentCode(kitchen.Id));
        }

        [Fact]
        public void GeneratedCodesAreReadBack()
        {
            Guid groupId = Guid.NewGuid();
            string locationCode = "B" + Guid.NewGuid().ToString("N").Substring(0, 5).ToUpperInvariant();
            Area site = Site(groupId, locationCode + " Beach");
            Area kitchen = Area(site, "Kitchen");
            Area kitchenette = Area(site, "Kitchenette");
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId) VALUES (@p0, @p1, 'Ada', 'Lovelace', @p2)", employeeId, groupId, kitchen.Id);

            IPayrollInterface myob = PayrollInterface(groupId, PayrollInterfaceType.MyobAccountRightPremier);
            myob.GenerateAreaCodes(site, new[] { kitchen, kitchenette });
            myob.GenerateEmployeeCodes(groupId);

            Assert.Equal(locationCode, myob.LocationCodeManager.LocationCode(site.Id));
            Assert.Equal(site.Id, myob.LocationCodeManager.AreaId(locationCode));
            DepartmentCode second = myob.DepartmentCodeManager.DepartmentCode(kitchenette.Id);
            Assert.Equal("KITCH1", second.Code);
            Assert.Equal(myob.LocationCodeManager.LocationId(site.Id), second.LocationId);
            // The location's first three letters and the group's next seed, saved with the group's settings.
            string code = myob.EmployeeCodeManager.EmployeeCode(employeeId);
            int seed = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId).GetInt(SiteSettingConfigSwitches.EmployeeCodeSeed);
            Assert.Equal(locationCode.Substring(0, 3) + seed.ToString("00000"), code);
            Assert.Equal(employeeId, myob.EmployeeCodeManager.EmployeeId(code));

            // A second run leaves the coded employee and the areas' codes as they are.
            myob.GenerateAreaCodes(site, new[] { kitchen, kitchenette });
            myob.GenerateEmployeeCodes(groupId);
            Assert.Equal(code, myob.EmployeeCodeManager.EmployeeCode(employeeId));
            Assert.Equal("KITCH1", myob.DepartmentCodeManager.DepartmentCode(kitchenette.Id).Code);
        }

        [Fact]
        public void WeeksPayrollSummaryIsCreatedAndCleared()
        {
            Guid groupId = Guid.NewGuid();
            Area site = Site(groupId, "Manly");
            Area bar = Area(site, "Bar");
            Guid employeeId = Guid.NewGuid();
            Guid wageRateId = Guid.NewGuid();
            Guid itemCodeId = Guid.NewGuid();
            var weekending = new DateTime(2024, 8, 4);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, PayrollReportingId) VALUES (@p0, @p1, 'Alan', 'Turing', @p2, @p3)",
                employeeId, groupId, bar.Id, (int)PayrollReporting.Normal);
            DatabaseFixture.Execute("INSERT INTO ItemCode (Id, ItemCode, CategoryId, ApplicationId) VALUES (@p0, @p1, @p2, 11)", itemCodeId, itemCodeId.ToString("N").Substring(0, 20), (int)ItemCodeCategory.Ordinary);
            DatabaseFixture.Execute(@"INSERT INTO ItemCodeLink (ItemCodeId, WageRateId, WageRateDetailId, PenaltyId, DayTypeId, SubTargetId, ApplicationId)
                                      VALUES (@p0, @p1, @p2, @p2, 0, 0, 11)", itemCodeId, wageRateId, Guid.Empty);
            DatabaseFixture.Execute(@"INSERT INTO PayrollActivity (Id, AreaId, EmployeeId, ActualsInd, PayItemUnits, PayItemAmount, WeekendingDate, GroupId, EmployeeTypeWageRateId)
                                      VALUES (@p0, @p1, @p2, 1, 8, 200, @p3, @p4, @p5)", Guid.NewGuid(), bar.Id, employeeId, weekending, groupId, wageRateId);

            IPayrollInterface xero = PayrollInterface(groupId, PayrollInterfaceType.Xero);
            xero.GenerateAreaCodes(site, new[] { bar });
            xero.CreatePayrollSummary(weekending, groupId);

            PayrollSummary summary = Assert.Single(xero.PaySummaryManager.RetrieveList(groupId, weekending, site));
            Assert.Equal(bar.Id, summary.AreaId);
            Assert.Equal((int)ItemCodeCategory.Ordinary, summary.Category.Id);
            Assert.Equal(8m, summary.ActualHours);
            Assert.Equal(200m, summary.ActualAmount);
            Assert.True(xero.PayPeriodManager.Retrieve(weekending, groupId).IsSummaryUpdated);

            xero.ClearPayrollSummary(weekending, groupId);
            Assert.Equal(0L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM ifIPaySummary WHERE AreaId=@p0", bar.Id)));
            Assert.Null(xero.PayPeriodManager.Retrieve(weekending, groupId));
        }

        /// <summary>
        /// The program's container for the group, whose payroll product is saved as the Registration
        /// screen saves it, with the group's settings as the payroll interface saves them.
        /// </summary>
        private static IPayrollInterface PayrollInterface(Guid groupId, PayrollInterfaceType product)
        {
            var saved = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId);
            saved.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)product);
            saved.Save();

            var configuration = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId);
            configuration.SetProperty(SiteSettingConfigSwitches.GroupId, groupId);
            var container = new UnityContainer();
            new ServicesConfigurator().Configure(container);
            container.RegisterInstance<IConfiguration>(configuration);
            return container.Resolve<IPayrollInterface>();
        }

        private static Area Site(Guid groupId, string description)
        {
            var site = new Area(Guid.NewGuid(), description) { GroupId = groupId };
            site.SiteId = site.Id;
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, @p2)", site.Id, groupId, description);
            return site;
        }

        private static Area Area(Area site, string description)
        {
            var area = new Area(Guid.NewGuid(), description) { GroupId = site.GroupId, SiteId = site.Id };
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p1, @p2, @p3)", area.Id, site.Id, site.GroupId, description);
            return area;
        }
    }
}

using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class SiteTests
    {
        [Fact]
        public void SitesAreasAndGroupSettingsAreRead()
        {
            var manager = new AreaRESTManager();

            Area site = manager.RetrieveSiteList(SampleData.Group).Single();
            Assert.Equal("Harbour Hotel", site.Description);
            Assert.Equal("Food and Beverage", manager.RetrieveDepartments(site.Id).Single().Description);
            Assert.Equal(new[] { "Kitchen", "Bar" }, manager.RetrieveAreaList(site.Id).Select(a => a.Description));
            Assert.Equal(SampleData.Department, manager.Retrieve(SampleData.Bar).SuperAreaId);
            Assert.Equal("Sunday", manager.RetrieveConfiguration(SampleData.Group, "kiosk").GetString("Payroll.WeekEnding"));
        }

        [Fact]
        public void SiteRulesAreRead()
        {
            Assert.Equal(5, new GracePeriodRESTManager().RetrieveByReference(SampleData.Site).ClockOn);
            Assert.Equal(28.5m, new SiteTargetRESTManager().RetrieveSiteTargetForArea(SampleData.Site).TargetWageCostPercentage);
            Assert.Contains(new DayTypeRESTManager().RetrieveList(DayTypeListType.Kiosk), d => d.Description == "Annual Leave" && d.IsLeave);
            Assert.Equal(2, new BreakTimeSetupRESTManager().RetrieveBreakTimeSetup(SampleData.Alice).Details.Count());
        }

        [Fact]
        public void KioskDevicesAreRead()
        {
            Assert.Equal(9600, new ProxyRESTManager().Retrieve(SampleData.Kiosk).BaudRate);
            Assert.Equal(500, new UareURESTManager().RetrieveKioskUareU(SampleData.Kiosk).ImageDpi);
        }

        [Fact]
        public void DutyManagersAndReportableEmployeesAreFound()
        {
            var manager = new SecurityUserRESTManager();

            Assert.Equal("manager", manager.RetrieveDutyManagers(SampleData.Alice).Single().UserName);
            Assert.Equal(new[] { SampleData.Alice, SampleData.Bob }, manager.RetrieveReportUsers(SampleData.Manager));
        }
    }
}

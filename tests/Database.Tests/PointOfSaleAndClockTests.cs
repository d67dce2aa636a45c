using System;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The point of sale's sites and locations as the program maps them to areas, the WageEasy awards
    /// mapped to employee types, and employees' faces on the Alvoto FaceID clock.
    /// </summary>
    [Collection("Database")]
    public class PointOfSaleAndClockTests
    {
        [Fact]
        public void PointOfSaleSitesAndLocationsAreKeptAndMappedToAreas()
        {
            var sites = new RevenueSiteDbManager();
            var site = new RevenueSite { SiteId = 5, Description = "Hotel POS", GlobalSiteId = 1005, GlobalSerialNumber = "SN-1005" };
            sites.Create(site);
            RevenueSite readSite = sites.Retrieve(site.Id);
            Assert.Equal(new object[] { 5, "Hotel POS", 1005, "SN-1005", false },
                new object[] { readSite.SiteId, readSite.Description, readSite.GlobalSiteId, readSite.GlobalSerialNumber, readSite.IsRemoved });

            var locations = new RevenueLocationDbManager();
            var location = new RevenueLocation { LocationId = 3, RevenueSiteId = site.Id, Description = "Front bar" };
            locations.Create(location);
            Assert.Equal("Front bar", locations.Retrieve(location.Id).Description);
            Assert.Contains(locations.RetrieveList(site.Id, true), o => o.Id == location.Id);
            Assert.Contains(locations.RetrieveAvailableForRevenueStream(site.Id), o => o.Id == location.Id);

            Guid areaId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, Description, RevenueSiteId, RevenueLocationId) VALUES (@p0, 'Bar staff', @p1, @p2)",
                areaId, site.Id, location.Id);
            Assert.Equal(areaId, locations.RetrieveAreaId(5, 3));
            Assert.Empty(locations.RetrieveList(site.Id, true));
            Assert.Single(locations.RetrieveList(site.Id, false));

            location.IsRemoved = true;
            locations.Update(location.Id, location);
            Assert.True(locations.RetrieveList().Single(o => o.Id == location.Id).IsRemoved);
            site.Description = "Hotel";
            sites.Update(site.Id, site);
            Assert.Equal("Hotel", sites.RetrieveList().Single(o => o.Id == site.Id).Description);

            locations.Delete(location.Id);
            sites.Delete(site.Id);
            Assert.Null(locations.Retrieve(location.Id));
            Assert.Null(sites.Retrieve(site.Id));
        }

        [Fact]
        public void WageEasyAwardsAreMappedToEmployeeTypes()
        {
            var manager = new WageEasyAwardDbManager();
            string key = "AW" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Guid casual = Guid.NewGuid();
            Guid hours = Guid.NewGuid();
            WageEasyAward mapped = manager.MapWageEasyAward(key, casual, hours, "Retail casual");
            Assert.Equal(casual, manager.Retrieve(key).EmployeeTypeId);

            Guid permanent = Guid.NewGuid();
            WageEasyAward remapped = manager.MapWageEasyAward(key, permanent, hours, "Retail permanent");
            Assert.Null(manager.Retrieve(mapped.Id));
            Assert.Equal(permanent, manager.Retrieve(remapped.Id).EmployeeTypeId);
            Assert.Single(manager.RetrieveList(), o => o.WageEasyAwardKey == key);

            var fromWageEasy = new Collection<WageEasyAward> { new WageEasyAward { WageEasyAwardKey = key, Description = "Retail permanent" } };
            manager.LoadMappingDetails(fromWageEasy);
            Assert.Equal(remapped.Id, fromWageEasy[0].Id);
            Assert.Equal(hours, fromWageEasy[0].WorkingHoursId);

            manager.Delete(remapped.Id);
            Assert.Null(manager.Retrieve(key));
        }

        [Fact]
        public void EmployeesFaceIsKeptForTheFaceIdClock()
        {
            Guid groupId = Guid.NewGuid();
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, PayrollCode, FirstName, LastName) VALUES (@p0, @p1, 'E1002', 'Bob', 'Smith')", employeeId, groupId);
            var manager = new AlvotoFaceIdDbManager(new EmployeeDbManager());
            var face = new AlvotoFaceIdEmployee { FaceId = manager.NextFaceId(), GroupId = groupId, Employee = new Employee(employeeId) };
            face.FaceData[0] = "face-template-1";
            manager.Save(face);
            Assert.True(manager.Exists(employeeId));

            AlvotoFaceIdEmployee read = manager.Retrieve(face.FaceId);
            Assert.Equal("Bob", read.Employee.FirstName);
            Assert.Equal("E1002", read.Employee.PayrollCode);
            Assert.Equal("face-template-1", read.FaceData[0]);
            Assert.Equal(face.FaceId, manager.RetrieveFaceId(employeeId)["faceid"]);
            Assert.Equal(face.FaceId + 1, manager.NextFaceId());

            read.FaceData[17] = "face-template-18";
            manager.Save(read);
            Assert.Equal("face-template-18", manager.Retrieve(employeeId).FaceData[17]);
            Assert.Single(manager.RetrieveList(groupId));

            manager.Delete(read);
            Assert.False(manager.Exists(employeeId));
            Assert.Null(manager.Retrieve(face.FaceId));
        }
    }
}

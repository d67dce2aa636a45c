using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class AreaDbManagerTests
    {
        /// <summary>
        /// A new group with a site, a department of it and a cost centre of the department.
        /// </summary>
        private static Area[] NewSite(IAreaManager manager)
        {
            var group = new Area(Guid.NewGuid(), "Group " + Guid.NewGuid().ToString("N").Substring(0, 8)) { IsActive = true };
            manager.CreateGroup(group);
            var site = new Area { Description = "Harbour Hotel", AreaType = AreaType.Site, GroupId = group.Id, SuperAreaId = group.Id, IsActive = true };
            manager.Create(site);
            var department = new Area { Description = "Bar", AreaType = AreaType.Department, GroupId = group.Id, SiteId = site.Id, SuperAreaId = site.Id, IsActive = true };
            manager.Create(department);
            var costCentre = new Area { Description = "Cellar", Abbreviation = "CEL", AreaType = AreaType.CostCenter, GroupId = group.Id, SiteId = site.Id, SuperAreaId = department.Id };
            manager.Create(costCentre);
            return new[] { group, site, department, costCentre };
        }

        [Fact]
        public void SiteIsBuiltReadChangedAndDeletedWithItsAreas()
        {
            var manager = ProgramContainer.Resolve<IAreaManager>();
            Area[] areas = NewSite(manager);
            Area group = areas[0], site = areas[1], department = areas[2], costCentre = areas[3];
            Assert.Equal(site.Id, site.SiteId);
            DatabaseFixture.Execute("INSERT INTO SiteTarget (Id, AreaId, OperationalMinutes, AreaStartOfDay, DaysOfOperation) VALUES (@p0, @p1, 600, @p2, 62)",
                Guid.NewGuid(), department.Id, new DateTime(1900, 1, 1, 8, 0, 0));

            Area readSite = manager.RetrieveSite(site.Id);
            Area readDepartment = readSite.Children.Single();
            Assert.Equal(new object[] { "Bar", 8, 18, 62 }, new object[] { readDepartment.Description, readDepartment.AreaStartOfDay.Hour, readDepartment.AreaEndOfDay.Hour, readDepartment.DaysOfOperation });
            Assert.Equal(new object[] { costCentre.Id, "CEL", AreaType.CostCenter }, new object[] { readDepartment.Children.Single().Id, readDepartment.Children.Single().Abbreviation, readDepartment.Children.Single().AreaType });
            Assert.Equal(site.Id, manager.RetrieveHierachy(group.Id).Single().Id);
            Assert.Equal(new[] { site.Id }, manager.RetrieveSiteList(group.Id).Select(o => o.Id));
            Assert.Equal(1, manager.RetrieveSiteCount(group.Id));
            Assert.Contains(manager.RetrieveGroupList(), o => o.Id == group.Id);
            Assert.Equal(new[] { department.Id }, manager.RetrieveDepartments(site.Id).Select(o => o.Id));
            Assert.Equal(new[] { department.Id, costCentre.Id }, manager.RetrieveAreaList(site.Id).Select(o => o.Id));
            Assert.Equal(new[] { department.Id }, manager.RetrieveActiveAreaList(site.Id).Select(o => o.Id));
            Assert.Equal(new[] { costCentre.Id }, manager.RetrieveFilteredAreaList(site.Id, o => o.SuperAreaId != site.Id).Select(o => o.Id));
            Assert.Equal(costCentre.Id, manager.Retrieve(site.Id, "Cellar").Id);

            Area read = manager.Retrieve(costCentre.Id);
            read.Description = "Cool room";
            read.IsActive = true;
            read.IsSpecificEmployeeType = true;
            read.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Area;
            read.GracePeriod.ReferenceId = read.Id;
            read.GracePeriod.ClockOn = 5;
            manager.Update(read.Id, read);
            read = manager.Retrieve(costCentre.Id);
            Assert.Equal(new object[] { "Cool room", true, true, 5 }, new object[] { read.Description, read.IsActive, read.IsSpecificEmployeeType, read.GracePeriod.ClockOn });
            read.GracePeriod.ReferenceId = Guid.Empty;
            manager.Update(read.Id, read);
            Assert.Equal(Guid.Empty, manager.Retrieve(costCentre.Id).GracePeriod.Id);

            manager.Delete(department.Id);
            Assert.Null(manager.Retrieve(costCentre.Id));
            Assert.Equal(new[] { site.Id }, manager.RetrieveAreaListFromParent(site.Id).Select(o => o.Id));
        }

        [Fact]
        public void AreaKeepsItsEmployeeTypesAndRevenueStreams()
        {
            var manager = ProgramContainer.Resolve<IAreaManager>();
            Area department = NewSite(manager)[2];
            var employeeType = new EmployeeType(Guid.NewGuid()) { Description = "Bar attendant" };
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, Description) VALUES (@p0, @p1)", employeeType.Id, employeeType.Description);
            var stream = new RevenueStream(Guid.NewGuid(), "Beer") { RevenuePercent = 0.5m };
            DatabaseFixture.Execute("INSERT INTO RevenueStream (Id, SiteId, Description) VALUES (@p0, @p1, 'Beer')", stream.Id, department.SiteId);

            manager.AddAreaEmployeeType(department.Id, employeeType);
            manager.AddAreaRevenueStream(department.Id, stream);
            Assert.Equal("Bar attendant", manager.RetrieveEmployeeTypes(department.Id).Single().Description);
            RevenueStream read = manager.RetrieveAreaRevenueStreams(department.Id).Single();
            Assert.Equal(new object[] { stream.Id, 0.5m, department.SiteId }, new object[] { read.Id, read.RevenuePercent, read.Site.Id });

            manager.RemoveAreaEmployeeType(department.Id);
            manager.RemoveAreaRevenueStream(department.Id);
            Assert.Empty(manager.RetrieveEmployeeTypes(department.Id));
            Assert.Empty(manager.RetrieveAreaRevenueStreams(department.Id));
        }

        [Fact]
        public void AreaInUseIsToldAndTheSiteOfARevenueSiteFound()
        {
            var manager = ProgramContainer.Resolve<IAreaManager>();
            Area[] areas = NewSite(manager);
            Area site = areas[1], department = areas[2], costCentre = areas[3];
            Guid employeeId = Guid.NewGuid(), revenueSiteId = Guid.NewGuid(), revenueLocationId = Guid.NewGuid();
            int posSite = new Random().Next(1000, int.MaxValue);
            Assert.False(manager.HasEmployeeAreas(department.Id) || manager.HasCompletedRoster(department.Id) || manager.HasCompletedRosterInSite(site.Id));

            DatabaseFixture.Execute("INSERT INTO EmployeeArea (EmployeeId, AreaId) VALUES (@p0, @p1)", employeeId, department.Id);
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, RosterStatusCodeId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), costCentre.Id, (int)RosterStatus.BeingWorked);
            Assert.True(manager.HasEmployeeAreas(department.Id));
            Assert.Equal(new[] { department.Id }, manager.RetrieveEmployeeAreas(employeeId, areas[0].Id).Select(o => o.Id));
            Assert.False(manager.HasCompletedRoster(costCentre.Id) || manager.HasCompletedRosterInSite(site.Id));
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, RosterStatusCodeId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), costCentre.Id, (int)RosterStatus.Completed);
            Assert.True(manager.HasCompletedRoster(costCentre.Id) && manager.HasCompletedRosterInSite(site.Id));
            Assert.False(manager.HasCompletedRoster(department.Id));

            DatabaseFixture.Execute("INSERT INTO ifRevenueSite (Id, SiteId, Description) VALUES (@p0, @p1, 'Till site')", revenueSiteId, posSite);
            DatabaseFixture.Execute("INSERT INTO ifRevenueLocation (Id, LocationId, RevenueSiteId, Description) VALUES (@p0, 1, @p1, 'Front bar')", revenueLocationId, revenueSiteId);
            Assert.Null(manager.Lookup(posSite));
            manager.SetRevenueSite(site.Id, revenueSiteId);
            manager.SetRevenueLocation(department.Id, revenueLocationId);
            Assert.Equal(new object[] { site.Id, "Till site" }, new object[] { manager.Lookup(posSite).Id, manager.RetrieveSite(site.Id).RevenueSite.Description });
            Assert.Equal("Front bar", manager.Retrieve(department.Id).RevenueLocation.Description);
        }
    }
}

using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class RevenueStreamDbManagerTests
    {
        [Fact]
        public void SiteStreamsAreBuiltChangedAndDeleted()
        {
            var manager = ProgramContainer.Resolve<IRevenueStreamManager>();
            var site = new Area(Guid.NewGuid(), "Harbour Hotel");
            manager.InitaliseSiteRevenueStreams(site);
            RevenueStream root = manager.RetrieveRevenueStreamList(site.Id);
            var group = new RevenueStream(Guid.Empty, "Bar") { ParentId = root.Id, Site = site };
            manager.Create(group);
            var source = new RevenueStream(Guid.Empty, "Beer") { ParentId = group.Id, Site = site };
            manager.Create(source);
            Guid areaId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO AreaRevenueStreams (AreaId, RevenueStreamId) VALUES (@p0, @p1)", areaId, source.Id);

            root = manager.RetrieveRevenueStreamList(site.Id);
            Assert.Equal(new object[] { "Harbour Hotel", AreaType.Site }, new object[] { root.Description, root.AreaType });
            RevenueStream readGroup = root.Children.Single();
            Assert.Equal(new object[] { group.Id, AreaType.RevenueGroup, source.Id, AreaType.RevenueSource },
                new object[] { readGroup.Id, readGroup.AreaType, readGroup.Children.Single().Id, readGroup.Children.Single().AreaType });

            group.Description = "Public bar";
            Assert.True(manager.Update(group.Id, group));
            Assert.Equal("Public bar", manager.RetrieveRevenueStreamList(site.Id).Children.Single().Description);

            Assert.True(manager.Delete(group.Id));
            Assert.Empty(manager.RetrieveRevenueStreamList(site.Id).Children);
            Assert.Equal(0L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM AreaRevenueStreams WHERE AreaId=@p0", areaId)));
            Assert.Null(manager.RetrieveRevenueStreamList(Guid.NewGuid()));
        }

        [Fact]
        public void PointOfSaleSalesFindTheirStreamOrTheSundryOne()
        {
            var manager = ProgramContainer.Resolve<IRevenueStreamManager>();
            int posSite = new Random().Next(1000, int.MaxValue);
            Guid siteId = Guid.NewGuid(), revenueSiteId = Guid.NewGuid(), locationId = Guid.NewGuid(), revenueGroupId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO ifRevenueSite (Id, SiteId) VALUES (@p0, @p1)", revenueSiteId, posSite);
            DatabaseFixture.Execute("INSERT INTO ifRevenueLocation (Id, LocationId, RevenueSiteId, Description) VALUES (@p0, 7, @p1, 'Lounge')", locationId, revenueSiteId);
            DatabaseFixture.Execute("INSERT INTO ifRevenueGroup (Id, RevenueGroupId, Description) VALUES (@p0, 30, 'Wine')", revenueGroupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, Description, AreaType, RevenueSiteId) VALUES (@p0, @p0, 'Harbour Hotel', 1, @p1)", siteId, revenueSiteId);
            var site = new Area(siteId, "Harbour Hotel");
            manager.InitaliseSiteRevenueStreams(site);
            RevenueStream root = manager.RetrieveRevenueStreamList(siteId);
            var lounge = new RevenueStream(Guid.Empty, "Lounge") { ParentId = root.Id, Site = site };
            var other = new RevenueStream(Guid.Empty, "Other") { ParentId = root.Id, Site = site };
            manager.Create(lounge);
            manager.Create(other);
            var wine = new RevenueStream(Guid.Empty, "Wine") { ParentId = lounge.Id, Site = site };
            var sundries = new RevenueStream(Guid.Empty, "Sundries") { ParentId = lounge.Id, Site = site };
            manager.Create(wine);
            manager.Create(sundries);

            manager.SetRevenueLocation(lounge.Id, siteId, locationId);
            manager.SetRevenueGroup(wine.Id, siteId, revenueGroupId);
            manager.SetIsSundryStream(sundries.Id, siteId, true);
            manager.SetIsSundryStream(other.Id, siteId, true);

            Assert.Equal("Lounge", manager.RetrieveRevenueStreamList(siteId).Children.Single(o => o.Id == wine.ParentId).Children.First().RevenueLocation.Description);
            RevenueStream found = manager.Lookup(posSite, 7, 30);
            Assert.Equal(new object[] { wine.Id, siteId, "Wine" }, new object[] { found.Id, found.Site.Id, found.RevenueGroup.Description });
            Assert.Null(manager.Lookup(posSite, 7, 31));
            Assert.Equal(sundries.Id, manager.RetrieveRevenueLocationSundryStream(posSite, 7).Id);
            Assert.Equal(other.Id, manager.RetrieveRevenueSiteSundryStream(posSite).Id);

            manager.SetRevenueLocation(lounge.Id, siteId, Guid.Empty);
            Assert.Null(manager.Lookup(posSite, 7, 30));
        }
    }
}

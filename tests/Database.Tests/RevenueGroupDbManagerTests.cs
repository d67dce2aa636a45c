using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The point of sale's revenue groups as imported, and those still free for a revenue stream's
    /// children.
    /// </summary>
    [Collection("Database")]
    public class RevenueGroupDbManagerTests
    {
        private static IRevenueGroupManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IRevenueGroupManager>();
        }

        [Fact]
        public void RevenueGroupsAreImportedReadAndMarkedRemoved()
        {
            IRevenueGroupManager manager = Manager();
            var group = new RevenueGroup { RevenueGroupId = 12, Description = "Beverages" };
            manager.Create(group);

            RevenueGroup read = manager.RetrieveList().Single(o => o.Id == group.Id);
            Assert.Equal(new object[] { 12, "Beverages", false }, new object[] { read.RevenueGroupId, read.Description, read.IsRemoved });

            read.Description = "Drinks";
            read.IsRemoved = true;
            manager.Update(read.Id, read);
            read = manager.RetrieveList().Single(o => o.Id == group.Id);
            Assert.Equal("Drinks", read.Description);
            Assert.True(read.IsRemoved);
        }

        [Fact]
        public void GroupsTakenByAStreamsChildrenAreNotAvailableToIt()
        {
            IRevenueGroupManager manager = Manager();
            var food = new RevenueGroup { RevenueGroupId = 1, Description = "Food" };
            var drinks = new RevenueGroup { RevenueGroupId = 2, Description = "Drinks" };
            manager.Create(food);
            manager.Create(drinks);

            Guid siteId = Guid.NewGuid();
            Guid bar = Guid.NewGuid();
            Guid bistro = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO RevenueStream (Id, SiteId, Description) VALUES (@p0, @p1, 'Bar')", bar, siteId);
            DatabaseFixture.Execute("INSERT INTO RevenueStream (Id, SiteId, Description) VALUES (@p0, @p1, 'Bistro')", bistro, siteId);
            DatabaseFixture.Execute("INSERT INTO RevenueStream (Id, SiteId, Description, RevGroupId, RevenueGroupId) VALUES (@p0, @p1, 'Bar food', @p2, @p3)",
                Guid.NewGuid(), siteId, bar, food.Id);

            var forBar = manager.RetrieveAvailablForRevenueStream(bar).Select(o => o.Id).ToList();
            Assert.DoesNotContain(food.Id, forBar);
            Assert.Contains(drinks.Id, forBar);
            var forBistro = manager.RetrieveAvailablForRevenueStream(bistro).Select(o => o.Id).ToList();
            Assert.Contains(food.Id, forBistro);
            Assert.Contains(drinks.Id, forBistro);
        }
    }
}

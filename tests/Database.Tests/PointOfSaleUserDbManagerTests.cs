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
    /// The point of sale's users as imported, and their links to employees, security users and
    /// (through the revenue site) groups.
    /// </summary>
    [Collection("Database")]
    public class PointOfSaleUserDbManagerTests
    {
        private static IPointOfSaleUserManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IPointOfSaleUserManager>();
        }

        [Fact]
        public void UsersAreImportedReadAndMarkedRemoved()
        {
            IPointOfSaleUserManager manager = Manager();
            int userId = new Random().Next(100000, int.MaxValue);
            var user = new PointOfSaleUser { UserId = userId, ShortName = "Bob" };
            manager.Create(user);
            Assert.NotEqual(Guid.Empty, user.Id);

            PointOfSaleUser read = manager.Retrieve(user.Id);
            Assert.Equal(new object[] { userId, "Bob", false }, new object[] { read.UserId, read.ShortName, read.IsRemoved });
            Assert.Equal(user.Id, manager.Retrieve(userId).Id);
            Assert.Contains(manager.RetrieveList(), o => o.Id == user.Id);

            read.ShortName = "Bobby";
            read.IsRemoved = true;
            manager.Update(read.Id, read);
            read = manager.Retrieve(userId);
            Assert.Equal("Bobby", read.ShortName);
            Assert.True(read.IsRemoved);
            Assert.Null(manager.Retrieve(Guid.NewGuid()));
        }

        [Fact]
        public void UsersAreFoundThroughTheirEmployeeSecurityUserAndSite()
        {
            IPointOfSaleUserManager manager = Manager();
            var linked = new PointOfSaleUser { UserId = new Random().Next(100000, int.MaxValue), ShortName = "Ann" };
            var free = new PointOfSaleUser { UserId = linked.UserId - 1, ShortName = "Cy" };
            manager.Create(linked);
            manager.Create(free);

            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, FirstName, PointOfSaleUserId) VALUES (@p0, 'Ann', @p1)", employeeId, linked.Id);
            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName, PointOfSaleUserId) VALUES (@p0, 'ann', @p1)", Guid.NewGuid(), linked.Id);
            Assert.Equal(linked.Id, manager.RetrieveFromEmployeeId(employeeId).Id);
            Assert.Null(manager.RetrieveFromEmployeeId(Guid.NewGuid()));
            Assert.Equal(employeeId, manager.RetrieveLinkedEmployeeIdFromPOSId(linked.Id));
            Assert.Equal(Guid.Empty, manager.RetrieveLinkedEmployeeIdFromPOSId(free.Id));

            var unlinked = manager.RetrieveUnlinkedToSecurityUserList().Select(o => o.Id).ToList();
            Assert.Contains(free.Id, unlinked);
            Assert.DoesNotContain(linked.Id, unlinked);

            Guid groupId = Guid.NewGuid();
            Guid revenueSiteId = Guid.NewGuid();
            int posSiteId = new Random().Next(100000, int.MaxValue);
            DatabaseFixture.Execute("INSERT INTO ifRevenueSite (Id, SiteId, Description) VALUES (@p0, @p1, 'Hotel POS')", revenueSiteId, posSiteId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, RevenueSiteId) VALUES (@p0, @p0, @p1, 'Hotel', @p2)", Guid.NewGuid(), groupId, revenueSiteId);
            Assert.Equal(groupId, manager.SolvevioSiteIdToWorkforceGroupId(posSiteId));
            Assert.Equal(Guid.Empty, manager.SolvevioSiteIdToWorkforceGroupId(posSiteId - 1));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Solvevio;
using Xunit;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// Workforce and the Solvevio point of sale, through the POS database stand-in: its sites,
    /// locations, revenue groups and users merged into Workforce's, its hourly sales imported as
    /// revenue, and an employee synchronised back as a POS user. Workforce's own records are kept
    /// in lists behind the manager interfaces the classes are given.
    /// </summary>
    [Collection("Solvevio")]
    public class SolvevioTests
    {
        private readonly SolvevioDatabase mPos;

        public SolvevioTests(SolvevioDatabase pos)
        {
            mPos = pos;
        }

        private static Fake<TManager> Stored<TManager, T>(List<T> items, Func<T, Guid> id, Action<T> create)
        {
            return new Fake<TManager>()
                .On("RetrieveList", a => items.ToList())
                .On("Create", a => { create((T)a[0]); items.Add((T)a[0]); return null; })
                .On("Update", a => { items[items.FindIndex(o => id(o) == (Guid)a[0])] = (T)a[1]; return null; });
        }

        [Fact]
        public void SitesUsersAndRevenueAreImported()
        {
            mPos.Execute(@"INSERT INTO Site (SiteId, SiteName, GlobalSiteId, GlobalSerialNo) VALUES
                (0, 'Head office', 0, NULL), (3, 'Harbour Hotel', 7, 'ZEN-0042'), (5, 'Beach Kiosk', 8, 'ZEN-0099')");
            mPos.Execute(@"INSERT INTO Location (LocationNo, SiteId, LocationName) VALUES (1, 3, 'Public bar'), (2, 3, 'Bistro')");
            mPos.Execute(@"INSERT INTO RevenueGroup (RevenueGrpNo, GrpName) VALUES (1, 'Beverage'), (2, 'Food')");
            mPos.Execute(@"INSERT INTO Users (UserId, ShortName, Surname, FirstName, SiteId, Active) VALUES
                (-1, 'SYSTEM', NULL, NULL, 0, 1), (12, 'Ann', 'Lee', 'Ann', 3, 1), (15, 'Bob', 'Stone', 'Bob', 3, 1), (16, NULL, 'Nobody', NULL, 3, 0)");

            // Workforce knows site 4 (since closed), the Harbour Hotel under an old name, and Ann and Cal.
            var sites = new List<RevenueSite>
            {
                new RevenueSite { Id = Guid.NewGuid(), SiteId = 3, Description = "Harbour Hotel (old)" },
                new RevenueSite { Id = Guid.NewGuid(), SiteId = 4, Description = "Closed" },
            };
            var locations = new List<RevenueLocation>();
            var groups = new List<RevenueGroup>();
            var users = new List<PointOfSaleUser>
            {
                new PointOfSaleUser { Id = Guid.NewGuid(), UserId = 12, ShortName = "Annie" },
                new PointOfSaleUser { Id = Guid.NewGuid(), UserId = 20, ShortName = "Cal" },
            };

            new SolvevioDataImporter(mPos.ConnectionString,
                Stored<IRevenueSiteManager, RevenueSite>(sites, o => o.Id, o => o.Id = Guid.NewGuid()).Object,
                Stored<IRevenueLocationManager, RevenueLocation>(locations, o => o.Id, o => o.Id = Guid.NewGuid()).Object,
                Stored<IRevenueGroupManager, RevenueGroup>(groups, o => o.Id, o => o.Id = Guid.NewGuid()).Object,
                Stored<IPointOfSaleUserManager, PointOfSaleUser>(users, o => o.Id, o => o.Id = Guid.NewGuid()).Object).Import();

            Assert.Equal(new[] { "3 Harbour Hotel 7 ZEN-0042", "4 Closed removed", "5 Beach Kiosk 8 ZEN-0099" },
                sites.OrderBy(o => o.SiteId).Select(o => o.IsRemoved ? o.SiteId + " " + o.Description + " removed"
                    : string.Join(" ", o.SiteId, o.Description, o.GlobalSiteId, o.GlobalSerialNumber)));
            Guid harbour = sites.Single(o => o.SiteId == 3).Id;
            Assert.Equal(new[] { "1 Public bar", "2 Bistro" }, locations.Where(o => o.RevenueSiteId == harbour).OrderBy(o => o.LocationId).Select(o => o.LocationId + " " + o.Description));
            Assert.Equal(new[] { "1 Beverage", "2 Food" }, groups.OrderBy(o => o.RevenueGroupId).Select(o => o.RevenueGroupId + " " + o.Description));
            Assert.Equal(new[] { "12 Ann", "15 Bob", "20 Cal removed" },
                users.OrderBy(o => o.UserId).Select(o => o.UserId + " " + o.ShortName + (o.IsRemoved ? " removed" : "")));

            // A week's sales by the hour; sales after midnight belong to the trading day before.
            DateTime monday = new DateTime(2025, 6, 9);
            mPos.Execute(@"INSERT INTO TimeSales (LocationNo, RevGroup, DateHour, SalesValue, TotalGST) VALUES
                (1, 1, @p0, 550, 50), (1, 1, @p0, 110, 10), (1, 1, @p1, 220, 20), (2, 2, @p2, 330, 30), (1, 1, @p3, 999, 0)",
                monday.AddHours(18), monday.AddHours(25), monday.AddDays(3).AddHours(12), monday.AddDays(8));
            var hotel = new Area(Guid.NewGuid(), "Harbour Hotel");
            var beverages = new RevenueStream(Guid.NewGuid(), "Beverages") { Site = hotel };
            var bistroSundry = new RevenueStream(Guid.NewGuid(), "Bistro sundry") { Site = hotel };
            var importer = new HourlyRevenueImporter(mPos.ConnectionString,
                new Fake<IRevenueStreamManager>()
                    .On("Lookup", a => (int)a[0] == 3 && (int)a[1] == 1 && (int)a[2] == 1 ? beverages : null)
                    .On("RetrieveRevenueLocationSundryStream", a => (int)a[1] == 2 ? bistroSundry : null).Object,
                new Fake<IAreaManager>().On("Lookup", a => (int)a[0] == 3 ? hotel : null).Object,
                new Fake<ISiteTargetReader>().On("RetrieveSiteTargets", a => new Collection<SiteTarget>
                {
                    new SiteTarget { AreaId = hotel.Id, AreaStartOfDay = new DateTime(2000, 1, 1, 6, 0, 0), OperationalMinutes = 20 * 60 },
                }).Object);

            Assert.Equal(new[] { "2025-06-09 01:00 Beverages 200.00", "2025-06-09 18:00 Beverages 600.00", "2025-06-12 12:00 Bistro sundry 300.00" },
                importer.Import(new DateTime(2025, 6, 15)).Select(o => string.Format("{0:yyyy-MM-dd HH:mm} {1} {2:0.00}", o.RevenueDateTime,
                    o.RevenueStreamId == beverages.Id ? "Beverages" : o.RevenueStreamId == bistroSundry.Id ? "Bistro sundry" : "?", o.Amount)).OrderBy(o => o));
            Assert.All(importer.Import(new DateTime(2025, 6, 15)), o => Assert.Equal(hotel.Id, o.SiteId));

            // The same hours from the sales data warehouse, item by item.
            mPos.Execute("INSERT INTO date (date_id, the_date) VALUES (1, @p0)", monday);
            mPos.Execute("INSERT INTO time (time_id, hour) VALUES (18, 18)");
            mPos.Execute(@"INSERT INTO sales_facts (date_id, time_id, device_time, site_id, location_id, revenue_group_id, unit_sales_qty, unit_price,
                unit_tax_value, unit_tax1_value, unit_tax2_value, unit_tax3_value, internal_sale) VALUES
                (1, 18, @p0, 3, 1, 1, 2, 11, 1, 0, 0, 0, 0), (1, 18, @p0, 3, 1, 1, 1, 5.5, 0.5, 0, 0, 0, 1)", monday.AddHours(18.5));
            Assert.Equal(new[] { "2025-06-09 18:00 20.00" }, importer.Import(monday, monday.AddDays(1), true)
                .Select(o => string.Format("{0:yyyy-MM-dd HH:mm} {1:0.00}", o.RevenueDateTime, o.Amount)));
        }

        [Fact]
        public void EmployeeIsSynchronisedAsAPointOfSaleUser()
        {
            mPos.Execute("INSERT INTO Company (CompanyId, ThisSiteId) VALUES (1, 3)");
            mPos.Execute("INSERT INTO Users (UserId, ShortName, Surname, FirstName, SiteId, Active) VALUES (40, 'Dee', 'Park', 'Dee', 3, 1)");
            var created = new List<PointOfSaleUser>();
            var synchroniser = new SolvevioUserSynchroniser(mPos.ConnectionString,
                new Fake<IPointOfSaleUserManager>().On("Create", a => { created.Add((PointOfSaleUser)a[0]); return null; }).Object);
            var dee = new Employee(Guid.NewGuid()) { FirstName = "Dee", LastName = "Young", MobilePhone = "0400 555 666", EmployeeStatusCode = EmploymentStatus.Current };

            PointOfSaleUser user = synchroniser.Synchronise(dee);

            Assert.Equal("Dee_1", user.ShortName);
            Assert.Equal(user, created.Single());
            int userId = Convert.ToInt32(mPos.Scalar("SELECT MAX(UserId) FROM Users"));
            Assert.Equal(userId, user.UserId);
            Assert.Equal("Dee_1 Young 0400 555 666 3 1", mPos.Scalar(
                "SELECT ShortName || ' ' || Surname || ' ' || MobilePhone || ' ' || SiteId || ' ' || Active FROM Users WHERE UserId = @p0", userId));

            // Later she leaves: her POS user is updated and made inactive.
            user.Id = Guid.NewGuid();
            dee.PointOfSaleUser = user;
            dee.EmployeeStatusCode = EmploymentStatus.Terminated;
            dee.MobilePhone = "0400 777 888";
            synchroniser.Synchronise(dee);

            Assert.Equal("0400 777 888 0", mPos.Scalar("SELECT MobilePhone || ' ' || Active FROM Users WHERE UserId = @p0", userId));
            Assert.Single(created);
        }
    }
}

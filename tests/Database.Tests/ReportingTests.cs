using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// What reports and exports read: areas' hourly wages, the revenue of areas for a pay period, the
    /// changes waiting for upload to Kibana, and the group's site settings.
    /// </summary>
    [Collection("Database")]
    public class ReportingTests
    {
        [Fact]
        public void AreaHourlyWagesAreSavedTotalledAndListedForASite()
        {
            Guid groupId = Guid.NewGuid();
            Guid siteId = Guid.NewGuid();
            Guid barId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Hotel')", siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, ADesc) VALUES (@p0, @p1, @p2, 'Bar staff', 'BAR')", barId, siteId, groupId);
            var weekending = new DateTime(2024, 7, 7);
            var friday = new DateTime(2024, 7, 5);
            var manager = new AreaHourlyWagesDbManager(new AreaDbManager());
            Func<int, AreaHourlyWages> hour = at => new AreaHourlyWages
            {
                Area = new SimpleArea { Id = barId }, Hour = friday.AddHours(at), ActualsIndicator = true, Weekending = weekending, GroupId = groupId
            };
            AreaHourlyWages six = hour(18);
            six.TotalWages = 80m;
            manager.Save(six);
            AreaHourlyWages seven = hour(19);
            seven.TotalWages = 95.5m;
            manager.Save(seven);
            six.TotalWages = 84m;
            manager.Save(six);

            Assert.Equal(179.5m, manager.WeeklyWageAmount(CostType.Actual, groupId, weekending));
            Assert.Equal(179.5m, manager.WeeklyWageAmount(CostType.Actual, groupId, weekending, barId));
            Assert.Equal(0m, manager.WeeklyWageAmount(CostType.Scheduled, groupId, weekending));
            var list = manager.RetrieveAreaListForRange(siteId, new Guid[0], friday, friday.AddDays(1), true, groupId, weekending).OrderBy(o => o.Hour).ToList();
            Assert.Equal(new[] { 84m, 95.5m }, list.Select(o => o.TotalWages));
            Assert.Equal("BAR", list[0].Area.Abbreviation);
            Assert.Single(manager.RetrieveAreaListForRange(siteId, new[] { barId }, friday.AddHours(19), friday.AddDays(1), true, groupId, weekending));

            manager.Delete(seven);
            Assert.Equal(84m, manager.WeeklyWageAmount(CostType.Actual, groupId, weekending));
            manager.DeleteForGroupWeekending(groupId, weekending, CostType.Actual);
            Assert.Equal(0m, manager.WeeklyWageAmount(CostType.Actual, groupId, weekending));
        }

        [Fact]
        public void AreasRevenueIsReloadedForAPayPeriodAndAdjusted()
        {
            Guid groupId = Guid.NewGuid();
            Guid siteId = Guid.NewGuid();
            Guid barId = Guid.NewGuid();
            Guid stream = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Hotel')", siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p1, @p2, 'Bar staff')", barId, siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO RevenueStream (Id, SiteId, Description) VALUES (@p0, @p1, 'Bar')", stream, siteId);
            DatabaseFixture.Execute("INSERT INTO AreaRevenueStreams (AreaId, RevenueStreamId, RevenuePercent) VALUES (@p0, @p1, 0.25)", barId, stream);
            string revenue = "INSERT INTO Revenue (RevStreamID, RevenueDate, ActualRevenueAmount, EstimatedRevenueAmount) VALUES (@p0, @p1, @p2, 0)";
            DatabaseFixture.Execute(revenue, stream, new DateTime(2024, 7, 6), 200m);
            DatabaseFixture.Execute(revenue, stream, new DateTime(2024, 7, 8), 400m);
            DatabaseFixture.Execute(revenue, stream, new DateTime(2024, 7, 10), 600m);
            DatabaseFixture.Execute(revenue, stream, new DateTime(2024, 7, 15), 1000m);
            var payPeriod = new PayPeriod(new DateTime(2024, 7, 14), groupId);
            new PayPeriodDbManager().Create(payPeriod);

            var manager = new PayRevenueDbManager();
            var barRevenue = manager.RetrievePayRevenue(siteId, new DateTime(2024, 7, 7), new DateTime(2024, 7, 14));
            Assert.Equal(300m, barRevenue.Single().Value);
            Assert.Equal(barId, barRevenue.Single().Key);

            manager.ReloadPayRevenue(siteId, payPeriod, new DateTime(2024, 7, 7), new DateTime(2024, 7, 14));
            var bar = new Area(barId);
            Assert.Equal(300m, manager.RetrieveRevenueForArea(bar, payPeriod.Id).Revenue);
            manager.AdjustRevenue(bar, payPeriod, -20m);
            PayRevenue read = manager.RetrieveRevenueForArea(groupId, new DateTime(2024, 7, 14), bar);
            Assert.Equal(280m, read.Revenue);
            Assert.Equal(1, read.UpdateNumber);

            manager.Delete(new DateTime(2024, 7, 14), groupId);
            Assert.Null(manager.RetrieveRevenueForArea(bar, payPeriod.Id));
        }

        [Fact]
        public void KibanaChangesAreReadAfterTheLastUpload()
        {
            var manager = new KibanaSyncDbManager();
            long before = manager.GetKibanaSyncTimestamp();
            string change = @"INSERT INTO KibanaSync ([__Action], [__TableName], [__DateTime], RecordId, AreaDescription, WeekendingDate, DateHour,
                ActualsIndicator, TotalWages, [Group], Site, RecordType) VALUES (@p0, 'AreaHourlyWages', '2024-07-05T18:00:00+10:00', @p1, 'Bar staff',
                @p2, @p3, 1, @p4, 'Hotels', 'Hotel', 'Wages')";
            DatabaseFixture.Execute(change, "I", "bar-18", new DateTime(2024, 7, 7), new DateTime(2024, 7, 5, 18, 0, 0), 84m);
            DatabaseFixture.Execute(change, "U", "bar-19", new DateTime(2024, 7, 7), new DateTime(2024, 7, 5, 19, 0, 0), 95.5m);

            long now = manager.GetKibanaSyncTimestamp();
            Assert.True(now > before);
            var records = manager.RetrieveList(before).ToList();
            Assert.Equal(new[] { 'I', 'U' }, records.Select(o => o.Action));
            Assert.Equal(now, records[1].KibanaSyncIdent);
            Assert.Equal("2024-07-05T08:00:00.000Z", records[0].TimeStamp);
            Assert.Equal("Hotels", records[1].Group);
            Assert.Equal(95.5m, records[1].TotalWages);
            Assert.True(records[1].ActualsIndicator);

            Assert.True(manager.SetLastKibanaSyncTimestamp(now));
            Assert.Equal(now, manager.GetLastKibanaSyncTimestamp());
            Assert.Empty(manager.RetrieveList(manager.GetLastKibanaSyncTimestamp()));
        }

        [Fact]
        public void SiteSettingsAreSavedPerGroupAndLoadedBack()
        {
            string connection = RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString;
            Guid groupId = Guid.NewGuid();
            var settings = new WorkforceDatabaseConfiguration(connection, groupId);
            settings.AddProperty("RosterUploadURL", "http://127.0.0.1:8080/upload");
            settings.AddProperty("Zen.Sms.Url", "http://127.0.0.1:8081/sms");
            settings.Save();

            var loaded = new WorkforceDatabaseConfiguration(connection, groupId);
            Assert.Equal("http://127.0.0.1:8080/upload", loaded.GetString("RosterUploadURL"));
            Assert.Null(new WorkforceDatabaseConfiguration(connection, Guid.NewGuid()).GetProperty("RosterUploadURL"));
            Assert.Null(new WorkforceDatabaseConfiguration(connection, groupId, "KIOSK").GetProperty("RosterUploadURL"));

            loaded.ClearProperty("Zen.Sms.Url");
            loaded.SetProperty("RosterUploadURL", "http://127.0.0.1:9090/upload");
            loaded.Save();
            settings.Load();
            Assert.Equal("http://127.0.0.1:9090/upload", settings.GetString("RosterUploadURL"));
            Assert.Null(settings.GetProperty("Zen.Sms.Url"));
        }
    }
}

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
    /// Hourly revenue of a site's revenue streams, actual and forecast.
    /// </summary>
    [Collection("Database")]
    public class HourlyRevenueDbManagerTests
    {
        private static IHourlyRevenueManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IHourlyRevenueManager>();
        }

        [Fact]
        public void HourlyRevenueIsSavedAndReadForARange()
        {
            IHourlyRevenueManager manager = Manager();
            Guid siteId = Guid.NewGuid();
            Guid bar = Guid.NewGuid();
            var monday = new DateTime(2024, 7, 1);
            manager.Create(new HourlyRevenue { SiteId = siteId, RevenueStreamId = bar, RevenueDateTime = monday.AddHours(18), Amount = 120.5m, CostType = CostType.Actual });
            manager.Create(new HourlyRevenue { SiteId = siteId, RevenueStreamId = bar, RevenueDateTime = monday.AddHours(19), Amount = 80m, CostType = CostType.Actual });
            manager.Create(new HourlyRevenue { SiteId = siteId, RevenueStreamId = bar, RevenueDateTime = monday.AddDays(1).AddHours(18), Amount = 99m, CostType = CostType.Actual });

            var read = manager.RetrieveList(siteId, monday, monday.AddDays(1).AddMinutes(-1), CostType.Actual).OrderBy(o => o.RevenueDateTime).ToList();
            Assert.Equal(new[] { "18 120.50", "19 80.00" }, read.Select(o => string.Format("{0:HH} {1:0.00}", o.RevenueDateTime, o.Amount)));
            Assert.All(read, o => Assert.Equal(new object[] { siteId, bar, CostType.Actual }, new object[] { o.SiteId, o.RevenueStreamId, o.CostType }));
            Assert.Empty(manager.RetrieveList(Guid.NewGuid(), monday, monday.AddDays(7), CostType.Actual));
        }

        [Fact]
        public void AnHourSavedAgainReplacesItsAmountAndForecastsStayApartFromActuals()
        {
            IHourlyRevenueManager manager = Manager();
            Guid siteId = Guid.NewGuid();
            Guid bar = Guid.NewGuid();
            var hour = new DateTime(2024, 7, 1, 18, 0, 0);
            manager.Create(new HourlyRevenue { SiteId = siteId, RevenueStreamId = bar, RevenueDateTime = hour, Amount = 120m, CostType = CostType.Actual });
            manager.Create(new HourlyRevenue { SiteId = siteId, RevenueStreamId = bar, RevenueDateTime = hour, Amount = 100m, CostType = CostType.Scheduled });
            manager.Create(new HourlyRevenue { SiteId = siteId, RevenueStreamId = bar, RevenueDateTime = hour, Amount = 110m, CostType = CostType.Scheduled });

            Assert.Equal(120m, manager.RetrieveList(siteId, hour, hour, CostType.Actual).Single().Amount);
            HourlyRevenue forecast = manager.RetrieveList(siteId, hour, hour, CostType.Scheduled).Single();
            Assert.Equal(110m, forecast.Amount);
            Assert.Equal(CostType.Scheduled, forecast.CostType);
        }
    }
}

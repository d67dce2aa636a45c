using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Rosters;
using Xunit;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// The revenue of the week ending Sunday 15 June 2025 forecast from past revenue, as the
    /// revenue editor does: daily revenue from the average of last month's actuals plus 10%, and
    /// hourly revenue from last week's actuals.
    /// </summary>
    public class RevenueForecastTests
    {
        [Fact]
        public void WeeksRevenueIsForecastFromPastRevenue()
        {
            DateTime weekending = new DateTime(2025, 6, 15);
            var site = new SimpleArea { Id = Guid.NewGuid(), Description = "Harbour Hotel" };
            var bar = new RevenueStream(Guid.NewGuid(), "Bar");
            var mapping = new RevenueForecastSiteMapping { Site = site };
            mapping.AddRevenueStream(bar);
            mapping.DailyConfig = new RevenueForecastDailyConfig("Last month + 10%")
            {
                Id = Guid.NewGuid(), BasedOnMethod = RevenueForecastMethodType.LastMonthAverage, IsDerivedFromActuals = true,
                IsRevenueAdjustedByPercentage = true, AdjustmentAmount = 10m, DaysToApply = 2 | 32, // Monday and Friday
            };
            mapping.HourlyConfig = new RevenueForecastHourlyConfig("Last week")
            {
                Id = Guid.NewGuid(), BasedOnMethod = RevenueForecastMethodType.LastWeek, IsDerivedFromActuals = true,
            };

            // May's Monday takings in the bar, and last Monday's evening by the hour.
            var asked = new List<string>();
            var mondaysInMay = new[] { 5, 12, 19, 26 }.Zip(new[] { 1000m, 1200m, 1100m, 1300m },
                (day, amount) => new Revenue { RevenueStream = bar, RevenueDate = new DateTime(2025, 5, day), ActualRevenueAmount = amount });
            var revenueManager = new Fake<IRevenueManager>().On("RetrieveList", a =>
            {
                asked.Add(string.Format("daily {0:yyyy-MM-dd} {1:yyyy-MM-dd}", a[1], a[2]));
                return mondaysInMay.ToList();
            });
            DateTime lastMonday = new DateTime(2025, 6, 2);
            var hourlyManager = new Fake<IHourlyRevenueManager>().On("RetrieveList", a =>
            {
                asked.Add(string.Format("hourly {0:yyyy-MM-dd HH:mm} {1:yyyy-MM-dd HH:mm} {2}", a[1], a[2], (CostType)a[3] == CostType.Actual ? "actual" : "scheduled"));
                return new[]
                {
                    new HourlyRevenue { SiteId = site.Id, RevenueStreamId = bar.Id, RevenueDateTime = lastMonday.AddHours(18), Amount = 300m, CostType = CostType.Actual },
                    new HourlyRevenue { SiteId = site.Id, RevenueStreamId = bar.Id, RevenueDateTime = lastMonday.AddHours(19), Amount = 450m, CostType = CostType.Actual },
                };
            });

            RevenueContainer forecast = new RevenueForecaster(revenueManager.Object, hourlyManager.Object).Forecast(mapping, weekending);

            Assert.Equal(new[] { "daily 2025-05-01 2025-05-31", "hourly 2025-06-02 00:00 2025-06-08 23:59 actual" }, asked);
            Assert.Equal(new[] { "Mon 2025-06-09 1265.00", "Fri 2025-06-13 0.00" },
                forecast.DailyRevenue.Select(o => string.Format("{0:ddd yyyy-MM-dd} {1:0.00}", o.RevenueDate, o.EstimatedRevenueAmount)));
            Assert.All(forecast.DailyRevenue, o => Assert.Equal(bar.Id, o.RevenueStream.Id));
            Assert.Equal(new[] { "2025-06-09 18:00 300", "2025-06-09 19:00 450" },
                forecast.HourlyRevenue.Select(o => string.Format("{0:yyyy-MM-dd HH:mm} {1:0}", o.RevenueDateTime, o.Amount)));
            Assert.All(forecast.HourlyRevenue, o => Assert.Equal(CostType.Scheduled, o.CostType));
        }
    }
}

using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Daily revenue of the revenue streams (entered, imported and copied from hourly revenue), revenue
    /// forecast settings of sites, and site targets.
    /// </summary>
    [Collection("Database")]
    public class RevenueTests
    {
        [Fact]
        public void RevenueIsEnteredImportedCopiedFromHourlyAndSharedToRosters()
        {
            Guid groupId = Guid.NewGuid();
            Guid siteId = Guid.NewGuid();
            Guid areaId = Guid.NewGuid();
            Guid bar = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Hotel')", siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p1, @p2, 'Bar staff')", areaId, siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO RevenueStream (Id, SiteId, Description) VALUES (@p0, @p1, 'Bar')", bar, siteId);
            var monday = new DateTime(2024, 7, 1);

            var manager = new RevenueDbManager();
            var revenue = new Revenue { RevenueDate = monday, EstimatedRevenueAmount = 1000m, EstimatedInputTypeCode = RevenueEstimatedInputMethod.WeekSpecified };
            revenue.RevenueStream.Id = bar;
            manager.Create(revenue);
            Revenue read = manager.Retrieve(monday, bar);
            Assert.Equal("Bar", read.RevenueStream.Description);
            Assert.Equal(1000m, read.EstimatedRevenueAmount);
            Assert.Equal(RevenueEstimatedInputMethod.WeekSpecified, read.EstimatedInputTypeCode);

            read.ActualRevenueAmount = 900m;
            read.ActualInputTypeCode = RevenueActualInputMethod.ManualEntry;
            manager.Update(monday, bar, read);
            read = manager.Retrieve(monday, bar);
            Assert.Equal(900m, read.ActualRevenueAmount);
            Assert.Equal(1, read.UpdateNumber);

            // The point of sale import adds to the day's actuals, or replaces them.
            Func<decimal, Revenue> imported = amount =>
            {
                var day = new Revenue { RevenueDate = monday.AddDays(1), ActualRevenueAmount = amount };
                day.RevenueStream.Id = bar;
                return day;
            };
            manager.UpdateRevenueStreamActual(imported(300m), true);
            manager.UpdateRevenueStreamActual(imported(50m), false);
            Assert.Equal(350m, manager.Retrieve(monday.AddDays(1), bar).ActualRevenueAmount);
            manager.UpdateRevenueStreamActual(imported(20m), true);
            Assert.Equal(20m, manager.Retrieve(monday.AddDays(1), bar).ActualRevenueAmount);

            var forecast = new Revenue { RevenueDate = monday.AddDays(1), EstimatedRevenueAmount = 400m, EstimatedInputTypeCode = RevenueEstimatedInputMethod.PosImport };
            forecast.RevenueStream.Id = bar;
            manager.UpdateRevenueStreamForecast(forecast, true);
            Assert.Equal(400m, manager.Retrieve(monday.AddDays(1), bar).EstimatedRevenueAmount);

            // Hourly point of sale revenue becomes the day's actual revenue.
            string hourly = "INSERT INTO HourlyRevenue (RevStreamId, SiteId, DateTime, ActualsInd, Amount) VALUES (@p0, @p1, @p2, 1, @p3)";
            DatabaseFixture.Execute(hourly, bar, siteId, monday.AddDays(2).AddHours(10), 100m);
            DatabaseFixture.Execute(hourly, bar, siteId, monday.AddDays(2).AddHours(11), 150m);
            manager.CopyFromHourly(siteId, monday.AddDays(2));
            Assert.Equal(250m, manager.Retrieve(monday.AddDays(2), bar).ActualRevenueAmount);
            DatabaseFixture.Execute(hourly, bar, siteId, monday.AddDays(2).AddHours(12), 50m);
            manager.CopyFromHourly(siteId, monday.AddDays(2));
            read = manager.Retrieve(monday.AddDays(2), bar);
            Assert.Equal(300m, read.ActualRevenueAmount);
            Assert.Equal(RevenueActualInputMethod.PosImport, read.ActualInputTypeCode);

            Assert.Equal(new[] { 900m, 20m, 300m }, manager.RetrieveListForWeekending(siteId, monday.AddDays(6)).OrderBy(o => o.RevenueDate).Select(o => o.ActualRevenueAmount));

            // A roster of an area with half the bar's revenue.
            Guid rosterId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO AreaRevenueStreams (AreaId, RevenueStreamId, RevenuePercent) VALUES (@p0, @p1, 0.5)", areaId, bar);
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate) VALUES (@p0, @p1, @p2, @p3)", rosterId, areaId, monday, monday.AddDays(6));
            var roster = new Roster { Id = rosterId, DaysOfOperation = 127 };
            roster.Area.SiteId = siteId;
            var shared = manager.RetrieveRosterRevenueList(roster).OrderBy(o => o.RevenueDate).ToList();
            Assert.Equal(new[] { 450m, 10m, 150m }, shared.Select(o => o.ActualRevenueAmount));
            Assert.Equal(500m, shared[0].EstimatedRevenueAmount);

            manager.Delete(monday, bar);
            Assert.Null(manager.Retrieve(monday, bar));
        }

        [Fact]
        public void RevenueForecastSettingsAreKeptAndMappedToSites()
        {
            Guid groupId = Guid.NewGuid();
            Guid siteId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, ADesc) VALUES (@p0, @p0, @p1, 'Hotel', 'HTL')", siteId, groupId);
            var manager = new RevenueForecastDbManager();

            var hourly = new RevenueForecastHourlyConfig("Last week plus 5%")
            {
                GroupId = groupId, BasedOnMethod = RevenueForecastMethodType.LastWeek, IsRevenueAdjusted = true, AdjustmentAmount = 5m
            };
            manager.Create(hourly);
            var daily = new RevenueForecastDailyConfig("Chosen week")
            {
                GroupId = groupId, BasedOnMethod = RevenueForecastMethodType.LastYearSameWeek, BasedOnWeekendingDate = new DateTime(2023, 7, 9),
                IsRevenueAdjustedByFixedAmount = true, AdjustmentAmount = 250m, DaysToApply = 62
            };
            manager.Create(daily);

            RevenueForecastHourlyConfig readHourly = manager.RetrieveHourlyConfig(hourly.Id);
            Assert.Equal("Last week plus 5%", readHourly.Description);
            Assert.True(readHourly.IsRevenueAdjusted);
            Assert.Equal(DateTime.MinValue, readHourly.BasedOnWeekendingDate);
            RevenueForecastDailyConfig readDaily = manager.RetrieveDailyConfig(daily.Id);
            Assert.Equal(RevenueForecastMethodType.LastYearSameWeek, readDaily.BasedOnMethod);
            Assert.Equal(new DateTime(2023, 7, 9), readDaily.BasedOnWeekendingDate);
            Assert.Equal(62, readDaily.DaysToApply);
            Assert.Equal(250m, readDaily.AdjustmentAmount);

            daily.DaysToApply = 127;
            daily.Description = "Chosen week, every day";
            manager.Update(daily.Id, daily);
            hourly.AdjustmentAmount = 7.5m;
            manager.Update(hourly.Id, hourly);
            Assert.Equal(127, manager.RetrieveDailyList(groupId).Single().DaysToApply);
            Assert.Equal(7.5m, manager.RetrieveHourlyList(groupId).Single().AdjustmentAmount);

            manager.SetMapping(siteId, hourly.Id, Guid.Empty);
            manager.SetMapping(siteId, hourly.Id, daily.Id);
            RevenueForecastSiteMapping mapping = manager.RetrieveSiteConfigurationList(Guid.NewGuid(), groupId).Single();
            Assert.Equal("HTL", mapping.Site.Abbreviation);
            Assert.Equal(hourly.Id, mapping.HourlyConfig.Id);
            Assert.Equal("Chosen week, every day", mapping.DailyConfig.Description);

            manager.SetMapping(siteId, Guid.Empty, Guid.Empty);
            manager.Delete(hourly);
            manager.Delete(daily);
            Assert.Null(manager.RetrieveHourlyConfig(hourly.Id));
            Assert.Empty(manager.RetrieveDailyList(groupId));
            Assert.Equal(Guid.Empty, manager.RetrieveSiteConfigurationList(Guid.NewGuid(), groupId).Single().DailyConfig.Id);
        }

        [Fact]
        public void SiteTargetsAreKeptAndPassedDownToDepartments()
        {
            Guid groupId = Guid.NewGuid();
            Guid siteId = Guid.NewGuid();
            Guid kitchenId = Guid.NewGuid();
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Hotel')", siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p1, @p2, 'Kitchen')", kitchenId, siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, DefaultAreaId) VALUES (@p0, @p1, @p2)", employeeId, groupId, kitchenId);
            var manager = new SiteTargetDbReader();

            var target = new SiteTarget
            {
                AreaId = siteId, TargetWageCostPercentage = 28.5m, TargetApplyTypeId = TargetType.Percentage, TargetAverageAge = 22,
                OperationalMinutes = 960, AreaStartOfDay = new DateTime(1950, 1, 1, 6, 0, 0)
            };
            foreach (DayOfWeek day in new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday })
            {
                target.SetIsWorkingOnDayOfWeek(day, true);
            }

            manager.Create(target);
            var kitchenTarget = new SiteTarget { AreaId = kitchenId, TargetWageAmount = 5000m, OperationalMinutes = 1200, AreaStartOfDay = new DateTime(1950, 1, 1, 5, 0, 0) };
            manager.Create(kitchenTarget);

            SiteTarget read = manager.RetrieveSiteTargetForArea(siteId);
            Assert.Equal(28.5m, read.TargetWageCostPercentage);
            Assert.Equal(TargetType.Percentage, read.TargetApplyTypeId);
            Assert.Equal(62, read.DaysOfOperation);
            Assert.Equal(new DateTime(1950, 1, 1, 6, 0, 0), read.AreaStartOfDay);
            Assert.Equal(5000m, manager.RetrieveSiteTargetForArea(kitchenId).TargetWageAmount);
            Assert.Equal(2, manager.RetrieveList(groupId).Count);
            Assert.Contains(manager.RetrieveSiteTargets(), o => o.Id == target.Id);
            Assert.DoesNotContain(manager.RetrieveSiteTargets(), o => o.Id == kitchenTarget.Id);
            Assert.Equal(target.Id, manager.RetrieveSiteTargetForEmployee(new Employee(employeeId)).Id);
            Assert.Equal(target.Id, manager.RetrieveBestSiteTarget(new Area(kitchenId) { SiteId = siteId, AreaType = AreaType.Department }).Id);
            Assert.Equal(kitchenTarget.Id, manager.RetrieveBestSiteTarget(new Area(kitchenId) { SiteId = siteId, AreaType = AreaType.CostCenter }).Id);

            target.TargetWageCostPercentage = 30m;
            manager.Update(target.Id, target);
            Assert.Equal(30m, manager.RetrieveSiteTargetForArea(siteId).TargetWageCostPercentage);

            // The site's hours and days pass down to its departments; a kitchen roster loses its weekend shift.
            Guid rosterId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, DaysOfOperation, RosterStatusCodeId) VALUES (@p0, @p1, 62, 0)", rosterId, kitchenId);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, DayOfWeekCodeId) VALUES (@p0, @p1, 2)", Guid.NewGuid(), rosterId);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, DayOfWeekCodeId) VALUES (@p0, @p1, 7)", Guid.NewGuid(), rosterId);
            manager.UpdateHireachy(siteId, target);
            read = manager.RetrieveSiteTargetForArea(kitchenId);
            Assert.Equal(new DateTime(1950, 1, 1, 6, 0, 0), read.AreaStartOfDay);
            Assert.Equal(960, read.OperationalMinutes);
            Assert.Equal(62, read.DaysOfOperation);
            Assert.Equal(1L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM RosterDetail WHERE RosterId = @p0", rosterId)));
        }
    }
}

/*
 * Builds one week's revenue forecast for a site from its past revenue: daily amounts per revenue
 * stream, and hourly amounts per stream, weekday and hour. Forecast runs the daily path when the
 * mapping's daily config has a non-empty Id and the hourly path when the hourly config does, and
 * collects both results in one RevenueContainer. Each path picks a past date range or week from
 * the config's BasedOnMethod, reads revenue through the injected managers, then averages or copies
 * it by weekday. Every amount goes through the config's CalculateAdjustedAmount before it is
 * placed on the matching day of the target week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Rosters
{
    public class RevenueForecaster
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(RevenueForecaster));
        private IRevenueManager m_revenueManager;
        private IHourlyRevenueManager m_hourlyRevenueManager;

        /// <summary>
        /// Stores the two managers as given. Daily forecasting reads through the revenue manager
        /// and hourly forecasting through the hourly manager.
        /// </summary>
        public RevenueForecaster(IRevenueManager revenueManger, IHourlyRevenueManager hourlyRevenueManager)
        {
            m_revenueManager = revenueManger;
            m_hourlyRevenueManager = hourlyRevenueManager;
        }

        /// <summary>
        /// Returns one HourlyRevenue for each stream, weekday and hour found in the chosen history
        /// window, dated into the week that ends on forWeekending.
        /// </summary>
        private IEnumerable<HourlyRevenue> ForecastHourly(RevenueForecastHourlyConfig forecastSettings, IEnumerable<RevenueStream> revenueStreams, Guid siteId, DateTime forWeekending)
        {
            log.DebugFormat("Forecasting hourly revenue for site {0} and weekending {1}",siteId, forWeekending);
            // Dropping the time part makes every window below start and end on whole days.
            DateTime toForecast = forWeekending.Date;
            
            List<HourlyRevenue> hourlyResult = new List<HourlyRevenue>();
            // If the config is neither an average nor a fixed adjustment, or no case matches, both
            // dates stay at DateTime.MinValue.
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;

            if (forecastSettings.IsAverageHistoricalAdjustment())
            {
                switch (forecastSettings.BasedOnMethod)
                {
                    case RevenueForecastMethodType.LastMonthAverage:
                        // A weekending in March gives the 1st through the last day of February, so
                        // the average covers the whole previous calendar month.
                        DateTime lastMonth = toForecast.AddMonths(-1);
                        startDate = new DateTime(lastMonth.Year, lastMonth.Month, 1);
                        endDate = startDate.AddMonths(1).AddDays(-1);

                        break;
                    case RevenueForecastMethodType.LastYearAverage:
                        // Covers 1 January through 31 December of the year before the target
                        // weekending.
                        startDate = new DateTime(toForecast.AddYears(-1).Year, 1, 1);
                        endDate = startDate.AddYears(1).AddDays(-1);
                        break;
                    case RevenueForecastMethodType.ThisYearToDateAverage:
                        startDate = new DateTime(toForecast.Year, 1, 1);
                        // Stops seven days before the target weekending, so the target week itself
                        // is not averaged.
                        endDate = toForecast.AddDays(-7);
                        break;
                }
            }
            else if (forecastSettings.IsFixedHistoricalAdjustment())
            {
                // Offset in days from the target weekending back to the source weekending.
                long weekdiffToChosenWeekending = 0;
                switch (forecastSettings.BasedOnMethod)
                {
                    case RevenueForecastMethodType.LastWeek:
                        weekdiffToChosenWeekending = -7;
                        break;
                    case RevenueForecastMethodType.LastMonthSameWeek:
                        weekdiffToChosenWeekending = -28;
                        break;
                    case RevenueForecastMethodType.LastYearSameWeek:
                        weekdiffToChosenWeekending = -364;
                        break;
                    case RevenueForecastMethodType.ChosenWeek:
                        // A week count of 3 from DateUtilities.DateDiff gives an offset of -21
                        // days.
                        weekdiffToChosenWeekending = -7 * DateUtilities.DateDiff(forecastSettings.BasedOnWeekendingDate, DateInterval.Week, toForecast);
                        break;

                }
                // For LastWeek the source week ends 7 days before the target weekending, and
                // AddDays(-6) makes startDate its first day, giving seven days in all.
                endDate = toForecast.AddDays(weekdiffToChosenWeekending);
                startDate = endDate.AddDays(-6);
            }

            // Reads actual revenue by default, or scheduled revenue when the config is not derived
            // from actuals.
            CostType type = CostType.Actual;
            if (!forecastSettings.IsDerivedFromActuals)
                type = CostType.Scheduled;

            // The end bound is moved to 23:59 on endDate so that the hourly rows of the last day
            // fall inside the range.
            List<HourlyRevenue> lastRevenue = m_hourlyRevenueManager.RetrieveList(siteId, startDate, endDate.AddDays(1).AddMinutes(-1),type).OrderBy(o=>o.RevenueDateTime).ThenBy(o=>o.RevenueDateTime.Hour).ToList<HourlyRevenue>();

            // For each day's revenue in the Revenue stream collection
            var queryGroup = from revenue in lastRevenue
                             group revenue by new { revenue.RevenueStreamId, revenue.RevenueDateTime.DayOfWeek, revenue.RevenueDateTime.Hour };

            // Each group holds every historical row for one stream, weekday and hour. Three
            // Mondays at 10:00 for a stream form one group of three amounts.
            foreach (var group in queryGroup)
            {
                HourlyRevenue result = lastRevenue.FirstOrDefault(o => o.RevenueDateTime.DayOfWeek == group.Key.DayOfWeek && o.RevenueStreamId == group.Key.RevenueStreamId && o.RevenueDateTime.Hour == group.Key.Hour);
                if (result != null)
                {
                    // The group's average is rounded to 2 decimals before the config's adjustment
                    // is applied. Amounts of 100, 110 and 121 average to 110.33.
                    decimal forecastedAmount = Math.Round(@group.Average(o => o.Amount), 2);
                    forecastedAmount = forecastSettings.CalculateAdjustedAmount(forecastedAmount);
                    HourlyRevenue amount = new HourlyRevenue();
                    // Moves the averaged slot onto the same weekday of the target week and adds
                    // the hour back on.
                    amount.RevenueDateTime = toForecast.DateInWeekending(group.Key.DayOfWeek).AddHours(group.Key.Hour);
                    amount.Amount = forecastedAmount;
                    amount.CostType = type;
                    amount.SiteId = siteId;
                    amount.RevenueStreamId = group.Key.RevenueStreamId;
                    amount.CostType = CostType.Scheduled;
                    hourlyResult.Add(amount);
                }
            }

            // Orders the forecast chronologically across the week.
            IEnumerable<HourlyRevenue> queryResult =
                from o in hourlyResult
                orderby o.RevenueDateTime ascending, o.RevenueDateTime.Hour ascending
                select o;

            return queryResult.ToList<HourlyRevenue>();
        }

        /// <summary>
        /// Builds one placeholder Revenue for each forecast weekday and stream, then fills in
        /// EstimatedRevenueAmount by the config's method: a chosen amount, an average over a past
        /// range, or a copy of one past week.
        /// </summary>
        private IEnumerable<Revenue> ForecastDaily(RevenueForecastDailyConfig forecastSettings, IEnumerable<RevenueStream> revenueStreams, Guid siteId, DateTime forweekending)
        {
            log.DebugFormat("Forecasting daily revenue for site {0} and weekending {1}", siteId, forweekending);
            
            DateTime toForecast = forweekending.Date;
            List<Revenue> toForecastResult = new List<Revenue>();
            // Offsets -6 to 0 walk the seven days that end on the weekending. Days the config does
            // not forecast get no placeholder, so later steps cannot fill them.
            for (int i = -6; i <= 0; i++)
            {
                DateTime day = toForecast.AddDays(i);
                if (!forecastSettings.IsForecastedForDayofWeek(day.DayOfWeek))
                    continue;

                foreach (RevenueStream stream in revenueStreams)
                {
                    Revenue rev = new Revenue();
                    rev.RevenueStream.Id = stream.Id;
                    rev.RevenueDate = day;
                    toForecastResult.Add(rev);
                }
            }

            // ChosenAmount writes the same adjusted fixed amount to every placeholder and reads no
            // history.
            if (forecastSettings.BasedOnMethod == RevenueForecastMethodType.ChosenAmount)
            {
                foreach (Revenue r in toForecastResult)
                {
                    r.EstimatedRevenueAmount = forecastSettings.CalculateAdjustedAmount(forecastSettings.BasedOnThisChosenAmount);
                }
            
            }
            else if (forecastSettings.IsAverageHistoricalAdjustment())
            {
                DateTime startDate = DateTime.MinValue;
                DateTime endDate = DateTime.MinValue;
                switch (forecastSettings.BasedOnMethod)
                {
                    case RevenueForecastMethodType.LastMonthAverage:
                        DateTime lastMonth = toForecast.AddMonths(-1);
                        startDate = new DateTime(lastMonth.Year, lastMonth.Month, 1);
                        endDate = startDate.AddMonths(1).AddDays(-1);
                       
                        break;
                    case RevenueForecastMethodType.LastYearAverage:
                        startDate = new DateTime(toForecast.AddYears(-1).Year, 1, 1);
                        endDate = startDate.AddYears(1).AddDays(-1);
                        break;
                    case RevenueForecastMethodType.ThisYearToDateAverage:
                        startDate = new DateTime(toForecast.Year, 1, 1);
                        endDate = toForecast.AddDays(-7);
                        break;
                }


                // The date windows are the same as in the hourly path. Rows with a zero amount,
                // and rows on weekdays that are not forecast, are removed before averaging.
                // Mondays of 100, 120 and 0 therefore average to 110, not 73.33.
                List<Revenue> lastRevenue = new List<Revenue>(m_revenueManager.RetrieveList(siteId, startDate, endDate));
                // We need to remove any results we don't want to work with
                if (forecastSettings.IsDerivedFromActuals)
                    lastRevenue.RemoveAll(o => o.ActualRevenueAmount == 0 || !forecastSettings.IsForecastedForDayofWeek(o.RevenueDate.DayOfWeek));
                else
                    lastRevenue.RemoveAll(o => o.EstimatedRevenueAmount == 0 || !forecastSettings.IsForecastedForDayofWeek(o.RevenueDate.DayOfWeek));

                // For each day's revenue in the Revenue stream collection
                var queryGroup = from revenue in lastRevenue
                                 group revenue by new { revenue.RevenueStream.Id, revenue.RevenueDate.DayOfWeek };

                // Groups history by stream and weekday. A group with no matching placeholder, such
                // as a stream missing from revenueStreams, is skipped.
                foreach (var revenueStreamGroup in queryGroup)
                {
                    Revenue result = toForecastResult.Find(revenue => revenue.RevenueDate.DayOfWeek == revenueStreamGroup.Key.DayOfWeek && revenue.RevenueStream.Id == revenueStreamGroup.Key.Id);
                    if (result != null)
                    {
                        result.EstimatedRevenueAmount = 0;
                        decimal forecastedAmount = 0;
                        if (forecastSettings.IsDerivedFromActuals)
                        {
                            forecastedAmount = Math.Round(@revenueStreamGroup.Average(o => o.ActualRevenueAmount), 2);
                        }

                        else 
                        {
                            forecastedAmount = Math.Round(@revenueStreamGroup.Average(o => o.EstimatedRevenueAmount), 2);
                        }
                        forecastedAmount = forecastSettings.CalculateAdjustedAmount(forecastedAmount);
                        result.EstimatedRevenueAmount = forecastedAmount;
                    }
                }
            }
            else if (forecastSettings.IsFixedHistoricalAdjustment())
            {
                long weekdiffToChosenWeekending = 0;
                switch (forecastSettings.BasedOnMethod)
                {
                    case RevenueForecastMethodType.LastWeek:
                        weekdiffToChosenWeekending = -7;
                        break;
                    case RevenueForecastMethodType.LastMonthSameWeek:
                        weekdiffToChosenWeekending = -28;
                        break;
                    case RevenueForecastMethodType.LastYearSameWeek:
                        weekdiffToChosenWeekending = -364;
                        break;
                    case RevenueForecastMethodType.ChosenWeek:
                        weekdiffToChosenWeekending = -7 * DateUtilities.DateDiff(forecastSettings.BasedOnWeekendingDate, DateInterval.Week, toForecast);
                        break;

                }

                // The fixed methods read one whole past week through RetrieveListForWeekending,
                // using the weekending moved by the offset.
                IEnumerable<Revenue> queryEnumerator = m_revenueManager.RetrieveListForWeekending(siteId, toForecast.AddDays(weekdiffToChosenWeekending));

                foreach (Revenue r in queryEnumerator)
                {
                    // Each past row is copied to the placeholder with the same weekday and stream.
                    // If several rows match one placeholder, the last row read sets the amount.
                    Revenue result = toForecastResult.Find(revenue => revenue.RevenueDate.DayOfWeek == r.RevenueDate.DayOfWeek && revenue.RevenueStream.Id == r.RevenueStream.Id);
                    if (result != null)
                    {
                        result.EstimatedRevenueAmount = 0;
                        decimal forecastedAmount = 0;
                        if (forecastSettings.IsDerivedFromActuals)
                        {
                            forecastedAmount = r.ActualRevenueAmount;
                        }

                        else
                        {
                            forecastedAmount = r.EstimatedRevenueAmount;
                        }
                        forecastedAmount = forecastSettings.CalculateAdjustedAmount(forecastedAmount);
                        result.EstimatedInputTypeCode = RevenueEstimatedInputMethod.None;
                        result.EstimatedRevenueAmount = forecastedAmount;

                    }
                }
            }
            return toForecastResult;
        }

        /// <summary>
        /// The two configs are checked separately, so the container can hold daily revenue, hourly
        /// revenue, both or neither.
        /// </summary>
        public RevenueContainer Forecast(RevenueForecastSiteMapping toForecast, DateTime forWeekending)
        {
            RevenueContainer container = new RevenueContainer();
            if (toForecast.DailyConfig.Id != Guid.Empty)
            {
                container.AddDailyRevenue(ForecastDaily(toForecast.DailyConfig, toForecast.RevenueStreams, toForecast.Site.Id, forWeekending));
            }
            if (toForecast.HourlyConfig.Id != Guid.Empty)
            {
                container.AddHourlyRevenue(ForecastHourly(toForecast.HourlyConfig, toForecast.RevenueStreams, toForecast.Site.Id, forWeekending));
            }
            return container;
        }
    }
}

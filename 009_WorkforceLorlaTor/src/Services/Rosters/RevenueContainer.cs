/*
 * Keeps daily and hourly revenue entries in two separate in-memory lists that callers fill through
 * the Add overloads, read through the two properties, and empty together with Clear.
 */
namespace Workforce.LorlaTor.Services.Rosters
{
    using System.Collections.Generic;

    using Workforce.LorlaTor.Core;

    public class RevenueContainer
    {
        public void AddHourlyRevenue(HourlyRevenue revenue)
        {
            m_hourlyRevenue.Add(revenue);
        }

        public void AddDailyRevenue(Revenue revenue)
        {
            m_dailyRevenue.Add(revenue);
        }

        /// <summary>
        /// Appends in enumeration order and keeps duplicates; a null sequence makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void AddDailyRevenue(IEnumerable<Revenue> revenueList)
        {
            m_dailyRevenue.AddRange(revenueList);
        }

        public void AddHourlyRevenue(IEnumerable<HourlyRevenue> revenueList)
        {
            m_hourlyRevenue.AddRange(revenueList);
        }

        public void Clear()
        {
            m_dailyRevenue.Clear();
            m_hourlyRevenue.Clear();
        }

        /// <summary>
        /// Returns the live list, so an unfinished enumeration fails if Add or Clear runs
        /// meanwhile.
        /// </summary>
        public IEnumerable<Revenue> DailyRevenue
        {
            get
            { 
                return m_dailyRevenue; 
            }
        }

        public IEnumerable<HourlyRevenue> HourlyRevenue
        {
            get
            {
                return m_hourlyRevenue;
            }
        }

        private List<HourlyRevenue> m_hourlyRevenue = new List<HourlyRevenue>();
        private List<Revenue> m_dailyRevenue = new List<Revenue>();
    }
}

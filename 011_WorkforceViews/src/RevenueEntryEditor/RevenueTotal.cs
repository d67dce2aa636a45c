/*
 * Holds a group of Revenue rows (one stream's working days, one weekday, or every row) and sums
 * their estimated and actual amounts on each read, so totals follow any change made to the shared
 * rows. It can also overwrite every row with an even share of a weekly amount.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.RevenueEntryEditor
{
    public class RevenueTotal
    {
        public RevenueTotal()
        {
            RevenueStream = Guid.Empty;
        }

        /// <summary>
        /// Callers add rows through the exposed collection; the sums always reflect its current
        /// contents.
        /// </summary>
        private Collection<Revenue> m_list = new Collection<Revenue>();
        public Collection<Revenue> Revenue { get { return m_list; } }

        /// <summary>
        /// Revenue stream identifier.
        /// </summary>
        public Guid RevenueStream { get; set; }

        /// <summary>
        /// Summed on every read; an empty list gives 0.
        /// </summary>
        public decimal ForecastTotal 
        { 
            get { return m_list.Sum( o => o.EstimatedRevenueAmount ); } 
        }

        public decimal ActualTotal 
        { 
            get { return m_list.Sum( o => o.ActualRevenueAmount ); } 
        } 

        /// <summary>
        /// Assign an equal amount of revenue to each day of the site's normal operation.
        /// </summary>
        /// <param name="totalAmount"></param>
        public void CalculateActualRevenuePerDayFromTotal( decimal totalAmount )
        {
            decimal revenuePerDay = 0;
            // A zero ValidDayCount skips the division and sets every row to 0; otherwise 700 over
            // 7 days puts 100 on each row, whatever amounts the rows held before.
            if ( ValidDayCount != 0 )
            {
                revenuePerDay = totalAmount / ValidDayCount;
            }


            foreach ( Revenue revenue in m_list )
            {
                revenue.ActualRevenueAmount = revenuePerDay;
            }
        }

        /// <summary>
        /// Assign an equal amount of revenue to each day of the site's normal operation.
        /// </summary>
        /// <param name="totalAmount"></param>
        public void CalculateEstimatedRevenuePerDayFromTotal( decimal totalAmount )
        {
            // Same even split as the actual version, applied to the estimates.
            decimal revenuePerDay = 0;
            if ( ValidDayCount != 0 )
            {
                revenuePerDay = totalAmount / ValidDayCount;
            }

            foreach ( Revenue revenue in m_list )
            {
                revenue.EstimatedRevenueAmount = revenuePerDay;
            }
        }

        /// <summary>
        /// Return the number of days the working site is operating within.
        /// </summary>
        public int ValidDayCount { get; set; }

        public DayOfWeek? DayOfWeek { get; set; }
    }
}

using System;

namespace Workforce.LorlaTor.Services.Solvevio
{
    /// <summary>
    /// One hour's sales of a revenue group at a location of a Solvevio site, as read from the
    /// point of sale database; SalesValue is net of tax.
    /// </summary>
    public class SolvevioHourlyRevenue
    {
        public int SiteId { get; set; }
        public int LocationNumber { get; set; }
        public int RevenueGroupNumber { get; set; }

        /// <summary>
        /// The date and hour of the sales, with minutes and seconds zero.
        /// </summary>
        public DateTime Date { get; set; }
        public decimal SalesValue { get; set; }
    }
}

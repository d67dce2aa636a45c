using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The wages of an area for one hour of a week, actual or scheduled.
    /// </summary>
    public class AreaHourlyWages
    {
        public AreaHourlyWages()
        {
            Area = new SimpleArea();
        }

        public SimpleArea Area { get; set; }

        public bool ActualsIndicator { get; set; }

        /// <summary>
        /// The start of the hour.
        /// </summary>
        public DateTime Hour { get; set; }

        public decimal TotalWages { get; set; }

        public DateTime Weekending { get; set; }

        public Guid GroupId { get; set; }
    }
}

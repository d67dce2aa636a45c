using System;

namespace Workforce.LorlaTor.Services.Exports.ZenWeeklyStatus
{
    /// <summary>
    /// A day's wages and hours of one point of sale user at a Solvevio site and location, as sent
    /// to Zen in the weekly status; ZenWageCollection adds records of the same day, user, site
    /// and location together.
    /// </summary>
    public class ZenWageRecord
    {
        public DateTime RosterDetailDate { get; set; }
        public int SolvevioUserId { get; set; }
        public int SolvevioSiteId { get; set; }
        public int SolvevioLocationId { get; set; }
        public decimal WageCost { get; set; }
        public decimal HoursWorked { get; set; }
    }
}

using System;

namespace Workforce.LorlaTor.Services.Exports.Kibana
{
    /// <summary>
    /// One changed row of hourly wages or revenue as read by GetKibanaSyncData for upload to
    /// Kibana: the change (Action, TableName, TimeStamp, KibanaSyncIdent) and the row's values.
    /// Dates are kept as UTC ISO 8601 text.
    /// </summary>
    public class KibanaHourlyWageRecord
    {
        public char Action { get; set; }
        public string TableName { get; set; }
        public string TimeStamp { get; set; }
        public long KibanaSyncIdent { get; set; }
        public string RecordId { get; set; }
        public string AreaDescription { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string WeekEndingDate { get; set; }
        public string DateHour { get; set; }
        public bool ActualsIndicator { get; set; }
        public decimal TotalWages { get; set; }
        public string Group { get; set; }
        public string Site { get; set; }
        public int RegId { get; set; }
        public string WorkType { get; set; }
        public string RecordType { get; set; }
        public string RevenueGroup { get; set; }
        public int RevenueGroupNo { get; set; }
        public decimal RevenueTotal { get; set; }
    }
}

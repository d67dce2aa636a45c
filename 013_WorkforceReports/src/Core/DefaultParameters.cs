namespace Workforce.Reports.Core
{
    /// <summary>
    /// The names of the parameters that every report and report filter is given: who and where
    /// it runs for, the period, the sort field, the filter used and the explanation printed on it.
    /// </summary>
    public static class DefaultParameters
    {
        public const string GroupId = "GroupId";
        public const string UserId = "UserId";
        public const string SiteId = "SiteId";

        public const string Weekending = "Weekending";
        public const string OnDate = "OnDate";
        public const string RangeBegin = "RangeBegin";
        public const string RangeEnd = "RangeEnd";
        public const string TemplateWeekNumber = "TemplateWeekNumber";

        public const string SortByField = "SortByField";
        public const string ExecutedFilter = "ExecutedFilter";
        public const string IsAllSubFilter = "IsAllSubFilter";
        public const string Explanation = "Explanation";
    }
}

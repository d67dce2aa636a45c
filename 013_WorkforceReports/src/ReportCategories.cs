using ReportModel;

namespace Workforce.Reports
{
    /// <summary>
    /// The report categories that the report screen opens on; reports name them by Id in their
    /// ReportAttribute.CategoryGuid.
    /// </summary>
    public static class ReportCategories
    {
        public static readonly ReportCategory RosterCategory = new ReportCategory("6066bf79-2f09-4c10-b9a5-de33afa5e146", "Roster");
    }
}

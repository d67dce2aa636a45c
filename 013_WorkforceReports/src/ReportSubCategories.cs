using ReportModel;

namespace Workforce.Reports
{
    /// <summary>
    /// The report sub-categories that the report screen groups reports under; reports name them
    /// by Id in their ReportAttribute.SubCategoryGuid.
    /// </summary>
    public static class ReportSubCategories
    {
        public static readonly ReportSubCategory RosterVarianceSubCategory = new ReportSubCategory("2aab7266-ff22-451f-bf8c-d1dbebe2a531", "Roster Variance");
    }
}

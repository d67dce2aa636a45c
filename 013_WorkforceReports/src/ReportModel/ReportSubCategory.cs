namespace ReportModel
{
    /// <summary>
    /// A group of reports within a category; ReportAttribute.SubCategoryGuid names it by Id.
    /// </summary>
    public class ReportSubCategory
    {
        public ReportSubCategory(string id, string description)
        {
            Id = id;
            Description = description;
        }

        public string Id { get; private set; }
        public string Description { get; private set; }
    }
}

namespace ReportModel
{
    /// <summary>
    /// A category that reports are listed under; ReportAttribute.CategoryGuid names it by Id.
    /// </summary>
    public class ReportCategory
    {
        public ReportCategory()
        {
        }

        public ReportCategory(string id, string description)
        {
            Id = id;
            Description = description;
        }

        public string Id { get; set; }
        public string Description { get; set; }
    }
}

namespace ReportModel
{
    /// <summary>
    /// One value that a report filter offers (an area, an employee, ...): its id, which goes into
    /// the report's parameter, and its description.
    /// </summary>
    public class FilterResult
    {
        public FilterResult(object id, string description)
        {
            Id = id;
            Description = description;
        }

        public object Id { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            return Description;
        }
    }
}

namespace ReportModel
{
    /// <summary>
    /// A field that a report can be sorted on: the field (Name), what the user sees (Caption) and
    /// whether it is the chosen one.
    /// </summary>
    public class SortField
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool IsSelected { get; set; }
    }
}

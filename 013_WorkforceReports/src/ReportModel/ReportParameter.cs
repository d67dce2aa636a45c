namespace ReportModel
{
    /// <summary>
    /// One choice of a CustomReportOption: when the user selects it, the report's parameter of the
    /// option's name is set to OnValue.
    /// </summary>
    public class ReportParameter
    {
        public string Caption { get; set; }
        public object OnValue { get; set; }
        public bool IsSelected { get; set; }
    }
}

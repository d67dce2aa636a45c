using System.Collections.Generic;

namespace ReportModel
{
    /// <summary>
    /// An option of a report that the user sets on the criteria screen: the report parameter it
    /// sets (Name) and its choices.
    /// </summary>
    public class CustomReportOption
    {
        private List<ReportParameter> m_parameters = new List<ReportParameter>();

        public string Name { get; set; }
        public string Caption { get; set; }

        public List<ReportParameter> Parameters
        {
            get { return m_parameters; }
        }
    }
}

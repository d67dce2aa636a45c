using System.Collections.Generic;

namespace ReportModel
{
    /// <summary>
    /// The fields that a report offers to sort on.
    /// </summary>
    public class ReportSortBy
    {
        private List<SortField> m_sortFields = new List<SortField>();

        public List<SortField> SortFields
        {
            get { return m_sortFields; }
        }
    }
}

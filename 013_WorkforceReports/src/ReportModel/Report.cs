using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace ReportModel
{
    /// <summary>
    /// A report as the criteria screen sees it: its title and comments, the period types, sort
    /// fields, filters, sub-filters and options it offers, and the parameters it runs with.
    /// ReportObject is the type that renders it; a filter may choose another one.
    /// </summary>
    public class Report
    {
        private ReportParameters m_reportParameters = new ReportParameters();
        private List<DatePeriodType> m_periodTypes = new List<DatePeriodType>();
        private ReportSortBy m_sortBy = new ReportSortBy();
        private List<IReportFilter> m_filters = new List<IReportFilter>();
        private List<IReportFilter> m_subFilters = new List<IReportFilter>();
        private List<CustomReportOption> m_options = new List<CustomReportOption>();

        public string ReportTitle { get; set; }
        public string ReportComments { get; set; }
        public Type ReportObject { get; set; }

        public ReportParameters ReportParameters
        {
            get { return m_reportParameters; }
        }

        public List<DatePeriodType> PeriodTypes
        {
            get { return m_periodTypes; }
        }

        public ReportSortBy SortBy
        {
            get { return m_sortBy; }
        }

        public List<IReportFilter> Filters
        {
            get { return m_filters; }
        }

        public List<IReportFilter> SubFilters
        {
            get { return m_subFilters; }
        }

        public List<CustomReportOption> Options
        {
            get { return m_options; }
        }

        /// <summary>
        /// The type that renders the report when it is filtered by the named filter; null keeps
        /// ReportObject.
        /// </summary>
        public virtual Type CustomReportObject(string filterName)
        {
            return null;
        }
    }
}

using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace ReportModel
{
    /// <summary>
    /// A filter of a report: the values it offers for the given parameters (group, user, site,
    /// template week) and the report parameter that the chosen values (ids, comma separated) go
    /// into.
    /// </summary>
    public interface IReportFilter
    {
        string Name { get; }
        string ParameterName { get; }
        bool IsMultiSelect { get; }

        /// <summary>
        /// Whether "all" is passed to the report as the list of every value rather than as no value.
        /// </summary>
        bool IsAllSelectionRequireValues { get; }

        IEnumerable<FilterResult> Retrieve(ReportParameters parameters);

        /// <summary>
        /// Whether the values offered depend on the period type, so that they are read again when
        /// it changes.
        /// </summary>
        bool IsListening(DatePeriodType periodType);
    }
}

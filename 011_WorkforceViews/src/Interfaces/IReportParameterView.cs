/*
 * Disposable parameter form contract driven by an attached ReportParameterPresenter. The presenter
 * sets visibility and enablement through read-write flags and fills sites, template weeks, date
 * period types, sort fields, options, filters and filter results. It then reads the user's choices
 * back through get-only selections and result sequences. Filters come in two levels, filter and
 * sub-filter, each with its own add, clear, selection and multi-select members.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using ReportModel;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IReportParameterView : IDisposable
    {
        void BeginUpdate();
        void EndUpdate();

        void AttachPresenter(ReportParameterPresenter presenter);
        void RemovePresenter();
        void AddSortField(SortField sortField);
        /// <summary>
        /// AddOption takes an int index alongside the CustomReportOption.
        /// </summary>
        void AddOption(int index, CustomReportOption option);
        bool Display();
        bool IsAllowMultiSelect { get; set; }
        bool IsAllowMultiSelectSubFilter { get; set; }
        DatePeriodType DatePeriodType { get; set; }
        string Title { get; set; }
        string Explanation { get; set; }
        /// <summary>
        /// Three get-only result sequences are exposed separately: filter results, sub-filter
        /// results and all sub-filter results.
        /// </summary>
        IEnumerable<FilterResult> FilterResults { get; }
        IEnumerable<FilterResult> SubFilterResults { get; }
        IEnumerable<FilterResult> AllSubFilterResults { get; }
        int TemplateWeekNumber { get; set; }
        bool IsRangeStartVisible { get; set; }
        bool IsRangeEndVisible { get; set; }
        bool IsTemplateVisible { get; set; }
        bool IsWeekending { get; set; }
        bool IsFilterSelectionEnabled  { get; set; }
        bool IsSubFilterSelectionEnabled { get; set; }
        bool IsDateSelectionVisible { get; set; }

        void AddSite(Area site, bool isSelected);
        void AddTemplateRoster(int weekNumber, bool isSelected);
        /// <summary>
        /// The four DateTime values are read-write, so the presenter can seed each one and read the
        /// user's choice back.
        /// </summary>
        DateTime OnDate { get; set; }
        DateTime RangeStart { get; set; }
        DateTime RangeEnd { get; set; }
        DateTime Weekending { get; set; }
        void AddDatePeriodType(DatePeriodType value, bool isSelected);
        void ClearDatePeriodTypes();
        void ClearFilterResults();
        void ClearSubFilterResults();
        /// <summary>
        /// AddFilterResult is overloaded: the one-argument form carries no selection flag, while
        /// the two-argument form sets selection as the result is added.
        /// </summary>
        void AddFilterResult(FilterResult result);
        void AddFilterResult(FilterResult result, bool isSelected);
        void AddSubFilterResult(FilterResult result, bool isSelected);
        void AddFilter(IReportFilter filter, bool isSelected);
        void AddSubFilter(IReportFilter filter, bool isSelected);
        IReportFilter SelectedFilter { get; }
        IReportFilter SelectedSubFilter { get; }

        
    }
}

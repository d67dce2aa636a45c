/*
 * Disposable tree contract for report categories, subcategories and reports, driven by an attached
 * ReportEditorPresenter.
 */
using System;
using ReportModel;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IReportEditorView : IDisposable
    {
        /// <summary>
        /// AddCategory and AddSubCategory return an object of the same type the parent parameters
        /// accept, so a returned node can be passed back as the parent of later categories,
        /// subcategories or reports.
        /// </summary>
        object AddCategory(object parent, ReportCategory category);
        void AddReport(object parent, Workforce.Views.ReportEditor.ReportDetail report);
        void AttachPresenter(ReportEditorPresenter presenter);
        void ClearReports();
        void RemovePresenter();
        object AddSubCategory(object parent, ReportSubCategory subCategory);
        bool IsFinancialReportsVisible { get; set; }
    }
}

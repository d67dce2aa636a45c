/*
 * Disposable grid contract for payroll summaries by site and area, driven by an attached
 * PayrollSummaryPresenter. Summaries arrive as a whole Collection per AddPayrollSummary call
 * rather than one row at a time. Sites and areas are added with an isSelected flag or chosen later
 * through SelectSite and SelectArea. RevenueTotal, CurrentDate and RequiresSave are read-write, so
 * the presenter can read the view's state back.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPayrollSummaryView : IDisposable
    {
        decimal RevenueTotal { get; set; }
        bool IsEditingEnabled { get; set; }
        void SelectArea(Area area);
        void SelectSite(Area site);
        void BeginUpdate();
        void EndUpdate();
        void AddArea(Area area, bool isSelected);
        void AddPayrollSummary(Collection<PayrollSummary> paySumList);
        void AddSite(Area area, bool isSelected);
        void AttachPresenter(PayrollSummaryPresenter presenter);
        void DetachPresenter();
        void ClearGrid();
        void ClearAreas();
        DateTime CurrentDate { get; set; }
        void Display();
        bool RequiresSave {get; set;}
        bool DisplayPrompt(string text, string title);
        void DisplayWarning(string text, string title);
    }
}

/*
 * Disposable grid contract for revenue, driven by an attached RevenueEditorPresenter. Revenue rows
 * are added with a description and updated by object, and group totals are added and updated as
 * RevenueTotal values. Sites come with an isSelected flag, and Weekending and RequiresSave are
 * read-write so the presenter can read them back.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;
using Workforce.Views.RevenueEntryEditor;

namespace Workforce.Views.Interfaces
{
    public interface IRevenueEditorView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool Display();
        void AddRevenue(string description, Revenue revenue);
        void AddRevenueGroupTotal(RevenueTotal revenueTotal);
        void AddSite(Area site, bool isSelected);
        void AttachPresenter(RevenueEditorPresenter presenter);
        void BeginUpdate();
        void Clear();
        void EndUpdate();
        void Filter();
        void RemovePresenter();
        bool RequiresSave { get; set; }
        bool IsRevenueImportEnabled { get; set; }
        void UpdateRevenue(Revenue revenue);
        void UpdateRevenueTotal(RevenueTotal revenueTotal);
        DateTime Weekending { get; set; }
    }
}
